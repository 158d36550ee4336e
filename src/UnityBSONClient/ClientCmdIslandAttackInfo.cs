using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push sent when the player was attacked: the battles, the islands they occupied, the credit and
	/// the player's buildings after them.
	/// </summary>
	public class ClientCmdIslandAttackInfo : BaseClientCmd
	{
		public CreditDAO credit;

		public Collection<BattleMsgDAO> battleMessages;

		public Collection<WorldMapIslandDAO> occupiedIslands;

		public Collection<BuildingDAO> buildings;

		public ClientCmdIslandAttackInfo()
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
			// The key is the field's name, not "battleMsgs" as in the history reply.
			if (!obj["battleMessages"].isNone)
			{
				this.battleMessages = new Collection<BattleMsgDAO>();
				BSONArray battleMessagesArray = (BSONArray)obj["battleMessages"];
				for (int i = 0; i < battleMessagesArray.Count; i++)
				{
					BattleMsgDAO dao = new BattleMsgDAO();
					dao.decode(battleMessagesArray[i]);
					this.battleMessages.Add(dao);
				}
			}
			if (!obj["occupiedIslands"].isNone)
			{
				this.occupiedIslands = new Collection<WorldMapIslandDAO>();
				BSONArray occupiedIslandsArray = (BSONArray)obj["occupiedIslands"];
				for (int i = 0; i < occupiedIslandsArray.Count; i++)
				{
					WorldMapIslandDAO dao = new WorldMapIslandDAO();
					dao.decode(occupiedIslandsArray[i]);
					this.occupiedIslands.Add(dao);
				}
			}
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
