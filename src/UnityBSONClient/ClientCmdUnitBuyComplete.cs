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
			if (!obj["unit"].isNone)
			{
				this.unit = new UnitDAO();
				this.unit.decode(obj["unit"]);
			}
		}
	}
}
