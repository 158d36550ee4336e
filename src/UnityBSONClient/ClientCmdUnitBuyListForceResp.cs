using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to finishing the training of several units at once for jewels.
	/// </summary>
	public class ClientCmdUnitBuyListForceResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<UnitDAO> units;

		public ClientCmdUnitBuyListForceResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			if (!obj["credit"].isNone)
			{
				this.credit = new CreditDAO();
				this.credit.decode(obj["credit"]);
			}
			if (!obj["units"].isNone)
			{
				this.units = new Collection<UnitDAO>();
				BSONArray unitsArray = (BSONArray)obj["units"];
				for (int i = 0; i < unitsArray.Count; i++)
				{
					UnitDAO dao = new UnitDAO();
					dao.decode(unitsArray[i]);
					this.units.Add(dao);
				}
			}
		}
	}
}
