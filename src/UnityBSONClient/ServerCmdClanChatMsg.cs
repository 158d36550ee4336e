/*
 * Encodes a clan chat message, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanChatMsg : BaseServerCmd
	{
		public string msg;

        public ServerCmdClanChatMsg()
		{
		}

		public ServerCmdClanChatMsg(string msg)
		{
			this.msg = msg;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
			// With the parameterless constructor, msg stays null.
			bSONObject ["msg"] = this.msg;
			return bSONObject;
		}
	}
}
