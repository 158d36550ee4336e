/*
 * Reads one clan's leaderboard row from a server document; encode yields null.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ClanLeaderboardDAO: BaseDAO
{
	public int clanId;
	public string clanName;
	public int rank;            
    public int skulls;
    public int status;
    public int minSkulls;
    public int members;

    public ClanLeaderboardDAO()
    {
    }
	
	public override void decode(BSONValue obj)
	{
		clanId = obj["clanId"];
        clanName = obj["clanName"];
		rank = obj["rank"];
		skulls = obj["skulls"];
		status = obj["status"];
		minSkulls = obj["minSkulls"];
		// Here members is a count read as an int, unlike ClanDAO, where members is a list of
		// decoded ClanMemberDAO entries.
		members = obj["members"];
	}

	public override BSONValue encode()
	{
		return null;
	}
}

}
