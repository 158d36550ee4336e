/*
 * Reads one clan chat message from a server document; encode yields null.
 */
using Kernys.Bson;
using UnityEngine;

namespace UnityBSONClient 
{ 
public class ClanChatMsgDAO: BaseDAO
{
    public long id;
    public string msg;
    public string author;
    public long timestamp;


    public ClanChatMsgDAO()
    {
    }
	
	public override void decode(BSONValue obj)
	{
    	Debug.Log("ClanChatMsgDAO msg:"+msg);
	
		// Fields are copied in place, so decoding into a reused instance overwrites all four.
		id = obj["id"];
        msg = obj["msg"];
        author = obj["author"];
        timestamp = obj["timestamp"];
	}

	public override BSONValue encode()
	{
		return null;
	}
}

}
