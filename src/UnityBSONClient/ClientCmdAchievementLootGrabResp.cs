using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to claiming an achievement loot stage: the achievement's status after the claim.
	/// </summary>
	public class ClientCmdAchievementLootGrabResp : BaseClientCmd
	{
		public AchievementStatusDAO status;

		public ClientCmdAchievementLootGrabResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.status = DecodeDAO<AchievementStatusDAO>(obj["status"]);
		}
	}
}
