// Stand-in for the game server's static data: reads data/statics.json (the statics file's root document, keys as
// the client's StaticFileDAO reads them), data/localization.json and data/loader.json (id -> text), builds the
// three .defs files (one BSON document zipped as the single entry of an archive) with their MD5, and answers the
// template look-ups of the handlers.
// The data's type ids (the scene's PrefabDB and SpecialIDsTable must use the same): buildings 1 home base, 2 gold
// mine, 3 chicken roaster, 4 gold vault, 5 chicken coop, 6 palisade, 7 archer tower, 8 mortar, 9 swivel gun,
// 10 spike trap, 11 zombie hatchery, 12 scarecrow, 13 builder's hut, 14 alliance cave, 15 training camp, 16 tavern,
// 17 voodoo hut, 18 shrine, 20 ship, 21 lighthouse, 22 foundry, 23 palm tree, 30 rock (template id = type * 10 +
// level); units 1 grunt, 2 pistolera, 3 priestess, 4 whale, 5 zombie chicken, 6 hero, 7 cannonball, 8 worker,
// 9 zombie grunt (template id = 1000 + type * 10 + level; the worker's level 1 template, WorkerTemplateID, is 1081).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using MongoDB.Bson;

namespace Server
{
	/// <summary>
	/// Templates, islands, configuration values and the served files.
	/// </summary>
	public static class Statics
	{
		public static readonly Dictionary<int, BsonDocument> Buildings = new Dictionary<int, BsonDocument>();
		public static readonly Dictionary<int, BsonDocument> Units = new Dictionary<int, BsonDocument>();
		public static readonly Dictionary<int, BsonDocument> Achievements = new Dictionary<int, BsonDocument>();
		public static readonly List<BsonDocument> Islands = new List<BsonDocument>();
		public static readonly List<BsonDocument> Dependencies = new List<BsonDocument>();
		public static readonly List<BsonDocument> AmountDependencies = new List<BsonDocument>();
		static readonly Dictionary<string, double> values = new Dictionary<string, double>();
		static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		static readonly Dictionary<string, string> hashes = new Dictionary<string, string>();

		public const int Jewels = 1;
		public const int Chicken = 2;
		public const int Gold = 3;

		// Category masks the code compares exactly (BuildingFilter, AgentFilter).
		public const int HomeBase = 2;
		public const int Resource = 8;
		public const int Obstacle = 256;
		public const int Builder = 4100;
		public const int Ship = 16384;
		public const int Camp = 524292;
		public const int WorkerUnit = 32;

		public static void Load(string dataDir)
		{
			BsonDocument root = BsonDocument.Parse(File.ReadAllText(Path.Combine(dataDir, "statics.json")));
			// KeyValueDAO reads `value` as a double.
			foreach (BsonValue entry in root["values"].AsBsonArray)
			{
				BsonDocument pair = entry.AsBsonDocument;
				pair["value"] = pair["value"].ToDouble();
				values[pair["key"].AsString] = pair["value"].AsDouble;
			}
			foreach (BsonValue b in root["buildings"].AsBsonArray)
			{
				Buildings.Add(I(b, "id"), b.AsBsonDocument);
			}
			foreach (BsonValue u in root["units"].AsBsonArray)
			{
				Units.Add(I(u, "id"), u.AsBsonDocument);
			}
			foreach (BsonValue a in root["achievements"].AsBsonArray)
			{
				Achievements.Add(I(a, "id"), a.AsBsonDocument);
			}
			foreach (BsonValue i in root["islands"].AsBsonArray)
			{
				Islands.Add(i.AsBsonDocument);
			}
			foreach (BsonValue d in root["buildingDependencies"].AsBsonArray)
			{
				Dependencies.Add(d.AsBsonDocument);
			}
			foreach (BsonValue d in root["buildingMainAmountDependencies"].AsBsonArray)
			{
				AmountDependencies.Add(d.AsBsonDocument);
			}

			AddFile("loader_", "loader.bson", LocalizationFile(Path.Combine(dataDir, "loader.json")));
			AddFile("localization_", "localization.bson", LocalizationFile(Path.Combine(dataDir, "localization.json")));
			AddFile("statics_", "statics.bson", root);
		}

		/// <summary>
		/// {"1": "text", ...} becomes { clientLocalization: [ { id, value }, ... ] }.
		/// </summary>
		static BsonDocument LocalizationFile(string path)
		{
			BsonArray entries = new BsonArray();
			foreach (BsonElement element in BsonDocument.Parse(File.ReadAllText(path)))
			{
				entries.Add(new BsonDocument { { "id", int.Parse(element.Name) }, { "value", element.Value.AsString } });
			}
			return new BsonDocument("clientLocalization", entries);
		}

