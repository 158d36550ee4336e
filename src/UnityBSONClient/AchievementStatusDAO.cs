/*
 * Holds one achievement's progress as read from a server BSON document; decode copies each named
 * key into the matching int field, and encode yields null, so the type is only ever filled.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class AchievementStatusDAO: BaseDAO
{
    public int id;
    public int achievementRef;
    public int currentValue;
    public int status;

    public int statusLoot1;
    public int statusLoot2;
    public int statusLoot3;


    public AchievementStatusDAO()
    {
    }
	
	public override void decode(BSONValue obj)
	{
        id = obj["id"];
        achievementRef = obj["achievementRef"];
        currentValue = obj["currentValue"];
        status = obj["status"];

        statusLoot1 = obj["statusLoot1"];
        statusLoot2 = obj["statusLoot2"];
        statusLoot3 = obj["statusLoot3"];
    }

	public override BSONValue encode()
	{
		return null;
	}
}

}
