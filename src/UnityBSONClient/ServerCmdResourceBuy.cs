/*
 * Builds a resource purchase request with resourceType and amount; encode writes them after meta
 * and id, and the parameterless constructor leaves both at 0.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdResourceBuy: BaseServerCmd
{
    public int resourceType;
    public int amount;

    public ServerCmdResourceBuy()
    {
    }
	
	public ServerCmdResourceBuy(int resourceType, int amount)
	{
        this.resourceType = resourceType;
        this.amount = amount;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["meta"] = this.GetType().Name;
		obj["id"] = id;
        obj["resourceType"] = resourceType;
        obj["amount"] = amount;
		return obj;
	}
}

}
