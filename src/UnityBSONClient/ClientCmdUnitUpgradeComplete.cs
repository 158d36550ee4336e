using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push sent when a unit upgrade has finished, with the experience it earned.
	/// </summary>
	public class ClientCmdUnitUpgradeComplete : BaseClientCmd
	{
		public int xp;

		public UnitUpgradeDAO unitUprade;

		public ClientCmdUnitUpgradeComplete()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.xp = obj["xp"].int32Value;
			// The key is the field's name as its caller spells it.
			this.unitUprade = DecodeDAO<UnitUpgradeDAO>(obj["unitUprade"]);
		}
	}
}
