using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to joining a clan; success without a clan means the request awaits the leaders' approval.
	/// </summary>
	public class ClientCmdClanJoinResp : BaseClientCmd
	{
		public int errorCode;

		public ClanDAO clan;

		public ClientCmdClanJoinResp()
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
