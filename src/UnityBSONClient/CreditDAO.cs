/*
 * Reads jewels, gold and chicken amounts from a server document; BattleMsgDAO decodes it from its
 * optional creditUpdate key. encode yields null.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class CreditDAO: BaseDAO
{
    public int jewels;
    public int gold;
    public int chicken;

    public CreditDAO()
    {
    }
	
	public override void decode(BSONValue obj)
	{
        jewels = obj["jewels"];
        gold = obj["gold"];
        chicken = obj["chicken"];
    }

	public override BSONValue encode()
	{
		return null;
	}
}

}
