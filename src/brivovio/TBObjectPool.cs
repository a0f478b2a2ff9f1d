namespace brivovio
{
	using System;
	using System.Collections.Generic;

	/// <typeparam name="T">TBObjectPoolAdapterを継承したクラス</typeparam>
	public class TBObjectPool<T> : IDisposable
		where T : TBObjectPoolAdapter, new()
	{
		/// <summary>
		/// オブジェクトを格納するプール
		/// </summary>
		List<T>		pool;


		/// <summary>
		/// 最大プール数
		/// </summary>
		public int MaxCapacity { get; private set; }


		/// <summary>
		/// プール最大時に要求すると、nullを返すので注意してください）
		/// </summary>
		/// <param name="maxPoolCapacity">プール最大数</param>
		public TBObjectPool( int maxPoolCapacity, int initCreateCount )
		{
			// Items are never removed from the pool. Get reuses the first standby item, creates
			// one while below MaxCapacity, and otherwise returns null.
			this.MaxCapacity = maxPoolCapacity;

			this.pool = new List<T>( this.MaxCapacity );

			for( int i = 0; i < initCreateCount; i++ )
			{
				// initCreateCount may exceed maxPoolCapacity. Every item is still created, and
				// IsFull is then true from the start.
				this.pool.Add( new T() );
			}
		}


		/// <summary>
		/// 現在のプール数
		/// </summary>
		public int Count
		{
			get
			{
				return this.pool.Count;
			}
		}


		/// <summary>
		/// プール上限か？
		/// </summary>
		public bool IsFull
		{
			get
			{
				// Uses >= because Count can exceed MaxCapacity when initCreateCount was larger.
				return this.pool.Count >= this.MaxCapacity;
			}
		}


		/// <summary>
		/// 破棄処理
		/// </summary>
		public void Dispose()
		{
			// Items still in use are deactivated so OnInactivated runs. After Dispose the list is
			// null, so any later Get or Count throws.
			for( int i = 0; i < this.pool.Count; i++ )
			{
				// 使用中のインスタンスはプールへ戻す
				if( !this.pool[ i ].IsStandbyInPool )
				{
					this.pool[ i ].Inactive();
				}

				this.pool[ i ] = null;
			}

			this.pool = null;
			this.MaxCapacity = 0;

			GC.SuppressFinalize( this );
		}


		/// <summary>
		/// プールされたオブジェクトの取得
		/// </summary>
		/// <returns>プールされたオブジェクト</returns>
		public T Get()
		{
			T instance = this.MightTakeUsableObject();
			if( instance == null )
			{
				instance = this.MightAddPool();
			}

			if( instance == null )
			{
				return null;
			}

			// Activating is what marks the item as taken. Without it the next Get would return the
			// same instance.
			instance.Active();

			return instance;
		}


		/// <summary>
		/// 使用可能なプール済みオブジェクトの取得
		/// </summary>
		/// <returns>使用可能なプール済みオブジェクト</returns>
		private T MightTakeUsableObject()
		{
			T poolItem = null;
			
			// Linear scan in which the earliest standby item wins.
			for( int i = 0; i < this.pool.Count; i++ )
			{
				poolItem = this.pool[ i ];
				
				if( poolItem.IsStandbyInPool )
				{
					return poolItem;
				}
			}

			return null;
		}


		/// <summary>
		/// 新規のオブジェクトを取得
		/// </summary>
		/// <returns>新規のオブジェクト</returns>
		private T MightAddPool()
		{
			if( this.IsFull )
			{
				return null;
			}
			
			T instance = new T();
			
			this.pool.Add( instance );
			
			return instance;
		}
	}


	/// <summary>
	/// TBObjectPoolのアイテムに継承させるクラス
	/// </summary>
	public abstract class TBObjectPoolAdapter
	{
		/// <summary>
		/// 使用中か？
		/// </summary>
		bool isActive;


		/// <summary>
		/// 有効
		/// </summary>
		protected abstract void OnActivated();


		/// <summary>
		/// 無効
		/// </summary>
		protected abstract void OnInactivated();


		/// <summary>
		/// プールで待機中か？
		/// </summary>
		public bool IsStandbyInPool { get { return !this.isActive; } }


		/// <summary>
		/// プールしていたオブジェクトを有効化する
		/// </summary>
		public void Active()
		{
			// The guard means OnActivated and OnInactivated run only once per state change.
			if( this.isActive ){ return; } // already called

			this.isActive = true;

			this.OnActivated();
		}


		/// <summary>
		/// プールするために、オブジェクトを無効化する
		/// </summary>
		public void Inactive()
		{
			if( !this.isActive ){ return; } // already called

			this.isActive = false;

			this.OnInactivated();
		}
	}


	public static class TBObjectPoolExtensions
	{
		/// <summary>
		/// プールすると同時に、リストをクリアします
		/// </summary>
		/// <typeparam name="T">TBObjectPoolAdapterを継承したクラス</typeparam>
		/// <param name="self">格納しているリスト</param>
		public static void InactiveAndClear<T>( this List<T> self )
			where T : TBObjectPoolAdapter
		{
			for( int i = 0; i < self.Count; i++ )
			{
				// Items go back to the pool by being deactivated; the pool keeps its own
				// reference. Every entry must be non-null.
				self[ i ].Inactive();
			}

			self.Clear();
		}
	}
}
