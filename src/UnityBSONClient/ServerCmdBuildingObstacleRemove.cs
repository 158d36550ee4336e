/*
 * Encodes a request to remove one obstacle by its userBuildingId, with the shared id and meta
 * keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdBuildingObstacleRemove : BaseServerCmd
	{
		public int userBuildingId;

        public ServerCmdBuildingObstacleRemove()
		{
		}

		public ServerCmdBuildingObstacleRemove(int userBuildingId)
		{
			this.userBuildingId = userBuildingId;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            // meta comes from GetType, so it always matches this class's name.
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["userBuildingId"] = this.userBuildingId;
            return bSONObject;
		}
	}
}
