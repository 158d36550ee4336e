/*
 * Holds the same four fields as ClientCmdPortalLoginMobile under the same keys; only the runtime
 * type and "meta" tell a register reply from a login one.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to registering with the portal on a mobile device.
	/// </summary>
	public class ClientCmdPortalRegisterMobile : BaseClientCmd
	{
		public int errorCode;

		public bool loginRequired;

		public string username;

		public int portalId;

		public ClientCmdPortalRegisterMobile()
		{
		}

		public override void decode(BSONObject obj)
		{
			// id and meta are base-class fields every reply fills.
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.loginRequired = obj["loginRequired"].boolValue;
			this.username = obj["username"].stringValue;
			this.portalId = obj["portalId"].int32Value;
		}
	}
}
