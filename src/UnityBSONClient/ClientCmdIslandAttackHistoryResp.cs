using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a request for the battle log: the battles and the islands they occupied.
	/// </summary>
	public class ClientCmdIslandAttackHistoryResp : BaseClientCmd
	{
		public Collection<BattleMsgDAO> battleMsgs;

		public Collection<WorldMapIslandDAO> occupiedIslands;

		public ClientCmdIslandAttackHistoryResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			if (!obj["battleMsgs"].isNone)
			{
				this.battleMsgs = new Collection<BattleMsgDAO>();
				BSONArray battleMsgsArray = (BSONArray)obj["battleMsgs"];
				for (int i = 0; i < battleMsgsArray.Count; i++)
				{
					BattleMsgDAO dao = new BattleMsgDAO();
					dao.decode(battleMsgsArray[i]);
					this.battleMsgs.Add(dao);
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
		}
	}
}
