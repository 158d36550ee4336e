/*
 * Reads one battle report from a server document into flat fields, then decodes two optional
 * subdocuments into their own objects: battleLoot through BattleLootDAO, which may in turn decode
 * a LootDAO, and creditUpdate through CreditDAO. encode yields null.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class BattleMsgDAO: BaseDAO
{
    public int battleRef;
    public int defenderRef;
    public string defenderName;
    public int attackerRef;
    public string attackerName;
    public int attackerSkulls;
    public int attackerXp;
    public int winnerRef;
    public int islandRef;
    public long secondsAgo;
    public int averageDamage;
    public int occupiedVictimIslandId;

    public BattleLootDAO battleLoot;
    public CreditDAO creditUpdate;

    public bool isProtected;

    public BattleMsgDAO()
    {
    }
	
	public override void decode(BSONValue obj)
	{
        battleRef = obj["battleRef"];
        defenderRef = obj["defenderRef"];
        defenderName = obj["defenderName"];
        attackerRef = obj["attackerRef"];
        attackerName = obj["attackerName"];
        attackerSkulls = obj["attackerSkulls"];
        attackerXp = obj["attackerXp"];
        winnerRef = obj["winnerRef"];
        islandRef = obj["islandRef"];
        secondsAgo = obj["secondsAgo"];
        averageDamage = obj["averageDamage"];
        occupiedVictimIslandId  = obj["occupiedVictimIslandId"];

        // isProtected goes through boolValue; the nested objects below are created only when their
        // key is present, so both can be null after decode.
        isProtected = obj["isProtected"].boolValue;

        if (!obj["battleLoot"].isNone)
        {
            battleLoot = new BattleLootDAO();

            battleLoot.decode(obj["battleLoot"]);
        }

        // creditUpdate is decoded independently of battleLoot, so either, both or neither may be
        // set.
        if (!obj["creditUpdate"].isNone)
        {
            creditUpdate = new CreditDAO();

            creditUpdate.decode(obj["creditUpdate"]);
        }
   }

	public override BSONValue encode()
	{
		return null;
	}
}

}
