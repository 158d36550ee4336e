/*
 * Encodes a request to buy a building: the building id and a position, with the shared id and meta
 * keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdBuildingBuy : BaseServerCmd
	{
		public int buildingId;

        public int position;

        public ServerCmdBuildingBuy()
		{
		}

		public ServerCmdBuildingBuy(int buildingId, int position)
		{
			this.buildingId = buildingId;
            this.position = position;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["buildingId"] = this.buildingId;
            // position is written as a plain int, and nothing here checks its range.
            bSONObject ["position"] = this.position;
            return bSONObject;
		}
	}
}
