using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to changing a member's rank: the member with the new rank.
	/// </summary>
	public class ClientCmdClanMemberRankResp : BaseClientCmd
	{
		public int errorCode;

		public ClanMemberDAO member;

		public ClientCmdClanMemberRankResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.member = DecodeDAO<ClanMemberDAO>(obj["member"]);
		}
	}
}
