using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// A command sent to the server: one BSON document carrying its "id", its "meta" (the class
	/// name) and its own fields.
	/// </summary>
	public interface IServerCmd
	{
		BSONObject encode();
	}
}
