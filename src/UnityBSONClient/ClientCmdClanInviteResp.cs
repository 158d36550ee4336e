using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to inviting a player into the clan.
	/// </summary>
	public class ClientCmdClanInviteResp : BaseClientCmd
	{
		public int errorCode;

		public ClientCmdClanInviteResp()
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
