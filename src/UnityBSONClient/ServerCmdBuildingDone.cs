/*
 * Encodes a request that names one user building by userBuildingId, with the shared id and meta
 * keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdBuildingDone : BaseServerCmd
	{
		public int userBuildingId;

        public ServerCmdBuildingDone()
		{
		}

		public ServerCmdBuildingDone(int userBuildingId, int position)
		{
			this.userBuildingId = userBuildingId;
		}

        public override BSONObject encode()
        {
            // Each call builds a fresh BSONObject, so encoding twice gives two separate objects.
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["userBuildingId"] = this.userBuildingId;
			return bSONObject;
		}
	}
}
