// Stands in for UniRx's AddTo: ties a subscription to a GameObject, disposing it when the object
// is destroyed.
using System;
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
	}

	sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly List<IDisposable> disposables = new List<IDisposable>();
		bool destroyed;

		public void AddDisposableOnDestroy(IDisposable disposable)
		{
			if (destroyed) disposable.Dispose();
			else disposables.Add(disposable);
		}

		void OnDestroy()
		{
			if (destroyed) return;
			destroyed = true;
			foreach (var disposable in disposables) disposable.Dispose();
			disposables.Clear();
		}
	}
}
