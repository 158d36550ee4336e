/*
 * Builds a request to cancel a unit purchase identified by userUnitId, sent with meta and id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitBuyCancel: BaseServerCmd
{
    public int userUnitId;

    public ServerCmdUnitBuyCancel()
    {
    }
	
	public ServerCmdUnitBuyCancel(int userUnitId)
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
