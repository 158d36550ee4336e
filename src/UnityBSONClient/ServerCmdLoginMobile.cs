/*
 * Builds a mobile login request carrying deviceId and language along with meta and id; both
 * strings stay null with the parameterless constructor.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdLoginMobile: BaseServerCmd
{
    public string deviceId;
    public string language;

    public ServerCmdLoginMobile()
    {
    }
	
	public ServerCmdLoginMobile(string deviceId, string language)
	{
        this.deviceId = deviceId;
        this.language = language;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["deviceId"] = deviceId;
        obj["language"] = language;
		return obj;
	}
}

}
