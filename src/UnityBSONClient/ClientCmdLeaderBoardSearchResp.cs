/*
 * Same document layout as ClientCmdLeaderBoardResp, but chosen by its own "meta" name, so
 * callbacks registered per runtime type can tell a search page from a plain one.
 */
using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// One page of a player leaderboard search.
	/// </summary>
	public class ClientCmdLeaderBoardSearchResp : BaseClientCmd
	{
		public Collection<LeaderBoardUserDAO> leaderboard;

		public int currentPage;

		public int totalPages;

		public ClientCmdLeaderBoardSearchResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.leaderboard = DecodeList<LeaderBoardUserDAO>(obj["leaderboard"]);
			this.currentPage = obj["currentPage"].int32Value;
			this.totalPages = obj["totalPages"].int32Value;
		}
	}
}
