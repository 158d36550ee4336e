using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to removing a member from the clan: the clan after it.
	/// </summary>
	public class ClientCmdClanKickResp : BaseClientCmd
	{
		public int errorCode;

		public ClanDAO clan;

		public ClientCmdClanKickResp()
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
