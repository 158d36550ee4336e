/*
 * Encodes a clan invite aimed at one user, who is named by three integers: userId, userPid and
 * userServerRef.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanInvite : BaseServerCmd
	{
		public int userId;

        public int userPid;

        public int userServerRef;

        /// <summary>
        /// This is the only constructor, so all three identifiers have to be given together.
        /// </summary>
        public ServerCmdClanInvite(int userId, int userPid, int userServerRef)
		{
			this.userId = userId;
            this.userPid = userPid;
            this.userServerRef = userServerRef;
		}

        public override BSONObject encode()
        {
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
