/*
 * Builds a logout request holding only meta and id, with no payload.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdLogout: BaseServerCmd
{
    public ServerCmdLogout()
    {
    }
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
		return obj;
	}
}

}
