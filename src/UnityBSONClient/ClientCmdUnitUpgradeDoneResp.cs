using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a finished unit upgrade timer; leftTime above 0 means the upgrade is not done yet.
	/// </summary>
	public class ClientCmdUnitUpgradeDoneResp : BaseClientCmd
	{
		public int xp;

		public UnitUpgradeDAO upgradeUnit;

		public int leftTime;

		public ClientCmdUnitUpgradeDoneResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.xp = obj["xp"].int32Value;
			// The key is the field's name, not "unitUpgrade" as in the other upgrade replies.
			this.upgradeUnit = DecodeDAO<UnitUpgradeDAO>(obj["upgradeUnit"]);
			this.leftTime = obj["leftTime"].int32Value;
		}
	}
}
