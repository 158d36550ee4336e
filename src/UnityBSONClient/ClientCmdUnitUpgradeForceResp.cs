/*
 * Decodes the reply to rushing a unit upgrade: the error code, the credit after the jewel cost,
 * the experience earned and the upgrade.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to finishing a unit upgrade at once for jewels.
	/// </summary>
	public class ClientCmdUnitUpgradeForceResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public int xp;

		public UnitUpgradeDAO unitUpgrade;

		public ClientCmdUnitUpgradeForceResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.xp = obj["xp"].int32Value;
			// Read under "unitUpgrade", unlike the "upgradeUnit" key of
			// ClientCmdUnitUpgradeDoneResp.
			this.unitUpgrade = DecodeDAO<UnitUpgradeDAO>(obj["unitUpgrade"]);
		}
	}
}
