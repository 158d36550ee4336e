using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a finished training timer; leftTime above 0 means the unit is not done yet.
	/// </summary>
	public class ClientCmdUnitBuyDoneResp : BaseClientCmd
	{
		public UnitDAO unit;

		public int leftTime;

		public ClientCmdUnitBuyDoneResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.unit = DecodeDAO<UnitDAO>(obj["unit"]);
			this.leftTime = obj["leftTime"].int32Value;
		}
	}
}
