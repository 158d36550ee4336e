using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to declining a clan invitation.
	/// </summary>
	public class ClientCmdClanInviteDeclineResp : BaseClientCmd
	{
		public int errorCode;

		public ClientCmdClanInviteDeclineResp()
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
