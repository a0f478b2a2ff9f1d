// Stands in for UniRx's MainThreadDispatcher: a hidden component that runs the library's coroutines
// and per-frame streams on the engine's frames. It is made on first use and again after the
// engine has destroyed it.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
	sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;

		readonly Subject<Unit> update = new Subject<Unit>();
		readonly Subject<Unit> lateUpdate = new Subject<Unit>();

		static MainThreadDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("MainThreadDispatcher");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MainThreadDispatcher>();
				}
				return instance;
			}
		}

		public static IObservable<Unit> UpdateAsObservable()
		{
			return Instance.update;
		}

		public static IObservable<Unit> LateUpdateAsObservable()
		{
			return Instance.lateUpdate;
		}

		// Runs the routine as a coroutine; disposing stops it at its next step.
		public static IDisposable StartRoutine(Func<BooleanDisposable, IEnumerator> routine)
		{
			var cancel = new BooleanDisposable();
			Instance.StartCoroutine(Cancelable(routine(cancel), cancel));
			return cancel;
		}

		static IEnumerator Cancelable(IEnumerator routine, BooleanDisposable cancel)
		{
			while (!cancel.IsDisposed && routine.MoveNext())
			{
				if (cancel.IsDisposed) yield break;
				yield return routine.Current;
			}
		}

		// Calls the action once dueTime has passed on the scaled game clock (at the earliest next frame).
		public static IDisposable Schedule(TimeSpan dueTime, Action action)
		{
			return StartRoutine(cancel => DelayAction((float)dueTime.TotalSeconds, action));
		}

		static IEnumerator DelayAction(float seconds, Action action)
		{
			float elapsed = 0f;
			do
			{
				yield return null;
				elapsed += Time.deltaTime;
			}
			while (elapsed < seconds);
			action();
		}

		// Calls the action each time period has passed on the scaled game clock.
		public static IDisposable SchedulePeriodic(TimeSpan period, Action action)
		{
			return StartRoutine(cancel => PeriodicAction((float)period.TotalSeconds, action, cancel));
		}

		static IEnumerator PeriodicAction(float seconds, Action action, BooleanDisposable cancel)
		{
			float elapsed = 0f;
			while (true)
			{
				yield return null;
				elapsed += Time.deltaTime;
				while (elapsed >= seconds && !cancel.IsDisposed)
				{
					elapsed -= seconds;
					action();
					if (seconds <= 0f) break;
				}
			}
		}

		// Calls the action after the given number of frames.
		public static IDisposable ScheduleFrames(int frameCount, Action action)
		{
			return StartRoutine(cancel => FrameAction(frameCount, action));
		}

		static IEnumerator FrameAction(int frameCount, Action action)
		{
			for (int i = 0; i < frameCount; i++)
			{
				yield return null;
			}
			action();
		}

		void Update()
		{
			update.OnNext(Unit.Default);
		}

		void LateUpdate()
		{
			lateUpdate.OnNext(Unit.Default);
		}

		void OnDestroy()
		{
			update.OnCompleted();
			lateUpdate.OnCompleted();
		}
	}
}
