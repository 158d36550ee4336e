/*
 * Builds a keep-alive reply document holding meta, id and the respCmdId given to the constructor;
 * the parameterless constructor leaves respCmdId at 0.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdKeepAliveResp: BaseServerCmd
{
    public int respCmdId;

    public ServerCmdKeepAliveResp()
    {
    }
	
	public ServerCmdKeepAliveResp(int respCmdId)
	{
        this.respCmdId = respCmdId;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["meta"] = this.GetType().Name;
		obj["id"] = id;
        obj["respCmdId"] = respCmdId;
		return obj;
	}
}

}
