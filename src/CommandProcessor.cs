/*
 * Routes each incoming server command to the callbacks registered for its exact runtime type,
 * passing each callback the UnityEngine.Object parameter given at registration. A command whose
 * type has no callbacks is buffered and replayed to the next callback registered for that type.
 * Deregistration only marks an entry invalid, and Cleanup, which CommandQueue.Execute calls after
 * dispatching, removes such entries. This lets a callback deregister itself while Process is
 * enumerating the callback dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityBSONClient;

public static class CommandProcessor {
    public delegate void CommandCallback(IClientCmd command, UnityEngine.Object parameter);    
    
    /// <summary>
    /// Callbacks for each command type, keyed by the delegate itself. Two delegates for the same
    /// method and target are equal, so registering a handler again finds its existing entry.
    /// </summary>
    private static Dictionary<Type, Dictionary<CommandCallback, Entry>> typeCallbacks = new Dictionary<Type, Dictionary<CommandCallback, Entry>>();
    /// <summary>
    /// Entries marked invalid that stay in typeCallbacks until Cleanup.
    /// </summary>
    private static List<Entry> deregistered = new List<Entry>();
    
    private static Dictionary<Type, List<IClientCmd>> bufferedCommandsByType = new Dictionary<Type, List<IClientCmd>>();
    
    public static void Initialize() {
        ClearAllCallbacks();
    }
    
    /// <summary>
    /// A new callback is added and immediately receives any buffered commands of its type. A known
    /// callback is revived only if it was deregistered but not yet cleaned up and the parameter is
    /// the same reference. It then leaves the pending-removal list and also receives the buffered
    /// commands.
    /// </summary>
    public static void RegisterCallback(Type type, CommandCallback callback, UnityEngine.Object parameter = null) {
        if (callback == null) {
            Debug.LogWarning("Trying to register an empty callback for " + type + "! Ignoring.");
            return;
        }
        
        Dictionary<CommandCallback, Entry> callBacks;
        if (typeCallbacks.ContainsKey(type))
            callBacks = typeCallbacks[type];
        else {
            callBacks = new Dictionary<CommandCallback, Entry>(1);
            typeCallbacks.Add(type, callBacks);
        }         
        
        Entry entry = null;
        if (callBacks.ContainsKey(callback))
            entry = callBacks[callback];
        else {
            entry = new Entry(type, callback, parameter);
            callBacks.Add(callback, entry);
            
            ProcessBufferedCommands(type, callback, parameter);
            return;
        }
        
        if (entry.Parameter != parameter) {
            Debug.LogWarning("The callback for " + type + " has already been registered with a different parameter! Ignoring.");
            return;
        }
        
        if (entry.IsValid()) {
            Debug.LogWarning("The callback for " + type + " has already been registered! Ignoring.");
            return;
        }
    
        entry.Revalidate();
        deregistered.Remove(entry);
        
        ProcessBufferedCommands(type, callback, parameter);
    }
    
    /// <summary>
    /// Marks the entry invalid and queues it for Cleanup instead of removing it now. It stops
    /// receiving commands at once, because Process skips invalid entries.
    /// </summary>
    public static void DeregisterCallback(Type type, CommandCallback callback) {
        if (callback == null) {
            Debug.LogWarning("Trying to deregister an empty callback for " + type + "! Ignoring.");
            return;
        }
        
        if (!typeCallbacks.ContainsKey(type)) {
            Debug.LogWarning("Trying to deregister a callback for unknown type " + type + "! Ignoring.");;
            return;
        }

        Dictionary<CommandCallback, Entry> callBacks = typeCallbacks[type];
        if (!callBacks.ContainsKey(callback)) {
            Debug.LogWarning("The callback for " + type + "has already been deregistered! Ignoring.");
            return;
        }
        
        Entry entry = callBacks[callback];        
        entry.Invalidate();
        
        deregistered.Add(entry);
    }
    
    public static void Process(IClientCmd command) {
        Type commandType = command.GetType();
        
        if (!typeCallbacks.ContainsKey(commandType)) {
            BufferCommand(commandType, command);
            return;
        }
        
        Dictionary<CommandCallback, Entry>.ValueCollection callBackCollection = typeCallbacks[commandType].Values;
        
        // A type whose callbacks were all removed keeps an empty dictionary, which is buffered
        // like an unknown type. Entries that are only invalid still count, so such a command goes
        // into the loop and reaches no callback.
        if (callBackCollection.Count <= 0) {
            BufferCommand(commandType, command);
            return;
        }
        
        foreach (Entry entry in callBackCollection)
            if (entry.IsValid())
                entry.Callback(command, entry.Parameter);
    }
    
    public static void Cleanup() {
        foreach (Entry entry in deregistered)
            if (!entry.IsValid())
                typeCallbacks[entry.Type].Remove(entry.Callback);
        
        deregistered.Clear();
    }
    
    /// <summary>
    /// Empties every type's dictionary but keeps the type keys. It then re-adds the built-in
    /// exception and keep-alive handlers, so those two types have a receiver right after this call.
    /// </summary>
    public static void ClearAllCallbacks() {
        Cleanup();
        
        foreach (Dictionary<CommandCallback, Entry> callbacks in typeCallbacks.Values)
            callbacks.Clear();
        
        RegisterCallback(typeof(ClientCmdMessageException), ServerMessageExceptionCallback, null);
        RegisterCallback(typeof(ClientCmdKeepAlive), KeepAliveCallback, null);
    }
    
    private static void BufferCommand(Type type, IClientCmd command) {
        List<IClientCmd> commands;
        
        if (bufferedCommandsByType.ContainsKey(type))
            commands = bufferedCommandsByType[type];
        else {
            commands = new List<IClientCmd>(1);
            bufferedCommandsByType.Add(type, commands);
        }
        
        commands.Add(command);
    }
    
    /// <summary>
    /// Only the callback being registered receives the buffered commands. The list is then cleared,
    /// so callbacks registered later for the same type see none of them.
    /// </summary>
    private static void ProcessBufferedCommands(Type type, CommandCallback callback, UnityEngine.Object parameter) {
        if (!bufferedCommandsByType.ContainsKey(type))
            return;
        
        List<IClientCmd> commands = bufferedCommandsByType[type];
        
        Debug.Log("Processing " + commands.Count + " buffered " + type + " commands.");
        
        foreach (IClientCmd command in commands)
            callback(command, parameter);
        
        commands.Clear();
    }
    
    private static void ServerMessageExceptionCallback(IClientCmd command, UnityEngine.Object parameter) {
        ClientCmdMessageException msg = (ClientCmdMessageException)command;
        Debug.LogWarning("Server exception: " + msg.message);
    }
    
    /// <summary>
    /// Answers each keep-alive with a response carrying the same cmdId.
    /// </summary>
    private static void KeepAliveCallback(IClientCmd command, UnityEngine.Object parameter) {
        ClientCmdKeepAlive cmd = (ClientCmdKeepAlive)command;
        CommandQueue.PushToServer(new ServerCmdKeepAliveResp(cmd.cmdId));
    }
    
    /// <summary>
    /// Registration record whose valid flag lets DeregisterCallback disable an entry without
    /// changing a dictionary that Process may be enumerating.
    /// </summary>
    private class Entry {
        private bool valid;
        private Type type;
        private CommandCallback callback;
        private UnityEngine.Object parameter;
        
        public Entry(Type type, CommandCallback callback, UnityEngine.Object parameter) {
            valid = true;
            this.type = type;
            this.callback = callback;
            this.parameter = parameter;
        }
        
        public Type Type {
            get { return type; }
        }
        
        public CommandCallback Callback {
            get { return callback; }
        }
        
        public UnityEngine.Object Parameter {
            get { return parameter; }
        }
        
        public bool IsValid() {
            return valid;
        }
        
        public void Invalidate() {
            valid = false;
        }
        
        public void Revalidate() {
            valid = true;
        }
    }
}
