/*
 * Builds a forced purchase request for a list of unit ids, copied in order into a BSON array
 * beside meta and id.
 */
using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUnitBuyListForce: BaseServerCmd
{
    public Collection<int> userUnitIds;

    public ServerCmdUnitBuyListForce()
    {
    }
	
	public ServerCmdUnitBuyListForce(Collection<int> userUnitIds)
	{
        this.userUnitIds = userUnitIds;
	}

	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["userUnitIds"] = new BSONArray();

        // userUnitIds must be set before encode: with the parameterless constructor it is null and
        // the foreach throws; an empty list sends an empty array.
        foreach (int userUnitId in userUnitIds)
        {
            obj["userUnitIds"].Add(userUnitId);
        }
 
		return obj;
	}
}

}
