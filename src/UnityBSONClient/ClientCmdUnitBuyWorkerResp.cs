using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to hiring workers for a building: the workers, the credit and the storages after the cost.
	/// </summary>
	public class ClientCmdUnitBuyWorkerResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public Collection<UnitDAO> units;

		public ClientCmdUnitBuyWorkerResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			if (!obj["credit"].isNone)
			{
				this.credit = new CreditDAO();
				this.credit.decode(obj["credit"]);
			}
			if (!obj["storageBuildings"].isNone)
			{
				this.storageBuildings = new Collection<BuildingDAO>();
				BSONArray storageBuildingsArray = (BSONArray)obj["storageBuildings"];
				for (int i = 0; i < storageBuildingsArray.Count; i++)
				{
					BuildingDAO dao = new BuildingDAO();
					dao.decode(storageBuildingsArray[i]);
					this.storageBuildings.Add(dao);
				}
			}
			if (!obj["units"].isNone)
			{
				this.units = new Collection<UnitDAO>();
				BSONArray unitsArray = (BSONArray)obj["units"];
				for (int i = 0; i < unitsArray.Count; i++)
				{
					UnitDAO dao = new UnitDAO();
					dao.decode(unitsArray[i]);
					this.units.Add(dao);
				}
			}
		}
	}
}
