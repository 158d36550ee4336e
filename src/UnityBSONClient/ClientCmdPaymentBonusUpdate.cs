using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push with the player's payment bonuses now in force; no list means none.
	/// </summary>
	public class ClientCmdPaymentBonusUpdate : BaseClientCmd
	{
		public Collection<PaymentBonusDAO> bonus;

		public ClientCmdPaymentBonusUpdate()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			if (!obj["bonus"].isNone)
			{
				this.bonus = new Collection<PaymentBonusDAO>();
				BSONArray bonusArray = (BSONArray)obj["bonus"];
				for (int i = 0; i < bonusArray.Count; i++)
				{
					PaymentBonusDAO dao = new PaymentBonusDAO();
					dao.decode(bonusArray[i]);
					this.bonus.Add(dao);
				}
			}
		}
	}
}
