/*
 * Encodes a clan status change and a minimum skull count, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanStatus : BaseServerCmd
	{
		public int clanStatus;

        public int minSkulls;

        public ServerCmdClanStatus()
		{
		}

		public ServerCmdClanStatus(int clanStatus, int minSkulls)
		{
			this.clanStatus = clanStatus;
            this.minSkulls = minSkulls;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["clanStatus"] = this.clanStatus;
            // Both values are sent as plain ints with no range check here.
            bSONObject ["minSkulls"] = this.minSkulls;
            return bSONObject;
		}
	}
}
