using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a gift of honour: the giver's storage buildings after it.
	/// </summary>
	public class ClientCmdBattleGiftResp : BaseClientCmd
	{
		public Collection<BuildingDAO> storageBuildings;

		public ClientCmdBattleGiftResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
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
		}
	}
}
