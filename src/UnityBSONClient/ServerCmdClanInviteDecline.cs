/*
 * Encodes the declining of a clan invite by clanId, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanInviteDecline : BaseServerCmd
	{
		public int clanId;

        public ServerCmdClanInviteDecline()
		{
		}

		public ServerCmdClanInviteDecline(int clanId)
		{
			this.clanId = clanId;
		}

        /// <summary>
        /// This encode matches the one for invite acceptance; only meta separates the two requests.
        /// </summary>
        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["clanId"] = this.clanId;
			return bSONObject;
		}
	}
}
