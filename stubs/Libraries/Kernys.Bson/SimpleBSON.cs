// Stands in for Kernys.Bson's SimpleBSON (the encoder of the Kernys.Bson library): turns a BSONObject into BSON
// bytes and back. The byte encoding itself is done by the NuGet package MongoDB.Bson.
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace Kernys.Bson
{
	/// <summary>
	/// Dump and Load of whole BSON documents (the int32 length prefix included).
	/// </summary>
	public static class SimpleBSON
	{
		/// <summary>Reads one whole BSON document.</summary>
		public static BSONObject Load(byte[] buf)
		{
			BsonDocument document = BsonSerializer.Deserialize<BsonDocument>(buf);
			return (BSONObject)FromBson(document);
		}

		/// <summary>Writes a document as BSON bytes.</summary>
		public static byte[] Dump(BSONObject obj)
		{
			return ((BsonDocument)ToBson(obj)).ToBson();
		}

		private static BsonValue ToBson(BSONValue value)
		{
			switch (value.kind) {
			case BSONValue.Kind.None: return BsonNull.Value;
			case BSONValue.Kind.Int32: return new BsonInt32(value.int32Value);
			case BSONValue.Kind.Int64: return new BsonInt64(value.int64Value);
			case BSONValue.Kind.Double: return new BsonDouble(value.doubleValue);
			case BSONValue.Kind.Boolean: return value.boolValue ? BsonBoolean.True : BsonBoolean.False;
			case BSONValue.Kind.String: return new BsonString(value.stringValue);
			case BSONValue.Kind.Binary: return new BsonBinaryData(value.binaryValue);
			case BSONValue.Kind.Object:
				BsonDocument document = new BsonDocument();
				foreach (KeyValuePair<string, BSONValue> entry in ((BSONObject)value).Entries)
					document.Add(entry.Key, ToBson(entry.Value));
				return document;
			case BSONValue.Kind.Array:
				BsonArray array = new BsonArray();
				foreach (BSONValue item in ((BSONArray)value).Items)
					array.Add(ToBson(item));
				return array;
			}
			throw new NotSupportedException("BSON value kind " + value.kind);
		}

		private static BSONValue FromBson(BsonValue value)
		{
			switch (value.BsonType) {
			case BsonType.Null: return BSONValue.None;
			case BsonType.Int32: return new BSONValue(value.AsInt32);
			case BsonType.Int64: return new BSONValue(value.AsInt64);
			case BsonType.Double: return new BSONValue(value.AsDouble);
			case BsonType.Boolean: return new BSONValue(value.AsBoolean);
			case BsonType.String: return new BSONValue(value.AsString);
			case BsonType.Binary: return new BSONValue(value.AsByteArray);
			case BsonType.Document:
				BSONObject obj = new BSONObject();
				foreach (BsonElement element in value.AsBsonDocument)
					obj[element.Name] = FromBson(element.Value);
				return obj;
			case BsonType.Array:
				BSONArray array = new BSONArray();
				foreach (BsonValue item in value.AsBsonArray)
					array.Add(FromBson(item));
				return array;
			}
			throw new NotSupportedException("BSON type " + value.BsonType + " is not read");
		}
	}
}
