using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to starting a unit upgrade: the upgrade, the credit and the storages after the cost.
	/// </summary>
	public class ClientCmdUnitUpgradeResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public UnitUpgradeDAO unitUpgrade;

		public ClientCmdUnitUpgradeResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.unitUpgrade = DecodeDAO<UnitUpgradeDAO>(obj["unitUpgrade"]);
		}
	}
}
