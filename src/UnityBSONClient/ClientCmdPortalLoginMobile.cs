using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to signing in to the portal on a mobile device.
	/// </summary>
	public class ClientCmdPortalLoginMobile : BaseClientCmd
	{
		public int errorCode;

		public bool loginRequired;

		public string username;

		public int portalId;

		public ClientCmdPortalLoginMobile()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.loginRequired = obj["loginRequired"].boolValue;
			this.username = obj["username"].stringValue;
			this.portalId = obj["portalId"].int32Value;
		}
	}
}
