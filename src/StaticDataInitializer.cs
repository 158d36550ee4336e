/*
 * Loads three static data files, loader, localization and parameters, from a local cache or by
 * download, tracking completion in a 12-bit mask with four bits per file. VerifyCache hashes each
 * cached file and sends names and hashes to the server; VerifyCacheResponseCallback turns the
 * answer into the mask. VerifyThenInitialize waits for that answer, then decodes up-to-date files
 * from the cache and downloads the rest. Each file's callback unzips and decodes it, initializes
 * its systems, stores raw bytes and hash in the cache, and sets its bits.
 */
using UnityEngine;
using System.Collections;

using UnityBSONClient;

public class StaticDataInitializer : MonoBehaviour {
	delegate void DownloadCallback(byte[] bytes, byte[] buffer);

	const string LoaderFilePrefix = "loader_";
	const string LocalizationFilePrefix = "localization_";
	const string ParametersFilePrefix = "statics_";

	const string FileSuffix = ".defs";

	/// <summary>
	/// The static callbacks write through this, so Awake must run before any data arrives.
	/// </summary>
	private static StaticDataInitializer activeInstance = null;
	public static StaticDataInitializer ActiveInstance {
		get { return StaticDataInitializer.activeInstance; }
	}

	/// <summary>
	/// Bits 0-3 mark the loader file, 4-7 localization, 8-11 parameters.
	/// </summary>
	int dataComplete;

	bool verifyingCache;

	void Awake() {
		activeInstance = this;
	}

	public void LoadDataAsync(string dataLocation) {
		StartCoroutine(VerifyThenInitialize(dataLocation));
	}

	public bool IsDataComplete() {
		// All twelve bits, 4095, are set only after each file's callback has finished.
		return dataComplete == 15+240+3840;
	}

	/* ****************************
	 *
	 * Privates
	 *
	**************************** */
	static string ComputeHashStringForBytes(byte[] bytes) {
		// Hashes the bytes as cached, which is the compressed file, not the decoded data.
		System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] hashData = md5.ComputeHash(bytes);

		System.Text.StringBuilder hex = new System.Text.StringBuilder(hashData.Length * 2);
		foreach (byte b in hashData) {
			hex.Append(b.ToString("x2"));
		}

