/*
 * Builds a user info request naming a user by userRef, userPid and userServerRef, the same three
 * references that ServerCmdIslandVisit and ClanMemberDAO carry, sent with meta and id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdUserInfo: BaseServerCmd
{
    public int userRef;
    public int userPid;
    public int userServerRef;

    public ServerCmdUserInfo()
    {
    }
	
	public ServerCmdUserInfo(int userRef, int userPid, int userServerRef)
	{
        this.userRef = userRef;
        this.userPid = userPid;
        this.userServerRef = userServerRef;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
        obj["userRef"] = userRef;
        obj["userPid"] = userPid;
        obj["userServerRef"] = userServerRef;
		return obj;
	}
}

}
