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
			if (!obj["inbox"].isNone)
			{
				this.inbox = new Collection<MessageDAO>();
				BSONArray inboxArray = (BSONArray)obj["inbox"];
				for (int i = 0; i < inboxArray.Count; i++)
				{
					MessageDAO dao = new MessageDAO();
					dao.decode(inboxArray[i]);
					this.inbox.Add(dao);
				}
			}
			if (!obj["outbox"].isNone)
			{
				this.outbox = new Collection<MessageDAO>();
				BSONArray outboxArray = (BSONArray)obj["outbox"];
				for (int i = 0; i < outboxArray.Count; i++)
				{
					MessageDAO dao = new MessageDAO();
					dao.decode(outboxArray[i]);
					this.outbox.Add(dao);
				}
			}
		}
	}
}
