using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a login: the player's whole state, which no other reply brings. errorCode -1 is a
	/// successful login; every part but user and island is read only when the server sent it.
	/// </summary>
	public class ClientCmdLoginResp : BaseClientCmd
	{
		public int errorCode;
		public UserDAO user;
		public IslandDAO island;
		public Collection<UnitDAO> units;
		public Collection<UnitUpgradeDAO> unitUpgrades;
		public Collection<AchievementStatusDAO> achievements;
		public Collection<PaymentBonusDAO> bonus;
		public Collection<MessageDAO> inbox;
		public Collection<MessageDAO> outbox;
		public Collection<AdminMsgDAO> adminMsgs;
		public ClanDAO clan;

		public ClientCmdLoginResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.user = DecodeDAO<UserDAO>(obj["user"]);
			this.island = DecodeDAO<IslandDAO>(obj["island"]);
			this.units = DecodeListOrEmpty<UnitDAO>(obj["units"]);
			this.unitUpgrades = DecodeListOrEmpty<UnitUpgradeDAO>(obj["unitUpgrades"]);
			this.achievements = DecodeListOrEmpty<AchievementStatusDAO>(obj["achievements"]);
			this.bonus = DecodeListOrEmpty<PaymentBonusDAO>(obj["bonus"]);
			this.inbox = DecodeListOrEmpty<MessageDAO>(obj["inbox"]);
			this.outbox = DecodeListOrEmpty<MessageDAO>(obj["outbox"]);
			this.adminMsgs = DecodeListOrEmpty<AdminMsgDAO>(obj["adminMsgs"]);
			this.clan = DecodeDAO<ClanDAO>(obj["clan"]);
		}

		/// <summary>
		/// The collections of the login are read as empty when the server sent none.
		/// </summary>
		private static Collection<T> DecodeListOrEmpty<T>(BSONValue value) where T : BaseDAO, new()
		{
			return DecodeList<T>(value) ?? new Collection<T>();
		}
	}
}
