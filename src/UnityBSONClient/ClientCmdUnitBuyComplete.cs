using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push sent when a unit has finished training and is ready, with the experience it earned.
	/// </summary>
	public class ClientCmdUnitBuyComplete : BaseClientCmd
	{
		public int xp;

		public UnitDAO unit;

		public ClientCmdUnitBuyComplete()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.xp = obj["xp"].int32Value;
			this.unit = DecodeDAO<UnitDAO>(obj["unit"]);
		}
	}
}
