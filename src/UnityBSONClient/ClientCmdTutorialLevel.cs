/*
 * Decodes the server's answer to saving tutorial progress: an error code and the tutorial level,
 * both read as 32-bit integers.
 */
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to storing the player's tutorial progress.
	/// </summary>
	public class ClientCmdTutorialLevel : BaseClientCmd
	{
		public int errorCode;

		public int tutorialLevel;

		public ClientCmdTutorialLevel()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.tutorialLevel = obj["tutorialLevel"].int32Value;
		}
	}
}
