/*
 * Holds an admin message read from a server BSON document; decode copies each key into its field,
 * and encode yields null.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
public class AdminMsgDAO: BaseDAO
{
    public int id;
    public string msg;
    public string title;
    public string language;
    public bool isEveryLogin;
    public bool isOnlyOneDay;
    public long startTime;
    public long endTime;

	public AdminMsgDAO()
    {
    }

    public override void decode(BSONValue obj)
	{
        id = obj["id"];
        msg = obj["msg"];
        title = obj["title"];
        language = obj["language"];
        // The two flags are read through boolValue, while numbers and strings come from implicit
        // conversions of the indexed value.
        isEveryLogin = obj["isEveryLogin"].boolValue;
        isOnlyOneDay = obj["isOnlyOneDay"].boolValue;
        startTime = obj["startTime"];
        endTime = obj["endTime"];
    }

	public override BSONValue encode()
	{
		return null;
	}
}

}
