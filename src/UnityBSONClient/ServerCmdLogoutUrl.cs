/*
 * Builds a request holding only meta and id; it differs from ServerCmdLogout only in the class
 * name sent as meta.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdLogoutUrl: BaseServerCmd
{
    public ServerCmdLogoutUrl()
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
