/*
 * Builds a unit upgrade request with unitId, userBuildingId and withJewels beside meta and id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitUpgrade: BaseServerCmd
{
    public int unitId;
    public int userBuildingId;
	public bool withJewels;

    public ServerCmdUnitUpgrade()
    {
    }
	
	public ServerCmdUnitUpgrade(int unitId, int userBuildingId, bool withJewels)
	{
        this.unitId = unitId;
        this.userBuildingId = userBuildingId;
		this.withJewels = withJewels;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        // This command sends unitId, while the cancel, done and force upgrade commands send
        // unitTypeId instead.
        obj["unitId"] = unitId;
        obj["userBuildingId"] = userBuildingId;
		obj["withJewels"] = withJewels;
		return obj;
	}
}

}
