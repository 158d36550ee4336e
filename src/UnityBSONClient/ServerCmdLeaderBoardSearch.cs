/*
 * Builds a leaderboard search request carrying the search text and page, along with meta and id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdLeaderBoardSearch: BaseServerCmd
{
    public string searchString;
    /// <summary>
    /// page defaults to -1 with the parameterless constructor, while searchString is then left
    /// null.
    /// </summary>
    public int page = -1;

    public ServerCmdLeaderBoardSearch()
    {
    }
	
	public ServerCmdLeaderBoardSearch(string searchString, int page)
	{
        this.page = page;
        this.searchString = searchString;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["page"] = page;
        obj["searchString"] = searchString;
		return obj;
	}
}

}
