using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to accepting a clan invitation: the clan joined.
	/// </summary>
	public class ClientCmdClanInviteAcceptResp : BaseClientCmd
	{
		public int errorCode;

		public ClanDAO clan;

		public ClientCmdClanInviteAcceptResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.clan = DecodeDAO<ClanDAO>(obj["clan"]);
		}
	}
}
