/*
 * Encodes a request to cancel a building upgrade by its userBuildingId, with the shared id and
 * meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdBuildingUpgradeCancel : BaseServerCmd
	{
		public int userBuildingId;

        public ServerCmdBuildingUpgradeCancel()
		{
		}

		public ServerCmdBuildingUpgradeCancel(int userBuildingId)
		{
			this.userBuildingId = userBuildingId;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            // meta holds the runtime class name, which separates this request from the other
            // building requests.
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["userBuildingId"] = this.userBuildingId;
            return bSONObject;
		}
	}
}
