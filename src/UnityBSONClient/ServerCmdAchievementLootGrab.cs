/*
 * Builds an outgoing BSON request that carries an achievement reference and a loot value, along
 * with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdAchievementLootGrab : BaseServerCmd
	{
        public int achievementRef;
        public int loot;

        public ServerCmdAchievementLootGrab()
		{
		}

		public ServerCmdAchievementLootGrab(int achievementRef, int loot)
		{
            this.achievementRef = achievementRef;
            this.loot = loot;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            // GetType returns the runtime type, so meta holds the concrete class name, and
            // renaming the class changes what is encoded.
            bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["achievementRef"] = this.achievementRef;
			bSONObject ["loot"] = this.loot;
			return bSONObject;
		}
	}
}
