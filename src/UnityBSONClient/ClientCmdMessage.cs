using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push with new mail for the player's inbox and outbox.
	/// </summary>
	public class ClientCmdMessage : BaseClientCmd
	{
		public Collection<MessageDAO> inbox;

		public Collection<MessageDAO> outbox;

		public ClientCmdMessage()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.inbox = DecodeList<MessageDAO>(obj["inbox"]);
			this.outbox = DecodeList<MessageDAO>(obj["outbox"]);
		}
	}
}
