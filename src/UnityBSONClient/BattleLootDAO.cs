/*
 * Reads a battle's outcome and worker rewards from a server document, plus an optional nested loot
 * subdocument handed to its own LootDAO; encode yields null.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class BattleLootDAO: BaseDAO
{
    public int battleRef;
    public int averageDamage;
    public int winStatus;

    public int workerGold;
    public int workerChicken;
    public int workerJewels;

    public LootDAO loot;

    public BattleLootDAO()
    {
    }
	
	public override void decode(BSONValue obj)
	{
        battleRef = obj["battleRef"];
        averageDamage = obj["averageDamage"];
        winStatus = obj["winStatus"];

        workerGold = obj["workerGold"];
        workerChicken = obj["workerChicken"];
        workerJewels = obj["workerJewels"];

        // Without a loot key the field stays null on a fresh instance, so readers must check it
        // before use.
        if (!obj["loot"].isNone)
        {
            loot = new LootDAO();

            loot.decode(obj["loot"]);
        }
    }

	public override BSONValue encode()
	{
		return null;
	}
}

}
