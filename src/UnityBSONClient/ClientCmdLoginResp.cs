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
			if (!obj["user"].isNone)
			{
				this.user = new UserDAO();
				this.user.decode(obj["user"]);
			}
			if (!obj["island"].isNone)
			{
				this.island = new IslandDAO();
				this.island.decode(obj["island"]);
			}
			this.units = DecodeList<UnitDAO>(obj["units"]);
			this.unitUpgrades = DecodeList<UnitUpgradeDAO>(obj["unitUpgrades"]);
			this.achievements = DecodeList<AchievementStatusDAO>(obj["achievements"]);
			this.bonus = DecodeList<PaymentBonusDAO>(obj["bonus"]);
			this.inbox = DecodeList<MessageDAO>(obj["inbox"]);
			this.outbox = DecodeList<MessageDAO>(obj["outbox"]);
			this.adminMsgs = DecodeList<AdminMsgDAO>(obj["adminMsgs"]);
			if (!obj["clan"].isNone)
			{
				this.clan = new ClanDAO();
				this.clan.decode(obj["clan"]);
			}
		}

		/// <summary>
		/// Decodes each element of an array in order; a missing key gives an empty collection.
		/// </summary>
		private static Collection<T> DecodeList<T>(BSONValue value) where T : BaseDAO, new()
		{
			Collection<T> list = new Collection<T>();
			if (value.isNone)
			{
				return list;
			}
			BSONArray array = (BSONArray)value;
			for (int i = 0; i < array.Count; i++)
			{
				T dao = new T();
				dao.decode(array[i]);
				list.Add(dao);
			}
			return list;
		}
	}
}
