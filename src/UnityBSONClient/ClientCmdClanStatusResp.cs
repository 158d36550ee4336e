using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to changing the clan's status and minimum skulls: the values now in force.
	/// </summary>
	public class ClientCmdClanStatusResp : BaseClientCmd
	{
		public int errorCode;

		public int clanStatus;

		public int minSkulls;

		public ClientCmdClanStatusResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.clanStatus = obj["clanStatus"].int32Value;
			this.minSkulls = obj["minSkulls"].int32Value;
		}
	}
}
