using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to collecting an island's resources: the island, the credit and the storages after it.
	/// </summary>
	public class ClientCmdIslandGrabResp : BaseClientCmd
	{
		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public WorldMapIslandDAO island;

		public ClientCmdIslandGrabResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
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
			if (!obj["island"].isNone)
			{
				this.island = new WorldMapIslandDAO();
				this.island.decode(obj["island"]);
			}
		}
	}
}
