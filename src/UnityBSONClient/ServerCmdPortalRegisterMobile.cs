/*
 * Builds a portal registration request carrying deviceId, token and tokenSecret beside meta and
 * id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdPortalRegisterMobile: BaseServerCmd
{
    public string deviceId;
    public string token;
    public string tokenSecret;

    public ServerCmdPortalRegisterMobile()
    {
    }
	
	public ServerCmdPortalRegisterMobile(string deviceId, string token, string tokenSecret)
	{
        this.deviceId = deviceId;
        this.token = token;
        this.tokenSecret = tokenSecret;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		// The keys are the same as in ServerCmdPortalLoginMobile; the class name in meta is what
		// distinguishes a registration from a login.
		obj["meta"] = this.GetType().Name;
        obj["deviceId"] = deviceId;
        obj["token"] = token;
        obj["tokenSecret"] = tokenSecret;
		return obj;
	}
}

}
