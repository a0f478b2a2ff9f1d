// Stand-in for Unity's coroutine scheduler and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	/// <summary>
	/// Unity's AsyncOperation also has a completed event and a priority; this one carries only
	/// done, progress and the activation flag.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		bool done;
		float progressValue;
		bool activation = true;

		internal AsyncOperation() { }

		internal void Finish() { done = true; progressValue = 1f; }
		internal void SetProgress(float value) { progressValue = value; }

		public bool isDone { get { return done; } }
		public float progress { get { return progressValue; } }

		public bool allowSceneActivation
		{
			get { return activation; }
			set { activation = value; }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waiting;
		internal float resumeAt;
		internal int yieldFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator root)
		{
			this.owner = owner;
			stack.Push(root);
		}
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (var c in running)
			{
				if (c.owner == (object)owner && match(c)) c.done = true;
			}
		}

		internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }

		// Runs the coroutine until its next wait.
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					c.done = true;
					Debug.LogException(e);
					break;
				}
				if (c.done) break;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object y = top.Current;
				c.waiting = y;
				c.yieldFrame = Time.frameCount;
				if (y is WaitForSeconds ws)
				{
					c.resumeAt = Time.time + ws.seconds;
					return;
				}
				if (y is Coroutine inner)
				{
					if (inner.done) continue;
					return;
				}
				if (y is CustomYieldInstruction || y is YieldInstruction) return;
				if (y is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				return;
			}
			running.Remove(c);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object y = c.waiting;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (y is Coroutine inner) return inner.done;
			if (y is AsyncOperation op) return op.isDone;
			if (Time.frameCount <= c.yieldFrame) return false;
			if (y is WaitForSeconds) return Time.time >= c.resumeAt;
			if (y is CustomYieldInstruction cy)
			{
				try
				{
					return !cy.keepWaiting;
				}
				catch (Exception e)
				{
					c.done = true;
					Debug.LogException(e);
					return false;
				}
			}
			return true;
		}

		// Resumes every coroutine whose wait is over (after Update, or at the end of the frame).
		internal static void Step(bool endOfFrame)
		{
			foreach (var c in running.ToArray())
			{
				if (c.done)
				{
					running.Remove(c);
					continue;
				}
				if (Ready(c, endOfFrame)) Advance(c);
				if (c.done) running.Remove(c);
			}
		}

		internal static void Reset() { running.Clear(); }
	}
}
