/*
 * Encodes a request to upgrade one user building, with a flag choosing whether jewels are used,
 * plus the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdBuildingUpgrade : BaseServerCmd
	{
		public int userBuildingId;

        public bool withJewels;

		public ServerCmdBuildingUpgrade()
		{
		}

        public ServerCmdBuildingUpgrade(int userBuildingId, bool withJewels)
		{
			this.userBuildingId = userBuildingId;
            this.withJewels = withJewels;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["userBuildingId"] = this.userBuildingId;
            // The bool is wrapped in a BSONValue by hand, while the int fields are assigned
            // directly.
            bSONObject ["withJewels"] = new BSONValue(this.withJewels);
            return bSONObject;
		}
	}
}
