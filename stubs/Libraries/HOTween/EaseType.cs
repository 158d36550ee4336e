// Stands in for HOTween's EaseType (the easing curves); headless, tweens end at once, so the curve is not used.
namespace Holoville.HOTween
{
	/// <summary>
	/// The easing curve of a tween.
	/// </summary>
	public enum EaseType
	{
		EaseInSine,
		EaseInCubic,
		EaseOutCubic,
		EaseInOutCirc,
		EaseInOutExpo,
		EaseOutBack,
		EaseOutElastic
	}
}
