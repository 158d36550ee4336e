// Stands in for Kernys.Bson's BSONArray (the value tree of the Kernys.Bson library): a BSON array.
using System.Collections.Generic;

namespace Kernys.Bson
{
	/// <summary>
	/// A BSON array of values.
	/// </summary>
	public class BSONArray : BSONValue
	{
		private readonly List<BSONValue> list = new List<BSONValue>();

		public BSONArray() : base(Kind.Array)
		{
		}

		/// <summary>The number of values.</summary>
		public override int Count
		{
			get { return list.Count; }
		}

		/// <summary>The value at index. Setting null stores none.</summary>
		public override BSONValue this[int index]
		{
			get { return list[index]; }
			set { list[index] = value ?? None; }
		}

		/// <summary>Appends a value; null appends none.</summary>
		public override void Add(BSONValue value)
		{
			list.Add(value ?? None);
		}

		/// <summary>The values in order, for the encoder.</summary>
		internal IEnumerable<BSONValue> Items
		{
			get { return list; }
		}
	}
}
