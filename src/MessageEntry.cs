using UnityEngine;
using System;
using UnityBSONClient;

/// <summary>
/// Message entry object.
/// </summary>
public class MessageEntry{
	
	/// <summary>
	/// The message identifier.
	/// </summary>
	private int id;
	
	/// <summary>
	/// The author reference.
	/// </summary>
	private int authorRef;		// ==player's internal ref aka curPlayerRef aka realRef
	
	/// <summary>
	/// Server-side reference of the author, kept apart from the internal authorRef; the code never
	/// treats the two as equal.
	/// </summary>
	private int authorServerRef;
	
	/// <summary>
	/// The author public identifier.
	/// </summary>
	private int authorPID;		// ==catalog's pid
	
	/// <summary>
	/// The name of the author.
	/// </summary>
	private string authorName;
	
	/// <summary>
	/// The receiver reference.
	/// </summary>
	private int receiverRef;		// ==player's internal ref aka curPlayerRef aka realRef
		
	/// <summary>
	/// Server-side reference of the receiver, kept apart from the internal receiverRef.
	/// </summary>
	private int receiverServerRef;
	
	/// <summary>
	/// The receiver public identifier.
	/// </summary>
	private int receiverPID;			// ==catalog's pid
	
	/// <summary>
	/// The name of the receiver.
	/// </summary>
	private string receiverName;
	
	/// <summary>
	/// The type.
	/// </summary>
	private int type;
	
	/// <summary>
	/// The is clan message flag.
	/// </summary>
	private bool isClanMsg;
	
	/// <summary>
	/// The message string.
	/// </summary>
	private string msg;
	
	/// <summary>
	/// The header.
	/// </summary>
	private string header;
	
	/// <summary>
	/// The status.
	/// </summary>
	private int status;
	
	/// <summary>
	/// The created date.
	/// </summary>
	private long created;
	
	/// <summary>
	/// The name of the clan.
	/// </summary>
	private string clanName;
	
	/// <summary>
	/// The clan reference.
	/// </summary>
	private int clanRef;
	
	
	/// <summary>
	/// Initializes a new instance of the <see cref="MessageEntry"/> class.
	/// </summary>
	/// <param name='id'>
	/// The message identifier.
	/// </param>
	/// <param name='authorRef'>
	/// The author reference.
	/// </param>
	/// <param name='authorServerRef'>
	/// The author's server referenece.
	/// </param>
	/// <param name='authorPID'>
	/// The author public identifier.
	/// </param>
	/// <param name='authorName'>
	/// The name of the author.
	/// </param>
	/// <param name='receiverRef'>
	/// The receiver reference.
	/// </param>
	/// <param name='receiverServerRef'>
	/// The receiver's server referenece.
	/// </param>
	/// <param name='receiverPID'>
	/// The receiver's public identifier.
	/// </param>
	/// <param name='receiverName'>
	/// The name of the receiver.
	/// </param>
	/// <param name='type'>
	/// The type.
	/// </param>
	/// <param name='isClanMsg'>
	/// The is clan message flag.
	/// </param>
	/// <param name='msg'>
	/// The message string.
	/// </param>
	/// <param name='status'>
	/// The status.
	/// </param>
	/// <param name='created'>
	/// The created date.
	/// </param>
	/// <param name='header'>
	/// The header.
	/// </param>
	/// <param name='clanRef'>
	/// The clan reference.
	/// </param>
	/// <param name='clanName'>
	/// The name of the clan.
	/// </param>
	public MessageEntry(int id, int authorRef, int authorServerRef, int authorPID, string authorName,
		int receiverRef, int receiverServerRef, int receiverPID, string receiverName, int type,
		bool isClanMsg, string msg, int status, long created, string header, int clanRef, string clanName)
	{
		// Every field is set once here and exposed through get-only properties, so an entry never
		// changes after construction.
		this.id = id;
		this.authorRef = authorRef;
		this.authorServerRef = authorServerRef;
		this.authorPID = authorPID;
		this.authorName = authorName;
		this.receiverRef = receiverRef;
		this.receiverServerRef = receiverServerRef;
		this.receiverPID = receiverPID;
		this.receiverName = receiverName;
		this.type = type;
		this.isClanMsg = isClanMsg;
		this.msg = msg;
		this.status = status;
		// Stored exactly as received; no unit or epoch conversion is applied.
		this.created = created;
		this.header = header;
		// The constructor takes clanRef before clanName, the reverse of the field order; callers
		// must pass them in parameter order.
		this.clanName = clanName;
		this.clanRef = clanRef;

	}
	
