using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply with the address that logs the player out of the platform in the browser.
	/// </summary>
	public class ClientCmdLogoutUrl : BaseClientCmd
	{
		public string logoutUrl;

		public ClientCmdLogoutUrl()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			if (!obj["logoutUrl"].isNone)
			{
				this.logoutUrl = obj["logoutUrl"].stringValue;
			}
		}
	}
}
