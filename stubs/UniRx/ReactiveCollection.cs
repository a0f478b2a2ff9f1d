// Stands in for UniRx's ReactiveCollection<T> and ReactiveDictionary<TKey, TValue>: a list that
// publishes each added item, a dictionary that publishes each added and removed entry (Clear
// publishes no removals, as in UniRx, where it is a reset).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
	/// <summary>
	/// The event carries only the value; UniRx's CollectionAddEvent also carries the item's Index.
	/// </summary>
	public struct CollectionAddEvent<T>
	{
		public T Value { get; private set; }

		internal CollectionAddEvent(T value) : this()
		{
			Value = value;
		}
	}

	public struct DictionaryAddEvent<TKey, TValue>
	{
		public TKey Key { get; private set; }
		public TValue Value { get; private set; }

		internal DictionaryAddEvent(TKey key, TValue value) : this()
		{
			Key = key;
			Value = value;
		}
	}

	public struct DictionaryRemoveEvent<TKey, TValue>
	{
		public TKey Key { get; private set; }
		public TValue Value { get; private set; }

		internal DictionaryRemoveEvent(TKey key, TValue value) : this()
		{
			Key = key;
			Value = value;
		}
	}

	[Serializable]
	public class ReactiveCollection<T> : Collection<T>
	{
		[NonSerialized]
		Subject<CollectionAddEvent<T>> collectionAdd;

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			if (collectionAdd != null) collectionAdd.OnNext(new CollectionAddEvent<T>(item));
		}

		public IObservable<CollectionAddEvent<T>> ObserveAdd()
		{
			return collectionAdd ?? (collectionAdd = new Subject<CollectionAddEvent<T>>());
		}
	}

	[Serializable]
	public class ReactiveDictionary<TKey, TValue>
	{
		readonly Dictionary<TKey, TValue> inner = new Dictionary<TKey, TValue>();

		[NonSerialized]
		Subject<DictionaryAddEvent<TKey, TValue>> dictionaryAdd;

		[NonSerialized]
		Subject<DictionaryRemoveEvent<TKey, TValue>> dictionaryRemove;

		public TValue this[TKey key]
		{
			get { return inner[key]; }
			set
			{
				if (inner.ContainsKey(key))
				{
					// Overwriting an existing key publishes nothing here; UniRx's
					// ReactiveDictionary publishes a replace event.
					inner[key] = value;
				}
				else
				{
					Add(key, value);
				}
			}
		}

		public int Count { get { return inner.Count; } }

		public void Add(TKey key, TValue value)
		{
			inner.Add(key, value);
			if (dictionaryAdd != null) dictionaryAdd.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
		}

		public bool Remove(TKey key)
		{
			TValue value;
			if (!inner.TryGetValue(key, out value)) return false;
			inner.Remove(key);
			if (dictionaryRemove != null) dictionaryRemove.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, value));
			return true;
		}

		public void Clear()
		{
			inner.Clear();
		}

		public bool ContainsKey(TKey key) { return inner.ContainsKey(key); }
		public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd()
		{
			return dictionaryAdd ?? (dictionaryAdd = new Subject<DictionaryAddEvent<TKey, TValue>>());
		}

		public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove()
		{
			return dictionaryRemove ?? (dictionaryRemove = new Subject<DictionaryRemoveEvent<TKey, TValue>>());
		}
	}
}
