using Kernys.Bson;
using System.Collections.Generic;

namespace UnityBSONClient
{
	/// <summary>
	/// Encodes a new-enemy request with an island reference, a snapshot reference, a ring number
	/// and a list of island user references, plus the shared meta and id keys. The list becomes a
	/// BSONArray that keeps the collection's order.
	/// </summary>
	public class ServerCmdIslandNewEnemy : BaseServerCmd
	{
		public int islandRef;

        public int snapshotRef;

        public System.Collections.ObjectModel.Collection<int> islandUserRefs;

        public int ring;

		public ServerCmdIslandNewEnemy()
		{
		}

		/// <summary>
		/// islandUserRefs is stored by reference, so later changes the caller makes to it show up
		/// in encode.
		/// </summary>
		public ServerCmdIslandNewEnemy(int islandRef, int snapshotRef, System.Collections.ObjectModel.Collection<int> islandUserRefs, int ring)
		{
			this.islandRef = islandRef;
            this.snapshotRef = snapshotRef;
            this.islandUserRefs = islandUserRefs;
			this.ring = ring;
		}

        public override BSONObject encode()
        {
			BSONObject bSONObject = new BSONObject();
			bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["id"] = base.id;
			bSONObject ["islandRef"] = this.islandRef;
            bSONObject ["snapshotRef"] = this.snapshotRef;
			bSONObject ["ring"] = this.ring;
			// The empty array is stored first and then filled through the indexer, so an empty
			// collection still sends an empty array.
			bSONObject ["islandUserRefs"] = new BSONArray();
            // If islandUserRefs is null, as it is after the parameterless constructor,
            // GetEnumerator throws a NullReferenceException.
            using (IEnumerator<int> enumerator = this.islandUserRefs.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
                    int islandUserRef = enumerator.Current;
                    // Refs are appended in order; for example {12, 5} encodes as [12, 5].
                    bSONObject ["islandUserRefs"].Add(islandUserRef);
				}
			}
			return bSONObject;
		}
	}
}
