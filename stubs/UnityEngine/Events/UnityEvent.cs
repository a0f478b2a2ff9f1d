// Stand-in for UnityEngine.Events: UnityEvent and UnityAction, with runtime listeners only
// (no inspector, so no persistent listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> listeners = new List<Delegate>();

		public int GetPersistentEventCount()
		{
			return 0;
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		protected void Add(Delegate call)
		{
			if (call != null)
				listeners.Add(call);
		}

		protected void Remove(Delegate call)
		{
			// Only the first equal listener is removed; Unity's RemoveListener removes every
			// listener with the same target and method.
			int i = listeners.IndexOf(call);
			if (i >= 0)
				listeners.RemoveAt(i);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }

		public void RemoveListener(UnityAction call) { Remove(call); }

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }

		public void RemoveListener(UnityAction<T0> call) { Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray())
				call(arg0);
		}
	}
}
