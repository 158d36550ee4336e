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
