/*
 * Encodes an attack history request, carrying only the shared meta and id keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdIslandAttackHistory : BaseServerCmd
	{
		public ServerCmdIslandAttackHistory()
		{
		}
		
		public override BSONObject encode ()
		{
			BSONObject bSONObject = new BSONObject();
			// meta is written before id here, and keys are read by name.
			bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["id"] = base.id;
			return bSONObject;
		}
	}
}
