/*
 * Encodes a request to leave the clan, carrying only the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanLeave : BaseServerCmd
	{
		public ServerCmdClanLeave()
		{
		}

        /// <summary>
        /// No other fields exist, so only meta identifies the request.
        /// </summary>
        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
			return bSONObject;
		}
	}
}
