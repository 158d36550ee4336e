/*
 * Reads one clan member's identity references, rank, skulls, xp and name from a server document;
 * ClanDAO uses it both for its creator and for each members entry. encode yields null.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ClanMemberDAO: BaseDAO
{
	public int userRef;
	public int userPid;
	public int userServerRef;
	public int rank;            
	public int skulls;
    public int xp;
    public string name;

    public ClanMemberDAO()
    {
    }
	
	public override void decode(BSONValue obj)
	{
		userRef = obj["userRef"];
		userPid = obj["userPid"];
		userServerRef = obj["userServerRef"];
		rank = obj["rank"];
		skulls = obj["skulls"];
		xp = obj["xp"];
		name = obj["name"];
        
	}

	public override BSONValue encode()
	{
		return null;
	}
}

}
