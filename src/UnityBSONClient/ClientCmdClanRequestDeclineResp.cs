using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to declining a player's request to join.
	/// </summary>
	public class ClientCmdClanRequestDeclineResp : BaseClientCmd
	{
		public int errorCode;

		public ClientCmdClanRequestDeclineResp()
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
