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
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			// The key is the field's name, not "battleMsgs" as in the history reply.
			this.battleMessages = DecodeList<BattleMsgDAO>(obj["battleMessages"]);
			this.occupiedIslands = DecodeList<WorldMapIslandDAO>(obj["occupiedIslands"]);
			this.buildings = DecodeList<BuildingDAO>(obj["buildings"]);
		}
	}
}
