/*
 * Encodes a request to change the username, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdChangeUsername : BaseServerCmd
	{
		public string username;

        public ServerCmdChangeUsername()
		{
		}

		public ServerCmdChangeUsername(string username)
		{
			this.username = username;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
            // The string is assigned unchanged; nothing here trims it or checks its length.
            bSONObject ["username"] = this.username;
            return bSONObject;
		}
	}
}
