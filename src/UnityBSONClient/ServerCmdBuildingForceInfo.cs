/*
 * Encodes a request that names one user building by userBuildingId, with the shared id and meta
 * keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdBuildingForceInfo : BaseServerCmd
	{
		public int userBuildingId;

        public ServerCmdBuildingForceInfo()
		{
		}

		public ServerCmdBuildingForceInfo(int userBuildingId, int position)
		{
			this.userBuildingId = userBuildingId;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            // This encode matches the one in ServerCmdBuildingForce; the two requests differ only
            // in meta.
            bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["userBuildingId"] = this.userBuildingId;
			return bSONObject;
		}
	}
}
