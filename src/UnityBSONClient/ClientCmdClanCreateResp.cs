using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to founding a clan: the new clan and the storage buildings after the gold cost.
	/// </summary>
	public class ClientCmdClanCreateResp : BaseClientCmd
	{
		public int errorCode;

		public ClanDAO clan;

		public Collection<BuildingDAO> buildings;

		public ClientCmdClanCreateResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			if (!obj["clan"].isNone)
			{
				this.clan = new ClanDAO();
				this.clan.decode(obj["clan"]);
			}
			// The storages come under "buildings" here, not "storageBuildings".
			if (!obj["buildings"].isNone)
			{
				this.buildings = new Collection<BuildingDAO>();
				BSONArray buildingsArray = (BSONArray)obj["buildings"];
				for (int i = 0; i < buildingsArray.Count; i++)
				{
					BuildingDAO dao = new BuildingDAO();
					dao.decode(buildingsArray[i]);
					this.buildings.Add(dao);
				}
			}
		}
	}
}
