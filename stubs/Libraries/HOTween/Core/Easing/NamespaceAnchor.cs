// Stands in for HOTween's Core.Easing namespace (the easing equations), which one file imports but no code names.
// A namespace reaches another assembly only through a type, hence this empty internal class.
namespace Holoville.HOTween.Core.Easing
{
	/// <summary>
	/// Makes the namespace exist for the files that import it.
	/// </summary>
	internal static class NamespaceAnchor
	{
	}
}
