// Stands in for Kernys.Bson's BSONObject (the value tree of the Kernys.Bson library): a BSON document, keys in
// insertion order. Reading a missing key gives a value whose isNone is true and inserts nothing.
using System.Collections.Generic;

namespace Kernys.Bson
{
	/// <summary>
	/// A BSON document: values by key, kept in the order the keys were first set.
	/// </summary>
	public class BSONObject : BSONValue
	{
		private readonly OrderedDictionary<string, BSONValue> map = new OrderedDictionary<string, BSONValue>();

		public BSONObject() : base(Kind.Object)
		{
		}

		/// <summary>The number of keys.</summary>
		public override int Count
		{
			get { return map.Count; }
		}

		/// <summary>The value under key; a missing key reads as none. Setting null stores none.</summary>
		public override BSONValue this[string key]
		{
			get
			{
				BSONValue value;
				if (map.TryGetValue(key, out value))
					return value;
				return None;
			}
			set { map[key] = value ?? None; }
		}

		/// <summary>The keys and values in order, for the encoder.</summary>
		internal IEnumerable<KeyValuePair<string, BSONValue>> Entries
		{
			get { return map; }
		}
	}
}
