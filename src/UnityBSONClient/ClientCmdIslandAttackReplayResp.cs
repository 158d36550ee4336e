using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a replay request: the battle as ServerCmdIslandAttackDone recorded it, with the
	/// defender's island as it was attacked. A missing island means the replay was refused.
	/// </summary>
	public class ClientCmdIslandAttackReplayResp : BaseClientCmd
	{
		public int battleRef;

		public int seed;

		public IslandDAO island;

		public Collection<int> replayBuildingTable;

		public Collection<int> replayOffensiveUnitTable;

		public Collection<int> replayDefensiveUnitTable;

		public byte[] replayEventData;

		public ClientCmdIslandAttackReplayResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.battleRef = obj["battleRef"].int32Value;
			this.seed = obj["seed"].int32Value;
			this.island = DecodeDAO<IslandDAO>(obj["island"]);
			this.replayBuildingTable = DecodeTable(obj["replayBuildingTable"]);
			this.replayOffensiveUnitTable = DecodeTable(obj["replayOffensiveUnitTable"]);
			this.replayDefensiveUnitTable = DecodeTable(obj["replayDefensiveUnitTable"]);
			this.replayEventData = obj["replayEventData"].binaryValue;
		}

		/// <summary>
		/// Reads an array of ints in order; a missing key gives null.
		/// </summary>
		private static Collection<int> DecodeTable(BSONValue value)
		{
			if (value.isNone)
			{
				return null;
			}
			Collection<int> table = new Collection<int>();
			BSONArray array = (BSONArray)value;
			for (int i = 0; i < array.Count; i++)
			{
				table.Add(array[i].int32Value);
			}
			return table;
		}
	}
}
