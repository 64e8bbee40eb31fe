// Stand-in for Unity (UnityEngine): coroutines and yield instructions, run by the stand-in player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	/// <summary>
	/// Unity's AsyncOperation also has progress, priority, allowSceneActivation and a completed
	/// event; this stub has only isDone, with an internal setter.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal Func<bool> Waiting;
		internal bool AtEndOfFrame, Done;
		internal int ReadyFrame;
		internal readonly List<Coroutine> Waiters = new List<Coroutine>();
	}

	// The scheduler: a coroutine runs at once up to its first yield, then after Update each frame.
	internal static class Coroutines
	{
		internal static readonly List<Coroutine> All = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (Object.Dead(owner) || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (Object.Dead(owner) ? "null" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { Owner = owner };
			c.Stack.Push(routine);
			All.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner)
		{
			foreach (Coroutine c in All.ToArray()) if (ReferenceEquals(c.Owner, owner) && !c.Done) Finish(c);
		}
		internal static void StopOwnedBy(GameObject go)
		{
			foreach (Coroutine c in All.ToArray()) if (!c.Done && ReferenceEquals(c.Owner.m_gameObject, go)) Finish(c);
		}

		static void Finish(Coroutine c)
		{
			if (c.Done) return;
			c.Done = true;
			All.Remove(c);
			foreach (Coroutine w in c.Waiters.ToArray())
				if (!w.Done) { w.Waiting = null; Step(w); }
			c.Waiters.Clear();
		}

		// Resumes every coroutine whose wait is over (endOfFrame: those that yielded WaitForEndOfFrame).
		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in All.ToArray())
			{
				if (c.Done || c.AtEndOfFrame != endOfFrame || (!endOfFrame && c.ReadyFrame > Time.s_frame)) continue;
				if (c.Waiting != null && !c.Waiting()) continue;
				c.Waiting = null;
				Step(c);
			}
		}

		static void Step(Coroutine c)
		{
			c.AtEndOfFrame = false;
			c.ReadyFrame = Time.s_frame + 1;
			while (!c.Done)
			{
				if (Object.Dead(c.Owner)) { Finish(c); return; }
				IEnumerator top = c.Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.Done) return;
				if (!more)
				{
					c.Stack.Pop();
					if (c.Stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is Coroutine other)
				{
					if (other.Done) continue;
					c.Waiting = () => false;
					other.Waiters.Add(c);
					return;
				}
				if (y is CustomYieldInstruction custom)
				{
					if (!custom.keepWaiting) continue;
					c.Waiting = () => !custom.keepWaiting;
					return;
				}
				if (y is IEnumerator nested) { c.Stack.Push(nested); continue; }
				if (y is WaitForSeconds wait)
				{
					double until = Time.s_time + wait.m_Seconds - 1e-6;
					c.Waiting = () => Time.s_time >= until;
					return;
				}
				if (y is AsyncOperation op) { c.Waiting = () => op.isDone; return; }
				if (y is WaitForEndOfFrame) { c.AtEndOfFrame = true; return; }
				return;
			}
		}
	}
}
