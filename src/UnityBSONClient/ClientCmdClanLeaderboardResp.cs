using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// One page of the clan leaderboard; no list means the request was denied.
	/// </summary>
	public class ClientCmdClanLeaderboardResp : BaseClientCmd
	{
		public Collection<ClanLeaderboardDAO> leaderboard;

		public int currentPage;

		public int totalPages;

		public ClientCmdClanLeaderboardResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.leaderboard = DecodeList<ClanLeaderboardDAO>(obj["leaderboard"]);
			this.currentPage = obj["currentPage"].int32Value;
			this.totalPages = obj["totalPages"].int32Value;
		}
	}
}
