/*
 * Encodes an info request that carries an info string, with the shared id and meta keys.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	public class ServerCmdGetInfo : BaseServerCmd
	{
        public string info;

        public ServerCmdGetInfo()
        {
            // The constructor presets info, so every new instance sends that value unless the
            // field is changed.
            this.info = "Test";
        }

        public override BSONObject encode()
        {
            BSONObject bSONObject = new BSONObject();
            bSONObject ["meta"] = base.GetType().Name;
            bSONObject ["id"] = base.id;
            bSONObject ["info"] = this.info;
            return bSONObject;
		}
	}
}
