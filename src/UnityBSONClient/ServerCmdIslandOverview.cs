using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Encodes an island overview request, carrying only the shared meta and id keys.
	/// </summary>
	public class ServerCmdIslandOverview : BaseServerCmd
	{
		public ServerCmdIslandOverview()
		{
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            // No other fields exist, so meta alone identifies the request.
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["id"] = base.id;
            return bSONObject;
        }
	}
}
