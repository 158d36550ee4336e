using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push sent when a purchase has been booked: the jewels bought and the credit after it.
	/// </summary>
	public class ClientCmdPayment : BaseClientCmd
	{
		public CreditDAO credit;

		public int jewels;

		public ClientCmdPayment()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.jewels = obj["jewels"].int32Value;
		}
	}
}
