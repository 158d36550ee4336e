using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to removing an obstacle: the credit and storages after it, and the obstacle's id.
	/// </summary>
	public class ClientCmdBuildingObstacleRemoveResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public int userBuildingId;

		public ClientCmdBuildingObstacleRemoveResp()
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
			this.userBuildingId = obj["userBuildingId"].int32Value;
		}
	}
}
