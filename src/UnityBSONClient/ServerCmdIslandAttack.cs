/*
 * Encodes a request to attack using a snapshot reference and a ring number, with the shared id and
 * meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdIslandAttack : BaseServerCmd
	{
		public int snapshotRef;

        public int ring;

		public ServerCmdIslandAttack(int snapshotRef, int ring)
		{
			this.snapshotRef = snapshotRef;
            this.ring = ring;
		}

        public ServerCmdIslandAttack()
        {
        }

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            // meta is written before id here, but keys are read by name, as the decode in
            // ClientCmdVersionCheckResp does.
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["id"] = base.id;
            bSONObject ["snapshotRef"] = this.snapshotRef;
            bSONObject ["ring"] = this.ring;
            return bSONObject;
		}
	}
}
