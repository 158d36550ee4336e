using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push reporting a failure on the server.
	/// </summary>
	public class ClientCmdMessageException : BaseClientCmd
	{
		public string message;

		public ClientCmdMessageException()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.message = obj["message"].stringValue;
		}
	}
}
