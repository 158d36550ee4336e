using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to accepting a player's request to join: the clan after it.
	/// </summary>
	public class ClientCmdClanRequestAcceptResp : BaseClientCmd
	{
		public int errorCode;

		public ClanDAO clan;

		public ClientCmdClanRequestAcceptResp()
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