		return hex.ToString();
	}

	static byte[] Decompress(byte[] bytes, byte[] buffer) {
		System.IO.MemoryStream inputStream = new System.IO.MemoryStream(bytes);
		ICSharpCode.SharpZipLib.Zip.ZipInputStream decompressionStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(inputStream);
		// Only the first zip entry is read.
		decompressionStream.GetNextEntry();

		System.IO.MemoryStream outputStream = new System.IO.MemoryStream();
		ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(decompressionStream, outputStream, buffer);

		outputStream.Position = 0;
		return UnityBSONClient.ByteStreamParser.parseStream(outputStream);
	}

	static void LoaderDataCallback(byte[] bytes, byte[] buffer) {
		string hashString = ComputeHashStringForBytes(bytes);
		byte[] uncompressedData = Decompress(bytes, buffer);
		Kernys.Bson.BSONObject bsonObject = Kernys.Bson.SimpleBSON.Load(uncompressedData);

		StaticClientLoaderFileDAO staticLoaderDAO = new StaticClientLoaderFileDAO();
		staticLoaderDAO.decode(bsonObject);

		// The compressed bytes and their hash are what VerifyCache checks on the next start.
		StaticDataCache.UpdateEntry(LoaderFilePrefix, hashString, bytes);

		ActiveInstance.dataComplete |= 1 + 2 + 4 + 8;
	}

	static void LocalizationDataCallback(byte[] bytes, byte[] buffer) {
		string hashString = ComputeHashStringForBytes(bytes);
		byte[] uncompressedData = Decompress(bytes, buffer);
		Kernys.Bson.BSONObject bsonObject = Kernys.Bson.SimpleBSON.Load(uncompressedData);

		StaticClientLocalizationFileDAO localizationFileDAO = new StaticClientLocalizationFileDAO();
		localizationFileDAO.decode(bsonObject);
		LocalizationDB.Initialize(localizationFileDAO.clientLocalization);

		StaticDataCache.UpdateEntry(LocalizationFilePrefix, hashString, bytes);

		ActiveInstance.dataComplete |= 16 + 32 + 64 + 128;
	}

	static void ParametersDataCallback(byte[] bytes, byte[] buffer) {
		string hashString = ComputeHashStringForBytes(bytes);
		byte[] uncompressedData = Decompress(bytes, buffer);
		Kernys.Bson.BSONObject bsonObject = Kernys.Bson.SimpleBSON.Load(uncompressedData);

		StaticFileDAO staticFileDAO = new StaticFileDAO();
		staticFileDAO.decode(bsonObject);

		GameConfiguration.Initialize(staticFileDAO.values);
		TemplateDB.Initialize(staticFileDAO);
		Achievements.Initialize(staticFileDAO.achievements);

		StaticDataCache.UpdateEntry(ParametersFilePrefix, hashString, bytes);

		ActiveInstance.dataComplete |= 256 + 512 + 1024 + 2048;
	}

	/// <summary>
	/// On a download error it logs and ends without calling back, so that file's bits stay clear
	/// and IsDataComplete stays false.
	/// </summary>
	IEnumerator FetchFile(string url, DownloadCallback callback, byte[] buffer) {
		WWW download = new WWW(url);

		yield return download;

		if (download.error != null) {
			DebugOutput.ActiveInstance.Enqueue("Error: " + download.error);
			Debug.LogError(download.error);
			yield break;
		}

		callback.Invoke(download.bytes, buffer);
	}

	void VerifyCache() {
		verifyingCache = true;

		string suffix = GameConfiguration.Language + FileSuffix;

		System.Collections.ObjectModel.Collection<string> entryHashes = new System.Collections.ObjectModel.Collection<string>();
		System.Collections.ObjectModel.Collection<string> fileNames = new System.Collections.ObjectModel.Collection<string>();
		string[] filePrefixes = {LoaderFilePrefix, LocalizationFilePrefix, ParametersFilePrefix};
		foreach (string prefix in filePrefixes) {
			string cachedHash = StaticDataCache.GetEntryHash(prefix);
			byte[] cachedData = StaticDataCache.GetEntryData(prefix);

			// Missing or mismatching entries are cleared and sent with an empty hash.
			if (cachedHash.Length <= 0 || cachedData.Length <= 0) {
				Debug.Log(prefix + " data does not exists! Fetching data.");
				StaticDataCache.ClearEntry(prefix);
				cachedHash = string.Empty;
			}
			else {
				string computedHash = ComputeHashStringForBytes(cachedData);
				if (computedHash != cachedHash) {
					Debug.LogWarning(prefix + " data is corrupt! Clearing and fetching updated data. (" + computedHash + ")");
					StaticDataCache.ClearEntry(prefix);
					cachedHash = string.Empty;
				}
			}

			entryHashes.Add(cachedHash);
			// Names and hashes are added in prefix order, the order in which the response's
			// hashCheck is read.
			fileNames.Add(prefix + suffix);
		}

		// The handler is registered before the request goes out so it is in place for the reply.
		CommandProcessor.RegisterCallback(typeof(ClientCmdVersionCheckResp), VerifyCacheResponseCallback, null);
		CommandQueue.PushToServer(new ServerCmdVersionCheck(fileNames, entryHashes));
	}

	IEnumerator VerifyThenInitialize(string dataLocation) {
		// Verify it, then set all three callback to trigger upon their versio.
		VerifyCache();

		// verifyingCache is cleared only by VerifyCacheResponseCallback, so this loop waits for
		// the server's reply.
		while (verifyingCache) {
			yield return new WaitForEndOfFrame();
		}

		if (IsDataComplete()) {
			Debug.Log("Cached static data is up to date, no need to fetch.");
		}
		else {
			Debug.Log("Fetching updated static data from: " + dataLocation);
		}

		string suffix = GameConfiguration.Language + FileSuffix;
		// One 128-byte scratch buffer shared by all three decode paths.
		byte[] buffer = new byte[128];

		byte[] data;
		string URL;
		// Test if we have LoaderData
		if (BitMaskOps.AreAllSet(dataComplete, 1+2+4+8)) {
			data = StaticDataCache.GetEntryData(LoaderFilePrefix);
			LoaderDataCallback(data, buffer);
		}
		else {
			URL = dataLocation + LoaderFilePrefix + suffix;
			StartCoroutine(FetchFile(URL, LoaderDataCallback, buffer));
		}

		// Test if we have LocalizationData
		if (BitMaskOps.AreAllSet(dataComplete, 16+32+64+128)) {
			data = StaticDataCache.GetEntryData(LocalizationFilePrefix);
			LocalizationDataCallback(data, buffer);
		}
		else {
			URL = dataLocation + LocalizationFilePrefix + suffix;
			StartCoroutine(FetchFile(URL, LocalizationDataCallback, buffer));
		}

		// Check if we have ParametersData
		if (BitMaskOps.AreAllSet(dataComplete, 256+512+1024+2048)) {
			data = StaticDataCache.GetEntryData(ParametersFilePrefix);
			ParametersDataCallback(data, buffer);
		}
		else {
			URL = dataLocation + ParametersFilePrefix + suffix;
			StartCoroutine(FetchFile(URL, ParametersDataCallback, buffer));
		}
	}

	/// <summary>
	/// Deregisters itself so it handles a single reply. hashCheck entries 0, 1 and 2 follow the
	/// prefix order in VerifyCache: true, false, true gives 15 + 3840 = 3855, so only localization
	/// is fetched.
	/// </summary>
	static void VerifyCacheResponseCallback(IClientCmd command, Object parameter) {
		ClientCmdVersionCheckResp versionCheckResponse = command as ClientCmdVersionCheckResp;
		CommandProcessor.DeregisterCallback(typeof(ClientCmdVersionCheckResp), VerifyCacheResponseCallback);

		// Working with bitmask integers. Value 0 bits will need to be fetched.
		System.Collections.ObjectModel.Collection<bool> hashCheckCollection = versionCheckResponse.hashCheck;

		int checkResult = 0;
		checkResult = hashCheckCollection[0] ? checkResult + (1 + 2 + 4 + 8) : checkResult;
		checkResult = hashCheckCollection[1] ? checkResult + (16 + 32 + 64 + 128) : checkResult;
		checkResult = hashCheckCollection[2] ? checkResult + (256 + 512 + 1024 + 2048) : checkResult;

		activeInstance.verifyingCache = false;
		// Replaces any earlier bits rather than adding to them.
		activeInstance.dataComplete = checkResult;
	}
}
