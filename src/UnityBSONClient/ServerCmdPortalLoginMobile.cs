/*
 * Builds a portal login request carrying deviceId, token and tokenSecret beside meta and id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdPortalLoginMobile: BaseServerCmd
{
    public string deviceId;
    public string token;
    public string tokenSecret;

    public ServerCmdPortalLoginMobile()
    {
    }
	
	public ServerCmdPortalLoginMobile(string deviceId, string token, string tokenSecret)
	{
        this.deviceId = deviceId;
        this.token = token;
        this.tokenSecret = tokenSecret;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		// The keys match those of ServerCmdPortalRegisterMobile, so the server can tell the two
		// apart only by this meta name.
		obj["meta"] = this.GetType().Name;
        obj["deviceId"] = deviceId;
        obj["token"] = token;
        obj["tokenSecret"] = tokenSecret;
		return obj;
	}
}

}
