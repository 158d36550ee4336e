/*
 * Reads one building's state (workers, storage, timers, position and bonus flag) from a server
 * document; decode copies each key directly, and encode yields null.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class BuildingDAO: BaseDAO
{
    public int id;
    public int buildingRef;
    public int workers;
    public int storage;
    public int workerTimer;
    public int position;

    public int status;
    public int upgradeTimer;
    public bool bonus;

    public BuildingDAO()
    {
    }
	
	public override void decode(BSONValue obj)
	{
        id = obj["id"];
        buildingRef = obj["buildingRef"];

        workers  = obj["workers"];
        storage = obj["storage"];
        workerTimer = obj["workerTimer"];
        position = obj["position"];
        status = obj["status"];
        upgradeTimer = obj["upgradeTimer"];
        // bonus is the only flag and is read through boolValue; every other field takes the
        // indexed value as an int.
        bonus = obj["bonus"].boolValue;
    }

	public override BSONValue encode()
	{
        return null;
	}
}

}
