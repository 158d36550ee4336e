/*
 * Encodes a request to move a user building to a new position, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdBuildingMove : BaseServerCmd
	{
		public int userBuildingId;

        public int position;

        public ServerCmdBuildingMove()
		{
		}

		public ServerCmdBuildingMove(int userBuildingId, int position)
		{
			this.userBuildingId = userBuildingId;
            this.position = position;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["userBuildingId"] = this.userBuildingId;
            // position is written as given; with the parameterless constructor both fields stay 0.
            bSONObject ["position"] = this.position;
            return bSONObject;
		}
	}
}
