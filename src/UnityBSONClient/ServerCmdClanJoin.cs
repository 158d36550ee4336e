/*
 * Encodes a request to join a clan by clanId, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanJoin : BaseServerCmd
	{
		public int clanId;

        public ServerCmdClanJoin()
		{
		}

		public ServerCmdClanJoin(int clanId)
		{
			this.clanId = clanId;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            // meta takes the runtime class name, so a subclass would send its own name.
            bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["clanId"] = this.clanId;
			return bSONObject;
		}
	}
}
