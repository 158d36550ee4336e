using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Encodes the spawning of one unit in a battle, named by battleRef and unitId, with the shared
	/// meta and id keys.
	/// </summary>
	public class ServerCmdIslandAttackSpawnUnit : BaseServerCmd
	{
		public int battleRef;

		public int unitId;

		public ServerCmdIslandAttackSpawnUnit(int battleRef, int unitId)
		{
			this.battleRef = battleRef;
			this.unitId = unitId;
		}

		public ServerCmdIslandAttackSpawnUnit()
		{
		}
		
		public override BSONObject encode ()
		{
			BSONObject bSONObject = new BSONObject();
			bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["id"] = base.id;
			bSONObject ["battleRef"] = this.battleRef;
			// Both values are sent as plain ints, with no check here that the unit belongs to the
			// battle.
			bSONObject ["unitId"] = this.unitId;
			return bSONObject;
		}
	}
}
