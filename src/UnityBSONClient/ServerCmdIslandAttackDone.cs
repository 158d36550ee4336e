using Kernys.Bson;
using System.Collections.Generic;

namespace UnityBSONClient
{
	/// <summary>
	/// Reports the result of an attack, along with the tables and event data needed for the replay.
	/// </summary>
	public class ServerCmdIslandAttackDone : BaseServerCmd
	{
		public int battleRef;

        public int winnerUserRef;

        /// <summary>
        /// averageDamage is not set by either constructor, so it is sent as 0 unless assigned
        /// beforehand.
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
		/// The collections are stored by reference, so changes made after this and before encode
		/// will be sent.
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

        /// <summary>
        /// Every collection field must be non-null before encode; a null one throws when its
        /// enumerator is requested.
        /// </summary>
        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["id"] = base.id;
            bSONObject ["battleRef"] = this.battleRef;
            bSONObject ["winnerUserRef"] = this.winnerUserRef;
            bSONObject ["averageDamage"] = this.averageDamage;
            // Each damaged building encodes itself into a sub-document; an empty collection gives
            // an empty array.
            bSONObject ["damagedBuildings"] = new BSONArray();
            using (IEnumerator<BuildingDamageDAO> enumerator = this.damagedBuildings.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BuildingDamageDAO current = enumerator.Current;
                    bSONObject ["damagedBuildings"].Add(current.encode());
                }
            }
            bSONObject ["killedUnitIds"] = new BSONArray();
            using (IEnumerator<int> enumerator2 = this.killedUnitIds.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    int current2 = enumerator2.Current;
                    bSONObject ["killedUnitIds"].Add(current2);
                }
            }
            // The four replay tables each get their own fresh array, so their contents never mix.
            BSONArray bSONArray = new BSONArray();
			using (IEnumerator<int> enumerator3 = this.replayBuildingTable.GetEnumerator())
			{
				while (enumerator3.MoveNext())
				{
					int current3 = enumerator3.Current;
					// Each int is wrapped in a BSONValue explicitly here, whereas killedUnitIds
					// adds the ints directly.
					bSONArray.Add(new BSONValue(current3));
				}
			}
            bSONObject ["replayBuildingTable"] = bSONArray;
            bSONArray = new BSONArray();
            using (IEnumerator<int> enumerator4 = this.replayBuildingStatusTable.GetEnumerator())
            {
                while (enumerator4.MoveNext())
                {
                    int current4 = enumerator4.Current;
                    bSONArray.Add(new BSONValue(current4));
                }
            }
            bSONObject ["replayBuildingStatusTable"] = bSONArray;
            bSONArray = new BSONArray();
            using (IEnumerator<int> enumerator5 = this.replayOffensiveUnitTable.GetEnumerator())
            {
                while (enumerator5.MoveNext())
                {
                    int current5 = enumerator5.Current;
                    bSONArray.Add(new BSONValue(current5));
                }
            }
            bSONObject ["replayOffensiveUnitTable"] = bSONArray;
            bSONArray = new BSONArray();
            using (IEnumerator<int> enumerator6 = this.replayDefensiveUnitTable.GetEnumerator())
            {
                while (enumerator6.MoveNext())
                {
                    int current6 = enumerator6.Current;
                    bSONArray.Add(new BSONValue(current6));
                }
            }
            bSONObject ["replayDefensiveUnitTable"] = bSONArray;
			// The event bytes are stored as one value, not as an array.
			bSONObject ["replayEventData"] = this.replayEventData;
			bSONObject ["isTutorial"] = new BSONValue(this.isTutorial);
			return bSONObject;
		}
	}
}
