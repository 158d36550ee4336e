/*
 * Builds a user deletion request carrying only meta and id, with no field naming a user.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUserDelete: BaseServerCmd
{
    public ServerCmdUserDelete()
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
