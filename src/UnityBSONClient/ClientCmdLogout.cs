using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push that ends the session; errorCode 0 means the player was logged out by a login elsewhere.
	/// </summary>
	public class ClientCmdLogout : BaseClientCmd
	{
		public int errorCode;

		public ClientCmdLogout()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
		}
	}
}
