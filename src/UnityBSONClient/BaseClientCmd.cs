using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Base for every incoming command; each subclass reads its own fields in decode.
	/// </summary>
	public abstract class BaseClientCmd : IClientCmd
	{
		public int id;

		public string meta;

		/// <summary>
		/// Reads the "id" and "meta" every server document carries; the subclasses override it to
		/// read their own fields as well.
		/// </summary>
		public virtual void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
		}
	}
}
