/*
 * Pools Unity particle effects by effect id. Create reuses a released instance from that id's
 * queue or builds a new GameObject; the first instance per id loads the prefab asynchronously from
 * an asset bundle and is recorded in Origin, and later instances wait for that prefab and clone
 * it. Play, Stop and Pause drive every child ParticleSystem, while the AutoRelease and
 * AutoInactive coroutines wait until the entity exists and no particle is alive. Release stops an
 * instance, queues it and parents it under the shared cache object that Awake creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Tiger.Common
{
	public class Effect : MonoBehaviour
	{
		//----------------------------------
		// Variables
		//----------------------------------
		private static Dictionary<uint, Queue<Effect>> CacheList = new Dictionary<uint, Queue<Effect>>();
		/// <summary>
		/// First instance created for each id; later instances clone its _original, and it can
		/// still be pooled and reused like any other instance.
		/// </summary>
		private static Dictionary<uint, Effect> Origin = new Dictionary<uint, Effect>();
		/// <summary>
		/// Instances preloaded by LoadGroup; IsLoaded drops each one once it appears in its pool
		/// queue, which happens only after its AutoRelease finishes.
		/// </summary>
		private static List<Effect> CacheReserv = new List<Effect>();
		/// <summary>
		/// Parent transform for pooled instances; the first Awake creates it and CacheClear
		/// destroys it.
		/// </summary>
		private static Transform CacheParent = null;

		// static methods ----------------

		/// <summary>
		/// エフェクトを生成
		/// </summary>
		/// <param name="effect_id">EffectList のUID</param>
		/// <returns></returns>
		public static Effect Create( uint effect_id )
		{
			// 生成済みのキャッシュに存在するかを調査
			Queue<Effect> _que;
			// A queue is created only on an id's first request; an empty queue falls through to
			// building a new instance.
			if ( CacheList.TryGetValue( effect_id, out _que ) )
			{
				if ( _que.Count > 0 )
				{
					Effect _result = _que.Dequeue();
					// A pooled instance is reset to the origin with its release flag, attachment
					// and parent cleared, so it leaves the cache object; its entity stays hidden
					// until played.
					_result.transform.position = Vector3.zero;
					_result._is_release = false;
					_result._attach_target = null;
					_result.transform.parent = null;

					return _result;
				}
			}
			else
			{
				CacheList.Add( effect_id, new Queue<Effect>() );
			}

			// 親GameObjectを用意
			GameObject _obj = new GameObject( "Effect " + effect_id );

			// Effectコンポーネントを追加
			Effect _effect = _obj.AddComponent<Effect>();

			// オリジナルが存在すればコピー
			Effect _origin;
			if ( Origin.TryGetValue( effect_id, out _origin ) )
			{
				// The clone happens only once the original's prefab has loaded, so until then the
				// returned instance has no entity.
				_effect.StartCoroutine( _effect.CopyEntity( _origin, effect_id ) );
			}
			else
			{
				// Registering the loading instance here makes every later Create for this id copy
				// its prefab instead of loading the bundle again.
				_effect.StartCoroutine( _effect.CreateEntity( effect_id ) );
				Origin.Add( effect_id, _effect );
			}

			return _effect;
		}

		/// <summary>
		/// エフェクトをワンショットで再生
		/// </summary>
		public static Effect OneShotPlay( uint effect_id, Vector3 pos )
		{
			return OneShotPlay( effect_id, pos, Quaternion.identity );
		}

		public static Effect OneShotPlay( uint effect_id, Vector3 pos, Quaternion rotate, Transform parent = null )
		{
			Effect _result = Create( effect_id );

			_result.transform.position = pos;
			_result.transform.rotation = rotate;
			_result.transform.parent = parent;

			// PlayEntity sets _is_play even before the asset arrives, so SetEntity starts playback
			// when loading completes.
			_result.PlayEntity();

			// Unlike Play, a one-shot returns itself to the pool once its particles die.
			_result.StartCoroutine( _result.AutoRelease() );

			return _result;
		}

		/// <summary>
		/// グループ単位で事前ロード
		/// </summary>
		public static void LoadGroup( int effect_group )
		{
			// Each EffectList row in the group gets one instance; nothing plays it, so after
			// loading no particle is alive and AutoRelease pools it at once, warming the cache.
			for ( int i = 0; i < DBaccessor.DB.Instance.EffectList.GetSize(); i++ )
			{
				DBaccessor.EFFECTLIST _list = DBaccessor.DB.Instance.EffectList.GetData( i );
				if ( _list.load_group == effect_group )
				{
					Effect _effect = Create( _list.uid );
					_effect.StartCoroutine( _effect.AutoRelease() );
					CacheReserv.Add( _effect );
				}
			}
		}

		/// <summary>
		/// ロードが完了しているか
		/// </summary>
		public static bool IsLoaded()
		{
			// Matches are collected first and removed afterwards so CacheReserv is not changed
			// while being indexed; the result is true once every reserved instance is pooled, and
			// also when none were reserved.
			List<Effect> _list = new List<Effect>();

			for ( int i = 0; i < CacheReserv.Count; i++ )
			{
				Effect _effect = CacheReserv[i];

				Queue<Effect> _que;
				if ( CacheList.TryGetValue( _effect._effect_id, out _que ) )
				{
					if ( _que.Contains( _effect ) )
					{
						_list.Add( _effect );
					}
				}
			}

			for ( int i = 0; i < _list.Count; i++ )
			{
				CacheReserv.Remove( _list[i] );
			}

			return ( CacheReserv.Count == 0 );
		}

		/// <summary>
		/// キャッシュをクリア
		/// </summary>
		public static void CacheClear()
		{
			// Only pooled instances are destroyed here; instances in use are not in the queues.
			foreach ( Queue<Effect> _que in CacheList.Values )
			{
				while ( _que.Count > 0 )
				{
					Effect _effect = _que.Dequeue();
					if ( _effect != null )
					{
						Destroy( _effect.gameObject );
					}
				}
			}
			CacheList.Clear();
			// After this, the next Create for any id loads its prefab from the bundle again.
			Origin.Clear();
			CacheReserv.Clear();
			if ( CacheParent != null )
			{
				Destroy( CacheParent.gameObject );
			}
			CacheParent = null;
		}

		// object method ----------------

		/// <summary>
		/// 再生
		/// </summary>
		public void Play()
		{
			// Play only hides the entity once the particles finish and keeps the instance out of
			// the pool, so the caller must Stop or Release it.
			PlayEntity();

			StartCoroutine( AutoInactive() );
		}

		/// <summary>
		/// 一時停止
		/// </summary>
		public void Pause()
		{
			if ( _is_release )
			{
				return;
			}

			// Clearing the flag makes IsPlaying report false while the particles stay paused.
			_is_play = false;

			if ( _ps != null )
			{
				for ( int i = 0; i < _ps.Length; i++ )
				{
					_ps[i].Pause();
				}
			}
		}

		/// <summary>
		/// 停止
		/// </summary>
		/// <param name="instantly">フェードアウトせず即座に停止するか</param>
		/// <param name="auto_release">完全に停止後に自動でキャッシュへ戻すか</param>
		public void Stop( bool instantly = false, bool auto_release = true )
		{
			if ( _is_release )
			{
				return;
			}

			_is_play = false;

			// Instantly hides the entity at once; otherwise the particle systems are stopped and
			// their remaining particles are left to finish.
			if ( instantly )
			{
				if ( _entity != null )
				{
					_entity.SetActive( false );
				}
			}
			else
			{
				if ( _ps != null )
				{
					for ( int i = 0; i < _ps.Length; i++ )
					{
						_ps[i].Stop();
					}
				}
			}

			// Release and SetEntity pass false here, so they start no extra coroutine.
			if ( auto_release )
			{
				StartCoroutine( AutoRelease() );
			}
		}

		/// <summary>
		/// 生存判定
		/// </summary>
		public bool IsAlive()
		{
			if ( _is_release )
			{
				return false;
			}

			// True if any child ParticleSystem is alive; before the entity loads _ps is null, so
			// the result is false.
			if ( _ps != null )
			{
				for ( int i = 0; i < _ps.Length; i++ )
				{
					if ( _ps[i].IsAlive() )
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// エフェクトの状態が使用できるかどうか
		/// </summary>
		public bool IsUsable()
		{
			// False until SetEntity has instantiated the loaded prefab.
			return ( _entity != null );
		}

		/// <summary>
		/// エフェクトが再生中かどうか
		/// </summary>
		public bool IsPlaying()
		{
			return _is_play;
		}

		/// <summary>
		/// 再利用の為にキャッシュへ戻す
		/// </summary>
		public void Release()
		{
			if ( _is_release )
			{
				return;
			}

			// Stop runs before the flag is set, so its own _is_release guard does not skip it and
			// the entity is hidden before queuing.
			Stop( true, false );

			Queue<Effect> _que;
			if ( !CacheList.TryGetValue( _effect_id, out _que ) )
			{
				_que = new Queue<Effect>();
				CacheList.Add( _effect_id, _que );
			}

			_que.Enqueue( this );

			transform.parent = CacheParent;

			_is_release = true;
		}

		/// <summary>
		/// 特定の座標にアタッチ
		/// </summary>
		/// <param name="target">座標にする Transform</param>
		public void AttachPos( Transform target )
		{
			// LateUpdate copies only the target's position each frame, not its rotation; passing
			// null detaches.
			_attach_target = target;
		}

		// private methods ----------------

		private uint _effect_id;

		/// <summary>
		/// Clone of the prefab parented under this object; null until SetEntity runs.
		/// </summary>
		private GameObject _entity;

		/// <summary>
		/// The loaded prefab; CopyEntity on other instances polls the Origin instance until this is
		/// non-null.
		/// </summary>
		private GameObject _original;

		private ParticleSystem[] _ps;

		/// <summary>
		/// Set by PlayEntity even while loading, so SetEntity can honour a play request made before
		/// the entity existed.
		/// </summary>
		private bool _is_play;

		/// <summary>
		/// True while the instance sits in the pool; PlayEntity, Pause, Stop and Release return
		/// early then, and IsAlive reports false.
		/// </summary>
		private bool _is_release;

		private Transform _attach_target;

		private IEnumerator CreateEntity( uint effect_id )
		{
			// The effect id resolves to a resource id, and the bundle is unloaded only after
			// SetEntity has instantiated the asset.
			uint res_id = DBaccessor.DB.Instance.EffectList.get_resource( effect_id );
			AssetBundles.LoadAssetOperation op = AssetBundles.AssetBundleManager.LoadAssetAsync( res_id, typeof( GameObject ) );
			yield return op;

			SetEntity( op.GetAsset<GameObject>(), effect_id );
			AssetBundles.AssetBundleManager.UnloadAssetBundle( res_id );
		}

		private IEnumerator CopyEntity( Effect original, uint effect_id )
		{
			// Polls every frame until the Origin instance has its prefab; if that load never
			// completes, this instance never gets an entity.
			yield return new WaitUntil( () => { return ( original._original != null ); } );

			SetEntity( original._original, effect_id );
		}

		private void SetEntity( GameObject original, uint effect_id )
		{
			_original = original;

			// The clone is reset to zero local position and rotation with unit scale, so the
			// effect sits exactly at this object's transform.
			_entity = GameObject.Instantiate( original );
			_entity.transform.parent = transform;
			_entity.transform.localPosition = Vector3.zero;
			_entity.transform.localRotation = Quaternion.identity;
			_entity.transform.localScale = Vector3.one;

			_effect_id = effect_id;
			_ps = _entity.GetComponentsInChildren<ParticleSystem>();

			if ( _is_play )
			{
				// すでに発生命令が発生していたら発生処理
				PlayEntity();
			}
			else
			{
				// 初めて生成された時は停止状態
				Stop( true, false );
			}
		}

		private void PlayEntity()
		{
			if ( _is_release )
			{
				return;
			}

			_is_play = true;

			if ( _entity != null )
			{
				_entity.SetActive( true );
			}
			if ( _ps != null )
			{
				for ( int i = 0; i < _ps.Length; i++ )
				{
					_ps[i].Play();
				}
			}
		}

		/// <summary>
		/// 再生完了時に非アクティブへ戻る
		/// </summary>
		private IEnumerator AutoInactive()
		{
			// Waiting for the entity first matters because IsAlive is false before loading, which
			// would end the coroutine early.
			yield return new WaitUntil( () => { return ( _entity != null ); } );

			yield return new WaitUntil( () => { return ( !IsAlive() ); } );

			if ( _entity != null )
			{
				_entity.SetActive( false );
			}
		}

		/// <summary>
		/// 再生完了時にキャッシュへ戻る
		/// </summary>
		private IEnumerator AutoRelease()
		{
			// Without this wait IsAlive would report false before loading, and the instance would
			// be released immediately.
			yield return new WaitUntil( () => { return ( _entity != null ); } );

			yield return new WaitUntil( () => { return ( !IsAlive() ); } );

			Release();
		}

		//--------------------
		// Unity events
		//--------------------

		private void Awake()
		{
			// Every Effect runs Awake, but the cache object is created only when none exists,
			// including after CacheClear destroyed it.
			if ( CacheParent == null )
			{
				GameObject _cache = new GameObject( "Effect Cache" );
				CacheParent = _cache.transform;
			}
		}

		private void LateUpdate()
		{
			// Runs after all Update calls, so the position follows the target's movement in the
			// same frame.
			if ( _attach_target != null )
			{
				transform.position = _attach_target.transform.position;
			}
		}
	}
}
