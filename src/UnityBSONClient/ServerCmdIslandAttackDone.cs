/*
 * Encodes the end of an island attack: the battle outcome, the damaged buildings, the killed unit
 * ids, four integer replay tables, raw replay event bytes and a tutorial flag. The full
 * constructor stores each argument. encode then turns each collection into its own BSONArray,
 * walking the collection in order. Damaged buildings are encoded by calling each entry's own
 * encode method, and plain ints are appended as BSON values. The parameterless constructor leaves
 * every collection null, so those fields must be set before encode is called.
 */
using Kernys.Bson;
using System.Collections.Generic;

namespace UnityBSONClient
{
	public class ServerCmdIslandAttackDone : BaseServerCmd
	{
		public int battleRef;

        public int winnerUserRef;

        /// <summary>
        /// Neither constructor sets averageDamage, so it encodes as 0 unless the field is assigned
        /// directly.
        /// </summary>
        public int averageDamage;

        public System.Collections.ObjectModel.Collection<BuildingDamageDAO> damagedBuildings;

        public System.Collections.ObjectModel.Collection<int> killedUnitIds;

        public System.Collections.ObjectModel.Collection<int> replayBuildingTable;

        public System.Collections.ObjectModel.Collection<int> replayBuildingStatusTable;
		
		public System.Collections.ObjectModel.Collection<int> replayOffensiveUnitTable;

        public System.Collections.ObjectModel.Collection<int> replayDefensiveUnitTable;
		
		public byte[] replayEventData;

		public bool isTutorial;

		/// <summary>
		/// The collections and the byte array are stored by reference, so changes the caller makes
		/// to them before encode show up in the result.
		/// </summary>
		public ServerCmdIslandAttackDone(int battleRef, int winnerUserRef, System.Collections.ObjectModel.Collection<BuildingDamageDAO> damagedBuildings, System.Collections.ObjectModel.Collection<int> killedUnitIds, System.Collections.ObjectModel.Collection<int> replayBuildingTable, System.Collections.ObjectModel.Collection<int> replayBuildingStatusTable, System.Collections.ObjectModel.Collection<int> replayOffensiveUnitTable, System.Collections.ObjectModel.Collection<int> replayDefensiveUnitTable, byte[] replayEventData, bool isTutorial)
		{
			this.battleRef = battleRef;
			this.winnerUserRef = winnerUserRef;
			this.damagedBuildings = damagedBuildings;
			this.killedUnitIds = killedUnitIds;
            this.replayBuildingTable = replayBuildingTable;
            this.replayBuildingStatusTable = replayBuildingStatusTable;
			this.replayOffensiveUnitTable = replayOffensiveUnitTable;
            this.replayDefensiveUnitTable = replayDefensiveUnitTable;
			this.replayEventData = replayEventData;
			this.isTutorial = isTutorial;
		}

        public ServerCmdIslandAttackDone()
        {
        }

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["id"] = base.id;
            bSONObject ["battleRef"] = this.battleRef;
            bSONObject ["winnerUserRef"] = this.winnerUserRef;
            bSONObject ["averageDamage"] = this.averageDamage;
            // The array is stored under its key first and then filled through the indexer, so
            // entries keep the collection's order.
            bSONObject ["damagedBuildings"] = new BSONArray();
            // If damagedBuildings is null, GetEnumerator throws a NullReferenceException and no
            // object is returned.
            using (IEnumerator<BuildingDamageDAO> enumerator = this.damagedBuildings.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BuildingDamageDAO damagedBuilding = enumerator.Current;
                    // Each entry is turned into BSON by its own encode method, so the layout of a
                    // damaged building lives in BuildingDamageDAO.
                    bSONObject ["damagedBuildings"].Add(damagedBuilding.encode());
                }
            }
            // An empty collection still produces an empty array under the key, so the key is
            // always present.
            bSONObject ["killedUnitIds"] = new BSONArray();
            using (IEnumerator<int> enumerator = this.killedUnitIds.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int killedUnitId = enumerator.Current;
                    bSONObject ["killedUnitIds"].Add(killedUnitId);
                }
            }
            // The four replay tables reuse one local variable, but each gets a new BSONArray
            // before it is filled. For example, a replayBuildingTable of {3, 7} becomes [3, 7]
            // under its own key, and the next table starts empty.
            BSONArray bSONArray = new BSONArray();
			using (IEnumerator<int> enumerator = this.replayBuildingTable.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					int entry = enumerator.Current;
					bSONArray.Add(new BSONValue(entry));
				}
			}
            // The array is attached only after it has been filled, unlike the damagedBuildings and
            // killedUnitIds arrays, which are filled after being attached.
            bSONObject ["replayBuildingTable"] = bSONArray;
            // A new array is created here; without it, the status entries would be appended to the
            // building table already stored.
            bSONArray = new BSONArray();
            using (IEnumerator<int> enumerator = this.replayBuildingStatusTable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int entry = enumerator.Current;
                    bSONArray.Add(new BSONValue(entry));
                }
            }
            bSONObject ["replayBuildingStatusTable"] = bSONArray;
            bSONArray = new BSONArray();
            using (IEnumerator<int> enumerator = this.replayOffensiveUnitTable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int entry = enumerator.Current;
                    bSONArray.Add(new BSONValue(entry));
                }
            }
            bSONObject ["replayOffensiveUnitTable"] = bSONArray;
            bSONArray = new BSONArray();
            using (IEnumerator<int> enumerator = this.replayDefensiveUnitTable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int entry = enumerator.Current;
                    bSONArray.Add(new BSONValue(entry));
                }
            }
            bSONObject ["replayDefensiveUnitTable"] = bSONArray;
			// The byte array is assigned directly, without the per-element loop used for the
			// tables.
			bSONObject ["replayEventData"] = this.replayEventData;
			// As in ServerCmdBuildingUpgrade, the bool is wrapped in a BSONValue by hand.
			bSONObject ["isTutorial"] = new BSONValue(this.isTutorial);
			return bSONObject;
		}
	}
}
