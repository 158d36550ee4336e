/*
 * Builds a request reporting a tutorial level, sending tutorialLevel with meta and id; the
 * parameterless constructor leaves the level at 0.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdTutorialLevel: BaseServerCmd
{
    public int tutorialLevel;

    public ServerCmdTutorialLevel(int tutorialLevel)
    {
        this.tutorialLevel = tutorialLevel;
    }
    public ServerCmdTutorialLevel()
	{
	}
    public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["meta"] = this.GetType().Name;
		obj["id"] = id;
        obj["tutorialLevel"] = tutorialLevel;
		return obj;
	}
}

}
