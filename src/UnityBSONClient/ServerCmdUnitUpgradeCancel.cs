/*
 * Builds a request to cancel a unit upgrade, naming unitTypeId and userBuildingId beside meta and
 * id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitUpgradeCancel: BaseServerCmd
{
    public int unitTypeId;
    public int userBuildingId;

    public ServerCmdUnitUpgradeCancel()
    {
    }
	
	public ServerCmdUnitUpgradeCancel(int unitTypeId, int userBuildingId)
	{
        this.unitTypeId = unitTypeId;
        this.userBuildingId = userBuildingId;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        // Keys are written in the reverse of the constructor's order; callers pass unitTypeId
        // first.
        obj["userBuildingId"] = userBuildingId;
        obj["unitTypeId"] = unitTypeId;
		return obj;
	}
}

}
