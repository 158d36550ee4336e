using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to leaving the clan.
	/// </summary>
	public class ClientCmdClanLeaveResp : BaseClientCmd
	{
		/// <summary>
		/// The reply carries only errorCode beyond id and meta, so this is all the leave outcome
		/// the client gets.
		/// </summary>
		public int errorCode;

		public ClientCmdClanLeaveResp()
		{
		}

		/// <summary>
		/// Every key is read on each reply, whatever errorCode holds.
		/// </summary>
		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
		}
	}
}
