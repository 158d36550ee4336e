/*
 * Builds a completed unit upgrade request with unitTypeId and userBuildingId; with no
 * parameterless constructor, both values must be given at creation.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitUpgradeDone: BaseServerCmd
{
    public int unitTypeId;
    public int userBuildingId;
	
	public ServerCmdUnitUpgradeDone(int unitTypeId, int userBuildingId)
	{
        this.unitTypeId = unitTypeId;
        this.userBuildingId = userBuildingId;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["unitTypeId"] = unitTypeId;
        obj["userBuildingId"] = userBuildingId;
		return obj;
	}
}

}
