/*
 * Encodes a request that names one user building by userBuildingId, with the shared id and meta
 * keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdBuildingForce : BaseServerCmd
	{
		public int userBuildingId;

        public ServerCmdBuildingForce()
		{
		}

		public ServerCmdBuildingForce(int userBuildingId, int position)
		{
			this.userBuildingId = userBuildingId;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            // meta is the runtime class name, and the receiver tells this command apart from
            // others only by it.
            bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["userBuildingId"] = this.userBuildingId;
			return bSONObject;
		}
	}
}
