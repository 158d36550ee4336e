using Kernys.Bson;

namespace UnityBSONClient
{
/// <summary>
/// Outgoing only: decode does nothing and encode builds the object.
/// </summary>
public class BuildingDamageDAO: BaseDAO
{
    public int userBuildingRef;
    public int damage;

    public BuildingDamageDAO()
    {
    }

    public override void decode(BSONValue obj)
	{
    }

	/// <summary>
	/// Holds just the two keys, presumably nested inside a larger command.
	/// </summary>
	public override BSONValue encode()
	{
        BSONObject obj = new BSONObject();
        obj["userBuildingRef"] = userBuildingRef;
        obj["damage"] = damage;

        return obj;
    }
}

}
