/*
 * Builds a leaderboard page request holding meta, id, page and tier.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdLeaderBoard: BaseServerCmd
{
    /// <summary>
    /// Both default to -1 when the parameterless constructor is used, and that -1 is sent as is.
    /// </summary>
    public int page = -1;
    public int tier = -1;

    public ServerCmdLeaderBoard()
    {
    }
	
	public ServerCmdLeaderBoard(int page, int tier)
	{
        this.page = page;
        this.tier = tier;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["page"] = page;
        obj["tier"] = tier;
		return obj;
	}
}

}
