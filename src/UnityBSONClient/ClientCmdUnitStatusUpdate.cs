using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push with the new status of units in training.
	/// </summary>
	public class ClientCmdUnitStatusUpdate : BaseClientCmd
	{
		public Collection<UnitDAO> units;

		public ClientCmdUnitStatusUpdate()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.units = DecodeList<UnitDAO>(obj["units"]);
		}
	}
}
