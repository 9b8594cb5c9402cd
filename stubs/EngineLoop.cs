// Stand-in for the Unity player loop: one small loop that the host and the tests drive. It advances
// simulated time frame by frame (no real sleeping), runs Start, advances tweens and resumes
// coroutines. It is not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>A running routine: a stack of nested IEnumerators and what the top one waits for.</summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal float resumeAt;
		internal bool done;
	}

	/// <summary>A value that moves from its start to its end over a duration, on the engine loop.</summary>
	internal sealed class Tween
	{
		readonly float duration;
		readonly float delay;
		readonly Action<float> apply;
		float elapsed;
		internal Func<float, float> ease = t => t;
		internal bool finished;

		internal Tween(float duration, float delay, Action<float> apply)
		{
			this.duration = duration;
			this.delay = delay;
			this.apply = apply;
			EngineLoop.tweens.Add(this);
		}

		internal void Update()
		{
			elapsed += Time.deltaTime;
			if (elapsed < delay)
			{
				return;
			}
			float t = duration <= 0 ? 1 : Math.Min(1, (elapsed - delay) / duration);
			apply(ease(t));
			finished = t >= 1;
		}
	}

	public static class EngineLoop
	{
		public const float FrameTime = 1f / 60f;
		const int MaxFrames = 1000000;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
		internal static readonly List<Tween> tweens = new List<Tween>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>Forgets every object, routine and tween, for a fresh scene.</summary>
		public static void Reset()
		{
			objects.Clear();
			pendingStarts.Clear();
			tweens.Clear();
			coroutines.Clear();
			Time.time = 0;
		}

		public static bool IsIdle => pendingStarts.Count == 0 && tweens.Count == 0 && coroutines.All(c => c.done);

		/// <summary>One frame: Start of new behaviours, then tweens, then the routines whose wait is over.</summary>
		public static void Step()
		{
			Time.time += FrameTime;
			foreach (var behaviour in pendingStarts.ToArray())
			{
				pendingStarts.Remove(behaviour);
				if (behaviour)
				{
					GameObject.Send(behaviour, "Start");
				}
			}
			foreach (var tween in tweens.ToArray())
			{
				tween.Update();
			}
			tweens.RemoveAll(t => t.finished);
			foreach (var coroutine in coroutines.ToArray())
			{
				if (!coroutine.done && CanResume(coroutine))
				{
					Advance(coroutine);
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		/// <summary>Runs frames until nothing is left to do; a game that never settles is an error.</summary>
		public static void RunUntilIdle()
		{
			for (int frame = 0; !IsIdle; frame++)
			{
				if (frame == MaxFrames)
				{
					throw new InvalidOperationException("the engine loop did not go idle");
				}
				Step();
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine { owner = owner };
			coroutine.stack.Push(routine);
			coroutines.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(Func<MonoBehaviour, bool> match)
		{
			foreach (var coroutine in coroutines.Where(c => match(c.owner)))
			{
				coroutine.done = true;
			}
		}

		static bool CanResume(Coroutine coroutine)
		{
			switch (coroutine.waitingFor)
			{
				case WaitForSeconds _:
					return Time.time >= coroutine.resumeAt - 0.0001f;
				case Coroutine other:
					return other.done;
				default:
					return true;
			}
		}

		/// <summary>Runs the routine up to its next yield; a yielded IEnumerator runs nested in it.</summary>
		static void Advance(Coroutine coroutine)
		{
			while (!coroutine.done)
			{
				var top = coroutine.stack.Peek();
				if (!top.MoveNext())
				{
					coroutine.stack.Pop();
					if (coroutine.stack.Count == 0)
					{
						coroutine.done = true;
					}
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					coroutine.stack.Push(nested);
					continue;
				}
				coroutine.waitingFor = top.Current;
				coroutine.resumeAt = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
				return;
			}
		}
	}
}
