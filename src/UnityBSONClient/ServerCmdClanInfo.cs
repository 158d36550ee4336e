/*
 * Encodes a request for one clan's information by clanId, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanInfo : BaseServerCmd
	{
		public int clanId;

		/// <summary>
		/// There is no parameterless constructor, so clanId must always be supplied.
		/// </summary>
		public ServerCmdClanInfo(int clanId)
		{
			this.clanId = clanId;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
			bSONObject ["clanId"] = this.clanId;
			return bSONObject;
		}
	}
}
