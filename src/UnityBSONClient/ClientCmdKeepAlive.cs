using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Keep-alive push from the server; the client answers it with the same cmdId.
	/// </summary>
	public class ClientCmdKeepAlive : BaseClientCmd
	{
		public int cmdId;

		public ClientCmdKeepAlive()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.cmdId = obj["cmdId"].int32Value;
		}
	}
}
