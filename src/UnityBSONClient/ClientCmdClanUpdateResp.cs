using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a refresh of the player's own clan.
	/// </summary>
	public class ClientCmdClanUpdateResp : BaseClientCmd
	{
		public int errorCode;

		public ClanDAO clan;

		public ClientCmdClanUpdateResp()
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
