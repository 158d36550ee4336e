/*
 * Base contract for server data objects: decode fills the fields from a document, and encode
 * builds a document.
 */
using Kernys.Bson;

namespace UnityBSONClient 
{
public abstract class BaseDAO
{

	public BaseDAO()
	{
	}
	
	public abstract void decode(BSONValue obj);

	public abstract BSONValue encode();
}

}
