using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply with the public profile of a player.
	/// </summary>
	public class ClientCmdUserInfoResp : BaseClientCmd
	{
		public UserInfoDAO userInfo;

		public ClientCmdUserInfoResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.userInfo = DecodeDAO<UserInfoDAO>(obj["userInfo"]);
		}
	}
}
