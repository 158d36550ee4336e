/*
 * Encodes an incoming-attack overview request, carrying only the shared meta and id keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdIslandIncOverview : BaseServerCmd
	{
		public ServerCmdIslandIncOverview()
		{
		}
		
		/// <summary>
		/// Only meta tells this request apart from ServerCmdIslandOverview.
		/// </summary>
		public override BSONObject encode ()
		{
			BSONObject bSONObject = new BSONObject();
			bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["id"] = base.id;
			return bSONObject;
		}
	}
}
