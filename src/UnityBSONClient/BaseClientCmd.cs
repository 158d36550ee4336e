using System.Collections.ObjectModel;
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
		/// Each subclass reads the "id" and "meta" every server document carries, and its own fields.
		/// </summary>
		public abstract void decode(BSONObject obj);

		/// <summary>
		/// Decodes a DAO sent under a key; null when the key is absent.
		/// </summary>
		protected static T DecodeDAO<T>(BSONValue value) where T : BaseDAO, new()
		{
			if (value.isNone)
			{
				return null;
			}
			T dao = new T();
			dao.decode(value);
			return dao;
		}

		/// <summary>
		/// Decodes each element of an array into its own DAO, in array order; null when the key is
		/// absent. StaticFileDAO reads its collections with it too.
		/// </summary>
		internal static Collection<T> DecodeList<T>(BSONValue value) where T : BaseDAO, new()
		{
			if (value.isNone)
			{
				return null;
			}
			Collection<T> list = new Collection<T>();
			BSONArray array = (BSONArray)value;
			for (int i = 0; i < array.Count; i++)
			{
				list.Add(DecodeDAO<T>(array[i]));
			}
			return list;
		}
	}
}
