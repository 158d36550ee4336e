// Stands in for HOTween's Plugins namespace (the tween plugins), which two files import but no code names.
// A namespace reaches another assembly only through a type, hence this empty internal class.
namespace Holoville.HOTween.Plugins
{
	/// <summary>
	/// Makes the namespace exist for the files that import it.
	/// </summary>
	internal static class NamespaceAnchor
	{
	}
}
