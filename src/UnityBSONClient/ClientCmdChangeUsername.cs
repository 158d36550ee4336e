using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a change of the player's name.
	/// </summary>
	public class ClientCmdChangeUsername : BaseClientCmd
	{
		public int errorCode;

		public ClientCmdChangeUsername()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
		}
	}
}
