/*
 * Builds a login request holding the name, the isPortal flag and serverId, plus meta and id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdLogin: BaseServerCmd
{
    public bool isPortal;
    public string name;
    public int serverId;

    public ServerCmdLogin()
    {
    }
	
	/// <summary>
	/// serverId defaults to -1 here, but the parameterless constructor leaves it at 0, so the two
	/// paths send different values when none is given.
	/// </summary>
	public ServerCmdLogin(string name, bool isPortal, int serverId = -1)
	{
        this.name = name;
        this.isPortal = isPortal;
        this.serverId = serverId;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["name"] = name;
        obj["isPortal"] = isPortal;
        obj["serverId"] = serverId;
		return obj;
	}
}

}
