// Stands in for UniRx's AddTo: ties a subscription to a GameObject, disposing it when the object
// is destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null)
			{
				disposable.Dispose();
				return disposable;
			}
			var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
			if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
			trigger.AddDisposableOnDestroy(disposable);
			// An object that was never active gets no OnDestroy, so it is watched until it wakes
			// or is destroyed.
			if (!trigger.awoken && !trigger.watched)
			{
				trigger.watched = true;
				MainThreadDispatcher.StartRoutine(cancel => WatchInactive(trigger, gameObject));
			}
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
		{
			if (gameObjectComponent == null)
			{
				disposable.Dispose();
				return disposable;
			}
			return AddTo(disposable, gameObjectComponent.gameObject);
		}

		public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}

		static IEnumerator WatchInactive(ObservableDestroyTrigger trigger, GameObject gameObject)
		{
			while (!trigger.awoken)
			{
				if (gameObject == null)
				{
					trigger.DisposeAll();
					yield break;
				}
				yield return null;
			}
		}
	}

	sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly List<IDisposable> disposables = new List<IDisposable>();
		bool destroyed;
		internal bool awoken;
		internal bool watched;

		void Awake()
		{
			awoken = true;
		}

		public void AddDisposableOnDestroy(IDisposable disposable)
		{
			if (destroyed) disposable.Dispose();
			else disposables.Add(disposable);
		}

		void OnDestroy()
		{
			DisposeAll();
		}

		internal void DisposeAll()
		{
			if (destroyed) return;
			destroyed = true;
			foreach (var disposable in disposables) disposable.Dispose();
			disposables.Clear();
		}
	}
}
