/*
 * Encodes a request about one user island by userIslandId, with the shared meta and id keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdIslandGrab : BaseServerCmd
	{
		public int userIslandId;

        public ServerCmdIslandGrab()
		{
		}

		public ServerCmdIslandGrab(int userIslandId)
		{
			this.userIslandId = userIslandId;
		}

        public override BSONObject encode()
        {
			BSONObject bSONObject = new BSONObject();
			bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["id"] = base.id;
			// With the parameterless constructor, userIslandId stays 0.
			bSONObject ["userIslandId"] = this.userIslandId;
			return bSONObject;
		}
	}
}
