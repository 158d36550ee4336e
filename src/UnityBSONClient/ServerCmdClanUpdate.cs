/*
 * Encodes a clan update request, carrying only the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanUpdate : BaseServerCmd
	{
		public ServerCmdClanUpdate()
		{
		}
		
        /// <summary>
        /// No other fields exist, so meta alone identifies the request.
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
