using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityBSONClient;

/// <summary>
/// Message manager.
/// </summary>
public class MessageManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so it stays null until a MessageManager has woken, and the latest instance to
    /// wake replaces it.
    /// </summary>
    private static MessageManager activeInstance = null;
    /// <summary>
    /// Static storage, shared by every instance and kept across scene loads for as long as the
    /// static class lives.
    /// </summary>
    private static Collection<AdminMsgDAO> adminMessages;
    public static Collection<AdminMsgDAO> AdminMessages
    {
        get { return MessageManager.adminMessages; }
        set { MessageManager.adminMessages = value; }
    }


    /// <summary>
    /// The inBox messages.
    /// </summary>
    private static List<MessageEntry> inBox = new List<MessageEntry>();
    
    /// <summary>
    /// The outBox messages.
    /// </summary>
    private static List<MessageEntry> outBox = new List<MessageEntry>();

    /// <summary>
    /// Gets the in box messages.
    /// </summary>
    /// <value>
    /// The in box.
    /// </value>
    public List<MessageEntry> InBox{
        get{ return inBox; }    
    }

    /// <summary>
    /// Gets the out box messages.
    /// </summary>
    /// <value>
    /// The out box.
    /// </value>
    public List<MessageEntry> OutBox
    {
        get { return outBox; }
    }
    /// <summary>
    /// Empties the mail of an earlier session: each login brings the whole inbox and outbox again.
    /// </summary>
    public static void Initialize()
    {
        inBox.Clear();
        outBox.Clear();
        adminMessages = null;
    }

    public static MessageManager ActiveInstance
    {
        get { return MessageManager.activeInstance; }
    }

    /// <summary>
    /// Awake this instance.
    /// unity messagecallback.
    /// </summary>
    void Awake(){
        activeInstance = this;
        // The network callback is registered on every Awake, so each new instance registers it
        // again.
        NetworkSetup();
    }

    /// <summary>
    /// Sets the network callback methods 
    /// </summary>
    void NetworkSetup()
    {
        // The callback is static and reaches the lists without an instance, so it can fire even if
        // this object was destroyed.
        CommandProcessor.RegisterCallback(typeof(ClientCmdMessage),
            MessageManager.IncomingMessageCallback, null);
    }

    /// <summary>
    /// Callbacks for the incoming network message.
    /// </summary>
    /// <param name='command'>
    /// Command.
    /// </param>
    /// <param name='parameter'>
    /// Parameter.
    /// </param>
    static void IncomingMessageCallback(IClientCmd command, UnityEngine.Object parameter)
    {
        ClientCmdMessage cmd = (ClientCmdMessage)command;
        // Live server messages go through the same path as login messages, with isLive set so that
        // the chat screen is updated too.
        MessageManager.handleLoginMessages(cmd.inbox, cmd.outbox, true);
    }

    void Start(){
    }

    /// <summary>
    /// Handles the login messages.
    /// </summary>
    /// <param name='inbox'>
    /// Inbox.
    /// </param>
    /// <param name='outbox'>
    /// Outbox.
    /// </param>
    public static void handleLoginMessages(Collection<MessageDAO> inbox, Collection<MessageDAO> outbox, bool isLive = false)
    {
        // A null inbox or outbox is skipped, so either may be missing. Entries are always appended
        // and never deduplicated by id, so a repeated delivery adds a second copy.
        if(inbox != null){
            foreach(MessageDAO dao in inbox){
                MessageEntry newEntry = new MessageEntry(dao.id, dao.authorRef, dao.authorServerRef, dao.authorPid, dao.authorName,
                    dao.receiverRef, dao.receiverServerRef, dao.receiverPid, dao.receiverName, dao.type,
                    dao.isClanMsg, dao.msg,dao.status, dao.created, dao.header, dao.clanRef, dao.clanName);
                inBox.Add(newEntry);
                if (isLive)
                {
                    // This runs only for live messages and needs ChatScreen.ActiveInstance to
                    // exist at that moment.
                    ChatScreen.ActiveInstance.AddInboxMessage(newEntry);
                }
            }
        } 
        if(outbox != null){
            foreach(MessageDAO dao in outbox){
                MessageEntry newEntry = new MessageEntry(dao.id, dao.authorRef, dao.authorServerRef, dao.authorPid, dao.authorName,
                    dao.receiverRef, dao.receiverServerRef, dao.receiverPid, dao.receiverName, dao.type,
                    dao.isClanMsg, dao.msg,dao.status, dao.created, dao.header, dao.clanRef, dao.clanName);
                outBox.Add(newEntry);
                if (isLive)
                {
                    ChatScreen.ActiveInstance.AddOutboxMessage(newEntry);
                }
            }
        }
    }
}
