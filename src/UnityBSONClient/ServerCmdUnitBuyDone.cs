/*
 * Builds a unit purchase completion request for userUnitId; having no parameterless constructor,
 * it can only be created with an id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitBuyDone: BaseServerCmd
{
    public int userUnitId;
	
	public ServerCmdUnitBuyDone(int userUnitId)
	{
        this.userUnitId = userUnitId;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["userUnitId"] = userUnitId;
		return obj;
	}
}

}
