/*
 * Builds an island visit or scout request for the server: the constructor stores the target user
 * and island references, and encode writes them into a BSON document together with the command's
 * class name and id.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdIslandVisit: BaseServerCmd
{
    public bool isScout;
    public int snapshotRef;
    public int userRef;
    public int userPid;
    public int userServerRef;
    public int islandRef;

    public ServerCmdIslandVisit()
    {
    }
	
	public ServerCmdIslandVisit(bool isScout, int snapshotRef, int userRef, int userPid, int userServerRef, int islandRef)
	{
        this.isScout = isScout;
        this.snapshotRef = snapshotRef;
        this.userRef = userRef;
        this.userPid = userPid;
        this.userServerRef = userServerRef;
        this.islandRef = islandRef;
	}
	
	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		// meta carries the runtime class name, so renaming this class changes the command name
		// that is sent; id comes from BaseServerCmd.
		obj["meta"] = this.GetType().Name;
		obj["id"] = id;
        obj["isScout"] = isScout;
        obj["snapshotRef"] = snapshotRef;
        obj["userRef"] = userRef;
        obj["userPid"] = userPid;
        obj["userServerRef"] = userServerRef;
        obj["islandRef"] = islandRef;
		return obj;
	}
}

}
