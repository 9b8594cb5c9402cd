// Stand-ins for the two tween libraries that the game imports, DOTween (DG.Tweening) and HOTween
// (Holoville.HOTween): only the calls the game makes. Both interpolate on the engine loop of
// EngineLoop.cs. Neither is the libraries' code.
using System;
using System.Reflection;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		InOutSine
	}

	public sealed class Tweener
	{
		internal Tween tween;
	}

	public static class TweenExtensions
	{
		/// <summary>Moves the transform's local position to the end value over the duration.</summary>
		public static Tweener DOLocalMove(this Transform transform, Vector3 endValue, float duration)
		{
			var start = transform.localPosition;
			return new Tweener { tween = new Tween(duration, 0, t => transform.localPosition = Vector3.Lerp(start, endValue, t)) };
		}

		public static Tweener SetEase(this Tweener tweener, Ease ease)
		{
			tweener.tween.ease = t => -(MathF.Cos(MathF.PI * t) - 1) / 2;
			return tweener;
		}
	}
}

namespace Holoville.HOTween
{
	public enum EaseType
	{
		EaseOutBounce
	}

	public sealed class TweenParms
	{
		internal string property;
		internal object endValue;

		public TweenParms Prop(string propertyName, object endValue)
		{
			property = propertyName;
			this.endValue = endValue;
			return this;
		}
	}

	public static class HOTween
	{
		public static void To(object target, float duration, string property, object endValue, bool isRelative, EaseType easeType, float delay)
		{
			Animate(target, duration, property, endValue, delay).ease = Bounce;
		}

		public static void To(object target, float duration, TweenParms parms)
		{
			Animate(target, duration, parms.property, parms.endValue, 0);
		}

		/// <summary>Interpolates the named field or property (a Vector3 or a Color) of the target.</summary>
		static Tween Animate(object target, float duration, string name, object endValue, float delay)
		{
			var property = target.GetType().GetProperty(name);
			var field = property == null ? target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public) : null;
			object start = property != null ? property.GetValue(target) : field.GetValue(target);
			return new Tween(duration, delay, t =>
			{
				object value = start is Vector3 from ? Vector3.Lerp(from, (Vector3)endValue, t) : Color.Lerp((Color)start, (Color)endValue, t);
				if (property != null)
				{
					property.SetValue(target, value);
				}
				else
				{
					field.SetValue(target, value);
				}
			});
		}

		static float Bounce(float t)
		{
			if (t < 1 / 2.75f)
			{
				return 7.5625f * t * t;
			}
			if (t < 2 / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
