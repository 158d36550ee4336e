/*
 * Reads a gift of gold and chicken from a server document; encode yields null.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class BattleGiftDAO: BaseDAO
{
    public int gold;
    public int chicken;
    public string msg;

    public BattleGiftDAO()
    {
    }
	
	public override void decode(BSONValue obj)
	{
        gold = obj["gold"];
        chicken = obj["chicken"];

        // msg is optional: when the key is absent, the field is not assigned and stays null on a
        // fresh instance.
        if (!obj["msg"].isNone)
        {
            msg = obj["msg"];
        }
    }

	public override BSONValue encode()
	{
		return null;
	}
}

}
