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
			this.bonus = DecodeList<PaymentBonusDAO>(obj["bonus"]);
		}
	}
}
