/*
 * Builds a forced unit upgrade request for one unitTypeId, sent with meta and id; unlike the
 * cancel and done commands, it names no building.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitUpgradeForce: BaseServerCmd
{
    public int unitTypeId;

    public ServerCmdUnitUpgradeForce()
    {
    }
	
	public ServerCmdUnitUpgradeForce(int unitTypeId)
	{
        this.unitTypeId = unitTypeId;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["unitTypeId"] = unitTypeId;
		return obj;
	}
}

}
