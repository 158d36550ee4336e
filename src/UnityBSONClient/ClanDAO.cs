/*
 * Reads a clan from a server document: its scalar settings, an optional creator and an optional
 * members array, building a ClanMemberDAO for each nested entry; encode yields null.
 */
using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ClanDAO: BaseDAO
{
	public int clanId;
    public string clanName;
	public int clanStatus;
	public int minSkulls;
    public Collection<ClanMemberDAO> members;
    public ClanMemberDAO creator;

    public ClanDAO()
    {
    }
	
	public override void decode(BSONValue obj)
	{
		clanId = obj["clanId"];
        clanName = obj["clanName"];
		clanStatus = obj["clanStatus"];
		minSkulls = obj["minSkulls"];

        // creator stays null when the key is absent.
        if (!obj["creator"].isNone)
        {
            creator = new ClanMemberDAO();

		    creator.decode(obj["creator"]);
        }		

        // Without a members key the collection stays null; an empty array gives an empty
        // collection, entries keep server order, and the cast to BSONArray throws if the value is
        // present but not an array.
        if (!obj["members"].isNone)
		{
			members = new Collection<ClanMemberDAO>();
	    	// Iterate the array using indexing
			BSONArray memberArray = (BSONArray)obj["members"];
            for (int j = 0; j < memberArray.Count; j++)
            {
            	ClanMemberDAO clanMemberDAO = new ClanMemberDAO();
        	    clanMemberDAO.decode(memberArray[j]);
        	    members.Add(clanMemberDAO);
            }
		}
	}

	public override BSONValue encode()
	{
		return null;
	}
}

}
