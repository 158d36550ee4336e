/*
 * Encodes a request that names one user building by userBuildingId, with the shared id and meta
 * keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdBuildingGrab : BaseServerCmd
	{
		public int userBuildingId;

        public ServerCmdBuildingGrab()
		{
		}

		public ServerCmdBuildingGrab(int userBuildingId, int position)
		{
			this.userBuildingId = userBuildingId;
		}

        public override BSONObject encode()
        {
            // Each call builds a new object, so field changes made between calls show up in the
            // next encode.
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["userBuildingId"] = this.userBuildingId;
			return bSONObject;
		}
	}
}
