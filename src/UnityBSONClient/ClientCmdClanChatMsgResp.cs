using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Clan chat messages: the echo of the player's own message, new messages of other members, or the
	/// backlog.
	/// </summary>
	public class ClientCmdClanChatMsgResp : BaseClientCmd
	{
		public Collection<ClanChatMsgDAO> chatMsgs;

		public ClientCmdClanChatMsgResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.chatMsgs = DecodeList<ClanChatMsgDAO>(obj["chatMsgs"]);
		}
	}
}
