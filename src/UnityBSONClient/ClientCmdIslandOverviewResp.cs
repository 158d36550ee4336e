using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to the island overview: the islands of the world map, each with its owner and the
	/// resources stored on it. islandRef is the 1-based static island id.
	/// </summary>
	public class ClientCmdIslandOverviewResp : BaseClientCmd
	{
		public Collection<WorldMapIslandDAO> islands;

		public ClientCmdIslandOverviewResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.islands = DecodeList<WorldMapIslandDAO>(obj["islands"]);
		}
	}
}
