/*
 * Encodes the declining of a user's request to join a clan, naming the user by userId, userPid and
 * userServerRef.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanRequestDecline : BaseServerCmd
	{
		public int userId;

        public int userPid;

        public int userServerRef;

        public ServerCmdClanRequestDecline()
		{
		}

		public ServerCmdClanRequestDecline(int userId, int userPid, int userServerRef)
		{
			this.userId = userId;
            this.userPid = userPid;
            this.userServerRef = userServerRef;
		}

        public override BSONObject encode()
        {
            // This encode matches the one for request acceptance; only meta separates the two
            // requests.
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["userId"] = this.userId;
            bSONObject ["userPid"] = this.userPid;
            bSONObject ["userServerRef"] = this.userServerRef;
            return bSONObject;
		}
	}
}
