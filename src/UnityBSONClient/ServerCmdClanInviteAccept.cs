/*
 * Encodes acceptance of a clan invite by clanId, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanInviteAccept : BaseServerCmd
	{
		public int clanId;

		/// <summary>
		/// This class has only this constructor, so clanId is always set.
		/// </summary>
		public ServerCmdClanInviteAccept(int clanId)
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
