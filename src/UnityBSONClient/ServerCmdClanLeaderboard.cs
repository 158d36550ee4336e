/*
 * Encodes a clan leaderboard request for one page, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanLeaderboard : BaseServerCmd
	{
		/// <summary>
		/// With the parameterless constructor, page stays -1, and that value is sent as it is.
		/// </summary>
		public int page = -1;

		public ServerCmdClanLeaderboard()
		{
		}

		public ServerCmdClanLeaderboard(int page, int tier)
		{
			this.page = page;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["page"] = this.page;
			return bSONObject;
		}
	}
}
