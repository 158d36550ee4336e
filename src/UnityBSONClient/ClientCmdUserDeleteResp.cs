using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to deleting the player's account.
	/// </summary>
	public class ClientCmdUserDeleteResp : BaseClientCmd
	{
		public int errorCode;

		public ClientCmdUserDeleteResp()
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
