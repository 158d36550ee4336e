/*
 * Encodes a request to replay one battle by battleRef, with the shared meta and id keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdIslandAttackReplay : BaseServerCmd
	{
		public int battleRef;

		public ServerCmdIslandAttackReplay(int battleRef)
		{
			this.battleRef = battleRef;
		}

		/// <summary>
		/// With this constructor, battleRef stays 0 until it is set directly.
		/// </summary>
		public ServerCmdIslandAttackReplay()
		{
		}

        public override BSONObject encode ()
		{
			BSONObject bSONObject = new BSONObject();
			bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["id"] = base.id;
			bSONObject ["battleRef"] = this.battleRef;
			return bSONObject;
		}
	}
}
