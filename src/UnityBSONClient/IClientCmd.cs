using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// A reply or push from the server. Callbacks tell them apart by their runtime type.
	/// </summary>
	public interface IClientCmd
	{
		/// <summary>
		/// Fills this command from the document the server sent.
		/// </summary>
		void decode(BSONObject obj);
	}
}