	/// <summary>
	/// Gets the author's server reference.
	/// </summary>
	/// <value>
	/// The author's server reference.
	/// </value>
	public int AuthorServerRef{
		// Each property returns the stored value unchanged; a null name or header stays null.
		get{ return authorServerRef; }	
	}
	
	/// <summary>
	/// Gets the author public identifier.
	/// </summary>
	/// <value>
	/// The author public identifier.
	/// </value>
	public int AuthorPID{
		get{ return authorPID; }	
	}
	
	/// <summary>
	/// Gets the receiver's server reference.
	/// </summary>
	/// <value>
	/// The receiver's server reference.
	/// </value>
	public int ReceiverServerRef{
		get{ return receiverServerRef; }	
	}
	
	/// <summary>
	/// Gets the receiver public identifier.
	/// </summary>
	/// <value>
	/// The receiver public identifier.
	/// </value>
	public int ReceiverPID{
		get{ return receiverPID; }	
	}	

	/// <summary>
	/// Gets the the clanname.
	/// </summary>
	/// <value>
	/// The clan name.
	/// </value>
	public string ClanName
	{
		get { return clanName; }
	}
	
	/// <summary>
	/// Gets the the clanref.
	/// </summary>
	/// <value>
	/// The clanref.
	/// </value>
	public int ClanRef
	{
		get { return clanRef; }
	}
	
	/// <summary>
	/// Gets the header.
	/// </summary>
	/// <value>
	/// The header.
	/// </value>
	public string Header{
		get{ return header; }	
	}
	
	/// <summary>
	/// Gets the created date.
	/// </summary>
	/// <value>
	/// The created date.
	/// </value>
	public long Created{
		get{ return created; }	
	}
		
	/// <summary>
	/// Gets the status.
	/// </summary>
	/// <value>
	/// The status.
	/// </value>
	public int Status{
		get{ return status; }	
	}
	
	/// <summary>
	/// Gets the message string.
	/// </summary>
	/// <value>
	/// The message.
	/// </value>
	public string Msg{
		get{ return msg; }
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is clan message.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is clan message; otherwise, <c>false</c>.
	/// </value>
	public bool IsClanMsg{
		get{ return isClanMsg; }		
	}
	
	/// <summary>
	/// Gets the type.
	/// </summary>
	/// <value>
	/// The type.
	/// </value>
	public int Type{
		get{ return type; }	
	}
		
	/// <summary>
	/// Gets the name of the receiver.
	/// </summary>
	/// <value>
	/// The name of the receiver.
	/// </value>
	public string ReceiverName{
		get{ return receiverName; }		
	}
	
	/// <summary>
	/// Gets the receiver reference.
	/// </summary>
	/// <value>
	/// The receiver reference.
	/// </value>
	public int ReceiverRef{
		get{ return receiverRef; }			
	}
	
	/// <summary>
	/// Gets the message id.
	/// </summary>
	/// <value>
	/// The identifier.
	/// </value>
	public int Id{
		get{ return id; }	
	}
	
	/// <summary>
	/// Gets the author reference.
	/// </summary>
	/// <value>
	/// The author reference.
	/// </value>
	public int AuthorRef{
		get{ return authorRef;}	
	}
	
	/// <summary>
	/// Gets the name of the author.
	/// </summary>
	/// <value>
	/// The name of the author.
	/// </value>
	public string AuthorName{
		get{ return authorName;}			
	}
	
	
}
