/*
 * Builds a user creation request with name, language, portalId and serverRef beside meta and id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUserCreate: BaseServerCmd
{
    public string name;
    public string language;
    public int portalId;
    public int serverRef;

    public ServerCmdUserCreate()
    {
    }
	
	/// <summary>
	/// The defaults of 0 and 1 apply only here; the parameterless constructor leaves both ints at 0
	/// and the strings null.
	/// </summary>
	public ServerCmdUserCreate(string name, string language, int portalId = 0, int serverRef = 1)
	{
        this.name = name;
        this.language = language;
        this.portalId = portalId;
        this.serverRef = serverRef;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["name"] = name;
        obj["language"] = language;
        obj["portalId"] = portalId;
        obj["serverRef"] = serverRef;
		return obj;
	}
}

}
