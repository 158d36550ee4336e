// Stands in for HOTween's Core.TweenDelegate (the holder of the tween callback types).
namespace Holoville.HOTween.Core
{
	/// <summary>
	/// The callback types of tweens.
	/// </summary>
	public class TweenDelegate
	{
		/// <summary>A callback with no arguments, as OnComplete takes.</summary>
		public delegate void TweenCallback();
	}
}
