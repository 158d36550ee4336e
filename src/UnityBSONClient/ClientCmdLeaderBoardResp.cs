using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// One page of the player leaderboard.
	/// </summary>
	public class ClientCmdLeaderBoardResp : BaseClientCmd
	{
		public Collection<LeaderBoardUserDAO> leaderboard;

		public int currentPage;

		public int totalPages;

		public ClientCmdLeaderBoardResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			if (!obj["leaderboard"].isNone)
			{
				this.leaderboard = new Collection<LeaderBoardUserDAO>();
				BSONArray leaderboardArray = (BSONArray)obj["leaderboard"];
				for (int i = 0; i < leaderboardArray.Count; i++)
				{
					LeaderBoardUserDAO dao = new LeaderBoardUserDAO();
					dao.decode(leaderboardArray[i]);
					this.leaderboard.Add(dao);
				}
			}
			this.currentPage = obj["currentPage"].int32Value;
			this.totalPages = obj["totalPages"].int32Value;
		}
	}
}
