/*
 * Builds a worker purchase request for a building, carrying the amount and the withJewels flag
 * along with meta and id; the fields stay at 0 and false with the parameterless constructor.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitBuyWorker: BaseServerCmd
{
    public int userBuildingId;
    public int amount;
	public bool withJewels;

    public ServerCmdUnitBuyWorker()
    {
    }
	
	public ServerCmdUnitBuyWorker(int userBuildingId, int amount, bool withJewels)
	{
        this.userBuildingId = userBuildingId;
        this.amount = amount;
		this.withJewels = withJewels;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["userBuildingId"] = userBuildingId;
        obj["amount"] = amount;
		obj["withJewels"] = withJewels;
		return obj;
	}
}

}
