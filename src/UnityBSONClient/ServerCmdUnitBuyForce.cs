/*
 * Builds a forced unit purchase request for one userUnitId, with meta and id;
 * ServerCmdUnitBuyListForce carries a list of such ids instead.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitBuyForce: BaseServerCmd
{
    public int userUnitId;

    public ServerCmdUnitBuyForce()
    {
    }
	
	public ServerCmdUnitBuyForce(int userUnitId)
	{
        this.userUnitId = userUnitId;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["userUnitId"] = userUnitId;
		return obj;
	}
}

}
