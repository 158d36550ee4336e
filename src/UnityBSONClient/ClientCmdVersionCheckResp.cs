/*
 * Reads a version-check reply out of a BSON object into its id, its meta string and an optional
 * list of boolean hash results.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
    public class ClientCmdVersionCheckResp : BaseClientCmd
    {
        public System.Collections.ObjectModel.Collection<bool> hashCheck;

        public ClientCmdVersionCheckResp()
        {
        }

        public override void decode(BSONObject obj)
        {
            this.id = obj["id"].int32Value;
            this.meta = obj["meta"].stringValue;
            // If hashCheck is absent, the list stays null and callers must check for that;
            // otherwise each array element is read in order as a bool.
            if (!obj["hashCheck"].isNone)
            {
                this.hashCheck = new System.Collections.ObjectModel.Collection<bool>();
                BSONArray bSONArray = (BSONArray)obj["hashCheck"];
                for (int i = 0; i < bSONArray.Count; i++)
                {
                    this.hashCheck.Add(bSONArray[i].boolValue);
                }
            }
        }
    }
}
