/*
 * Encodes a request to create a clan with a name, a status code and a minimum skull count, plus
 * the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdClanCreate : BaseServerCmd
	{
		public string name;

        public int status;

        public int minSkulls;

        public ServerCmdClanCreate()
		{
		}

		public ServerCmdClanCreate(string name, int status, int minSkulls)
		{
			this.name = name;
            this.status = status;
            this.minSkulls = minSkulls;
		}

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["id"] = base.id;
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["name"] = this.name;
            // status and minSkulls are sent as plain ints with no range check here.
            bSONObject ["status"] = this.status;
            bSONObject ["minSkulls"] = this.minSkulls;
            return bSONObject;
        }
	}
}
