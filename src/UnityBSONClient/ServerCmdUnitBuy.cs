/*
 * Builds a unit purchase request for a building, with a per-instance counter stamped from a
 * class-wide sequence and logged on every encode.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitBuy: BaseServerCmd
{
    public int userBuildingId;
    public int unitTypeId;
	public bool withJewels;

	public int counter;
	
	/// <summary>
	/// Shared by all instances; only the three-argument constructor advances it.
	/// </summary>
	static int statCounter = 0;

    public ServerCmdUnitBuy()
    {
    }
	
	public ServerCmdUnitBuy(int userBuildingId, int unitTypeId, bool withJewels)
	{
        this.userBuildingId = userBuildingId;
        this.unitTypeId = unitTypeId;
		this.withJewels = withJewels;
		
		// Post-increment gives the first such command 0 and the next one 1; the parameterless
		// constructor leaves counter at 0.
		counter = statCounter++;
	}
	
	public override BSONObject encode()
	{
		
		UnityEngine.Debug.Log("ServerCmdUnitBuy encode, counter:"+counter);
		
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["userBuildingId"] = userBuildingId;
        obj["unitTypeId"] = unitTypeId;
		obj["withJewels"] = withJewels;
		
		obj["counter"] = counter;
		
		return obj;
	}
}

}
