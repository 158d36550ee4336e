using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a request for the details of a clan.
	/// </summary>
	public class ClientCmdClanInfoResp : BaseClientCmd
	{
		public int errorCode;

		public ClanDAO clan;

		public ClientCmdClanInfoResp()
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
