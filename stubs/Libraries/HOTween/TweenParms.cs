// Stands in for HOTween's TweenParms (the settings of a tween): the members to tween with their end values, and
// the OnComplete callback; ease and loops are ignored, as a headless tween ends at once.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	/// <summary>
	/// What a tween changes and what it calls when done.
	/// </summary>
	public class TweenParms
	{
		/// <summary>One tweened member: its name, its end value and whether that value is added to the current one.</summary>
		internal class Property
		{
			public string Name;
			public object Value;
			public bool IsRelative;
		}

		private readonly List<Property> properties = new List<Property>();
		private TweenDelegate.TweenCallback onComplete;

		internal List<Property> Properties
		{
			get { return properties; }
		}

		/// <summary>Tweens the named property or field to endValOrPlugin.</summary>
		public TweenParms Prop(string propName, object endValOrPlugin)
		{
			return Prop(propName, endValOrPlugin, false);
		}

		/// <summary>Tweens the named property or field to endValOrPlugin, or by it when isRelative.</summary>
		public TweenParms Prop(string propName, object endValOrPlugin, bool isRelative)
		{
			Property property = new Property();
			property.Name = propName;
			property.Value = endValOrPlugin;
			property.IsRelative = isRelative;
			properties.Add(property);
			return this;
		}

		/// <summary>Sets the easing curve; a headless tween ends at once, so the curve is not used.</summary>
		public TweenParms Ease(EaseType easeType)
		{
			return this;
		}

		/// <summary>Sets the number of loops; a headless tween ends at once, so it does not loop.</summary>
		public TweenParms Loops(int loops)
		{
			return this;
		}

		/// <summary>Calls function when the tween is done.</summary>
		public TweenParms OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}

		internal void Complete()
		{
			if (onComplete != null)
				onComplete();
		}
	}
}
