// Stands in for the SimpleJSON library's namespace, which two files import but no code uses.
// A namespace reaches another assembly only through a type, hence this empty internal class.
namespace SimpleJSON
{
	/// <summary>
	/// Makes the namespace exist for the files that import it.
	/// </summary>
	internal static class NamespaceAnchor
	{
	}
}
