// Stands in for the Utilities namespace of an outside library, which one file imports but no code uses.
// A namespace reaches another assembly only through a type, hence this empty internal class.
namespace Utilities
{
	/// <summary>
	/// Makes the namespace exist for the file that imports it.
	/// </summary>
	internal static class NamespaceAnchor
	{
	}
}
