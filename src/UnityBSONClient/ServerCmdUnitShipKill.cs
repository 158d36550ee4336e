/*
 * Builds a request holding only meta and id; the class name alone identifies the command.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitShipKill: BaseServerCmd
{

    public ServerCmdUnitShipKill()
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
