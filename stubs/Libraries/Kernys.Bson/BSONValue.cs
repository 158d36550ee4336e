// Stands in for Kernys.Bson's BSONValue (the value tree of the Kernys.Bson library): one BSON value, with the
// conversions the game code uses. A missing key reads as a value whose isNone is true.
using System;

namespace Kernys.Bson
{
	/// <summary>
	/// One BSON value: a scalar (int32, int64, double, bool, string, binary), none, or, through the
	/// subclasses BSONObject and BSONArray, a document or an array.
	/// </summary>
	public class BSONValue
	{
		/// <summary>The BSON types the tree holds.</summary>
		internal enum Kind
		{
			None,
			Int32,
			Int64,
			Double,
			Boolean,
			String,
			Binary,
			Object,
			Array
		}

		internal readonly Kind kind;
		private readonly int int32;
		private readonly long int64;
		private readonly double number;
		private readonly bool flag;
		private readonly string text;
		private readonly byte[] bytes;

		internal BSONValue(Kind kind)
		{
			this.kind = kind;
		}

		public BSONValue(int v)
		{
			kind = Kind.Int32;
			int32 = v;
		}

		public BSONValue(bool v)
		{
			kind = Kind.Boolean;
			flag = v;
		}

		internal BSONValue(long v)
		{
			kind = Kind.Int64;
			int64 = v;
		}

		internal BSONValue(double v)
		{
			kind = Kind.Double;
			number = v;
		}

		internal BSONValue(string v)
		{
			kind = v == null ? Kind.None : Kind.String;
			text = v;
		}

		internal BSONValue(byte[] v)
		{
			kind = v == null ? Kind.None : Kind.Binary;
			bytes = v;
		}

		/// <summary>A fresh value that holds nothing, as read for a missing key.</summary>
		internal static BSONValue None
		{
			get { return new BSONValue(Kind.None); }
		}

		/// <summary>True when the value holds nothing (a missing key, or a BSON null).</summary>
		public bool isNone
		{
			get { return kind == Kind.None; }
		}

		/// <summary>The value as an int; an int64 or a double converts, none reads as 0.</summary>
		public int int32Value
		{
			get
			{
				switch (kind) {
				case Kind.Int32: return int32;
				case Kind.Int64: return checked((int)int64);
				case Kind.Double: return checked((int)number);
				case Kind.None: return 0;
				}
				throw Mismatch("int32");
			}
		}

		/// <summary>The value as a long; an int32 or a double converts, none reads as 0.</summary>
		internal long int64Value
		{
			get
			{
				switch (kind) {
				case Kind.Int32: return int32;
				case Kind.Int64: return int64;
				case Kind.Double: return checked((long)number);
				case Kind.None: return 0;
				}
				throw Mismatch("int64");
			}
		}

		/// <summary>The value as a double; an int32 or int64 converts, none reads as 0.</summary>
		public double doubleValue
		{
			get
			{
				switch (kind) {
				case Kind.Double: return number;
				case Kind.Int32: return int32;
				case Kind.Int64: return int64;
				case Kind.None: return 0;
				}
				throw Mismatch("double");
			}
		}

		/// <summary>The value as a bool; none reads as false.</summary>
		public bool boolValue
		{
			get
			{
				switch (kind) {
				case Kind.Boolean: return flag;
				case Kind.None: return false;
				}
				throw Mismatch("bool");
			}
		}

		/// <summary>The value as a string; none reads as null.</summary>
		public string stringValue
		{
			get
			{
				switch (kind) {
				case Kind.String: return text;
				case Kind.None: return null;
				}
				throw Mismatch("string");
			}
		}

		/// <summary>The value as bytes; none reads as null.</summary>
		public byte[] binaryValue
		{
			get
			{
				switch (kind) {
				case Kind.Binary: return bytes;
				case Kind.None: return null;
				}
				throw Mismatch("binary");
			}
		}

		/// <summary>The number of entries of a document or array; none counts 0.</summary>
		public virtual int Count
		{
			get
			{
				if (kind == Kind.None)
					return 0;
				throw Mismatch("document or array");
			}
		}

		/// <summary>A document's value by key; on none the result is none again.</summary>
		public virtual BSONValue this[string key]
		{
			get
			{
				if (kind == Kind.None)
					return None;
				throw Mismatch("document");
			}
			set { throw Mismatch("document"); }
		}

		/// <summary>An array's value by index.</summary>
		public virtual BSONValue this[int index]
		{
			get { throw Mismatch("array"); }
			set { throw Mismatch("array"); }
		}

		/// <summary>Appends to an array.</summary>
		public virtual void Add(BSONValue value)
		{
			throw Mismatch("array");
		}

		private InvalidCastException Mismatch(string wanted)
		{
			return new InvalidCastException("BSON value is " + kind + ", not " + wanted);
		}

		public static implicit operator BSONValue(int v)
		{
			return new BSONValue(v);
		}

		public static implicit operator BSONValue(long v)
		{
			return new BSONValue(v);
		}

		public static implicit operator BSONValue(bool v)
		{
			return new BSONValue(v);
		}

		public static implicit operator BSONValue(string v)
		{
			return new BSONValue(v);
		}

		public static implicit operator BSONValue(byte[] v)
		{
			return new BSONValue(v);
		}

		public static implicit operator int(BSONValue v)
		{
			return v.int32Value;
		}

		public static implicit operator long(BSONValue v)
		{
			return v.int64Value;
		}

		public static implicit operator string(BSONValue v)
		{
			return v.stringValue;
		}
	}
}
