// Stands in for HOTween's Tweener (the handle of a running tween); headless, tweens end at once, so it holds nothing.
namespace Holoville.HOTween
{
	/// <summary>
	/// A tween started by HOTween.To or HOTween.From.
	/// </summary>
	public class Tweener
	{
	}
}
