using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push sent when the progress of an achievement changed.
	/// </summary>
	public class ClientCmdAchievementStatusUpdate : BaseClientCmd
	{
		public AchievementStatusDAO status;

		public ClientCmdAchievementStatusUpdate()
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
