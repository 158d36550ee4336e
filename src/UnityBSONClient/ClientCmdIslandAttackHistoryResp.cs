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
			this.battleMsgs = DecodeList<BattleMsgDAO>(obj["battleMsgs"]);
			this.occupiedIslands = DecodeList<WorldMapIslandDAO>(obj["occupiedIslands"]);
		}
	}
}