		static void AddFile(string prefix, string entryName, BsonDocument document)
		{
			MemoryStream zipped = new MemoryStream();
			using (ZipOutputStream zip = new ZipOutputStream(zipped))
			{
				zip.IsStreamOwner = false;
				// A fixed date keeps the bytes, and so the MD5 the client caches, the same across restarts.
				zip.PutNextEntry(new ZipEntry(entryName) { DateTime = new DateTime(2000, 1, 1) });
				byte[] bson = document.ToBson();
				zip.Write(bson, 0, bson.Length);
				zip.CloseEntry();
				zip.Finish();
			}
			byte[] bytes = zipped.ToArray();
			files[prefix] = bytes;
			hashes[prefix] = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
		}

		static string PrefixOf(string fileName)
		{
			if (fileName == null || !fileName.EndsWith(".defs"))
			{
				return null;
			}
			foreach (string prefix in files.Keys)
			{
				if (fileName.StartsWith(prefix) && fileName.IndexOf('/') < 0)
				{
					return prefix;
				}
			}
			return null;
		}

		/// <summary>
		/// The zipped bytes served for e.g. "statics_en.defs", or null.
		/// </summary>
		public static byte[] FileFor(string fileName)
		{
			string prefix = PrefixOf(fileName);
			return prefix == null ? null : files[prefix];
		}

		/// <summary>
		/// Lowercase hex MD5 of the zipped bytes served under that name, or null.
		/// </summary>
		public static string HashFor(string fileName)
		{
			string prefix = PrefixOf(fileName);
			return prefix == null ? null : hashes[prefix];
		}

		public static int I(BsonValue document, string key)
		{
			return document[key].ToInt32();
		}

		public static double Value(string key)
		{
			return values[key];
		}

		public static int IntValue(string key)
		{
			return (int)values[key];
		}

		public static BsonDocument Building(int templateId)
		{
			return Buildings.GetValueOrDefault(templateId);
		}

		public static BsonDocument Unit(int templateId)
		{
			return Units.GetValueOrDefault(templateId);
		}

		public static BsonDocument BuildingByType(int typeId, int level)
		{
			return ByType(Buildings, typeId, level);
		}

		public static BsonDocument UnitByType(int typeId, int level)
		{
			return ByType(Units, typeId, level);
		}

		static BsonDocument ByType(Dictionary<int, BsonDocument> templates, int typeId, int level)
		{
			foreach (BsonDocument template in templates.Values)
			{
				if (I(template, "sub_category_ref") == typeId && I(template, "level") == level)
				{
					return template;
				}
			}
			return null;
		}

		/// <summary>
		/// The next level's template, or null at the highest level.
		/// </summary>
		public static BsonDocument NextBuilding(BsonDocument template)
		{
			return BuildingByType(I(template, "sub_category_ref"), I(template, "level") + 1);
		}

		public static BsonDocument NextUnit(BsonDocument template)
		{
			return UnitByType(I(template, "sub_category_ref"), I(template, "level") + 1);
		}

		public static BsonDocument Island(int islandRef)
		{
			return islandRef >= 1 && islandRef <= Islands.Count ? Islands[islandRef - 1] : null;
		}

		public static BsonDocument WorkerTemplate()
		{
			foreach (BsonDocument template in Units.Values)
			{
				if (I(template, "category_ref") == WorkerUnit && I(template, "level") == 1)
				{
					return template;
				}
			}
			return null;
		}

		// Jewel prices at the rates of `values` (JewelsPerHour, GoldPerJewel, ChickenPerJewel), rounded up in single
		// precision as the client's Currencies does; Discounted takes JewelDiscountPercentage off the final price.
		public static int SecondsToJewels(int seconds)
		{
			return seconds <= 0 ? 0 : (int)Math.Ceiling(seconds * (float)Value("JewelsPerHour") / 3600.0f);
		}

		public static int ResourceToJewels(int currency, int amount)
		{
			if (amount <= 0)
			{
				return 0;
			}
			if (currency == Jewels)
			{
				return amount;
			}
			return (int)Math.Ceiling(amount / (float)Value(currency == Gold ? "GoldPerJewel" : "ChickenPerJewel"));
		}

		public static int Discounted(int jewels)
		{
			return jewels <= 0 ? 0 : (int)Math.Ceiling(jewels * (100.0f - (float)Value("JewelDiscountPercentage")) / 100.0f);
		}

		/// <summary>
		/// Experience for finishing something that took that many seconds: the square root, at least 1.
		/// </summary>
		public static int ExperienceFor(int seconds)
		{
			return Math.Max(1, (int)Math.Sqrt(Math.Max(0, seconds)));
		}
	}
}
