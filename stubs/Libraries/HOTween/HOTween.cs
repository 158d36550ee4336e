// Stands in for HOTween (Holoville.HOTween.HOTween, the tweening engine); headless, a tween takes no time: To
// sets the end values at once, From leaves the current ones, and both call OnComplete right away.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	/// <summary>
	/// Starts tweens on the properties or fields of an object, named as in TweenParms.Prop.
	/// </summary>
	public class HOTween
	{
		/// <summary>Sets up the engine; headless there is nothing to set up.</summary>
		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager)
		{
		}

		/// <summary>Tweens the named members of target to their end values, then calls OnComplete.</summary>
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			foreach (TweenParms.Property property in parms.Properties)
				SetMember(target, property.Name, EndValue(target, property));
			parms.Complete();
			return new Tweener();
		}

		/// <summary>Tweens one member of target to endVal.</summary>
		public static Tweener To(object target, float duration, string propName, object endVal)
		{
			return To(target, duration, new TweenParms().Prop(propName, endVal));
		}

		/// <summary>
		/// Tweens the named members of target from the given values back to their current ones, then calls
		/// OnComplete: at once, the members end where they are.
		/// </summary>
		public static Tweener From(object target, float duration, TweenParms parms)
		{
			foreach (TweenParms.Property property in parms.Properties) {
				GetMember(target, property.Name);
			}
			parms.Complete();
			return new Tweener();
		}

		/// <summary>The value a property is tweened to: its value, or the current value plus it when relative.</summary>
		private static object EndValue(object target, TweenParms.Property property)
		{
			if (!property.IsRelative)
				return property.Value;
			return Add(GetMember(target, property.Name), property.Value);
		}

		private static object Add(object current, object amount)
		{
			Type type = current.GetType();
			if (current is IConvertible && amount is IConvertible && type.IsPrimitive)
				return System.Convert.ChangeType(System.Convert.ToDouble(current) + System.Convert.ToDouble(amount), type);
			MethodInfo addition = type.GetMethod("op_Addition", new Type[] { type, type });
			if (addition == null)
				throw new ArgumentException("HOTween: cannot add to a " + type.Name);
			return addition.Invoke(null, new object[] { current, ToMemberType(amount, type) });
		}

		private static object GetMember(object target, string name)
		{
			PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (property != null)
				return property.GetValue(target, null);
			FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
				return field.GetValue(target);
			throw new ArgumentException("HOTween: " + target.GetType().Name + " has no property or field " + name);
		}

		private static void SetMember(object target, string name, object value)
		{
			PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (property != null) {
				property.SetValue(target, ToMemberType(value, property.PropertyType), null);
				return;
			}
			FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null) {
				field.SetValue(target, ToMemberType(value, field.FieldType));
				return;
			}
			throw new ArgumentException("HOTween: " + target.GetType().Name + " has no property or field " + name);
		}

		/// <summary>Converts a number to the member's number type (an int end value on a float member, say).</summary>
		private static object ToMemberType(object value, Type type)
		{
			if (value != null && value.GetType() != type && value is IConvertible && type.IsPrimitive)
				return System.Convert.ChangeType(value, type);
			return value;
		}
	}
}
