/*
 * Builds a version check request by copying two string lists into separate BSON arrays, fileNames
 * and hashes, each in its own order, beside meta and id.
 */
using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient 
{ 
public class ServerCmdVersionCheck: BaseServerCmd
{
    public Collection<string>    fileNames;
    public Collection<string> hashes;

    public ServerCmdVersionCheck()
    {
    }
	
	public ServerCmdVersionCheck(Collection<string> fileNames, Collection<string> hashes)
	{
        this.fileNames = fileNames;
        this.hashes = hashes;
	}

	public override BSONObject encode()
	{
		BSONObject obj = new BSONObject();
		obj["id"] = id;
		obj["meta"] = this.GetType().Name;
		
		// Both lists must be set before encode, or reading Count throws; nothing checks that the
		// two lists have the same length.
		BSONArray fileNamesArray = new BSONArray();
		
		for (int i = 0; i < fileNames.Count; i++)
		{
			fileNamesArray.Add(fileNames[i]);
		}
		
		obj["fileNames"] = fileNamesArray;
		
		BSONArray hashesArray = new BSONArray();
		
		for (int i = 0; i < hashes.Count; i++)
		{
			hashesArray.Add(hashes[i]);
		}
		
		obj["hashes"] = hashesArray;
		
		return obj;
	}
}

}
