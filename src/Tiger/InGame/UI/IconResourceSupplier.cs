/*
 * Supplies Sprite icons keyed by resource uid, loading each one on first request and caching it in
 * a dictionary for later requests. Initialize must run before Supply, since Find reads the table
 * that Initialize creates. Supply is a coroutine: a cached icon is handed to the callback after
 * the end of the frame, while a missing one is loaded through LoadAsset and then looked up again.
 * If the load yields no Sprite, the callback is never called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using DBaccessor;

namespace Tiger.InGame.UI
{
	/// <summary>
	/// アイコンリソースサプライヤー.
	/// 汎用 Sprite リソース提供システム.
	/// アイコン的な小リソースの管理と取得.
	/// </summary>
	public class IconResourceSupplier : MonoBehaviour
	{
		/// <summary>
		/// 非同期処理完了時コールバック.
		/// </summary>
		public delegate void OnComplete( Sprite icon );

		/// <summary>
		/// リソース管理プール.
		/// </summary>
		private List<Sprite> _resourcePool;

		/// <summary>
		/// リソースキー辞書テーブル.
		/// </summary>
		private Dictionary<uint, Sprite> _resourceTable;

		//==============================================================
		// public.

		/// <summary>
		/// 初期化処理.
		/// </summary>
		public void Initialize()
		{
			_resourcePool = new List<Sprite>();
			_resourceTable = new Dictionary<uint, Sprite>();
		}

		/// <summary>
		/// リソースを提供する。
		/// 指定リソースがロード中もしくは未ロードの場合はロードからを含める。
		/// </summary>
		public IEnumerator Supply( uint resourceFilesUid, GameObject requester, OnComplete onComplete )
		{
			Sprite icon;
			bool isExist = Find( resourceFilesUid, out icon );
			if( !isExist )
			{
				// 見つからなかった場合はロードを行う.
				// この時, 途中でオブジェクトが破棄されても処理が残ってしまわないように紐づけます.
				yield return Observable
					.FromCoroutine( () => LoadAsset( resourceFilesUid ) )
					.ToYieldInstruction()
					.AddTo( requester );

				// ロード完了後に検索.
				isExist = Find( resourceFilesUid, out icon );
				if( false == isExist )
				{
					// どうやっても見つからなかった場合はここで終わり.
					yield break;
				}
			}
			else
			{
				// コルーチン抜けて close 処理が起こるのを遅らせないようにする.
				yield return new WaitForEndOfFrame();
			}

			if( onComplete != null )
			{
				onComplete( icon );
			}
		}

		//==============================================================
		// private.

		/// <summary>
		/// リソースを検索する.
		/// </summary>
		private bool Find( uint resourceFilesUid, out Sprite icon )
		{
			return _resourceTable.TryGetValue( resourceFilesUid, out icon );
		}

		/// <summary>
		/// アセットをロードして登録する
		/// </summary>
		private IEnumerator LoadAsset( uint resourceFilesUid )
		{
			// Sprite はロード済みの場合だけ返ります.
			AssetBundles.LoadAssetOperation ab = AssetBundles.AssetBundleManager.LoadAssetAsync( resourceFilesUid, typeof( Sprite ) );
			if( null == ab )
			{
				yield break;
			}

			// ロード完了待ち.
			yield return new WaitUntil( ab.IsDone );

			Sprite icon = ab.GetAsset<Sprite>();
			if( null == icon )
			{
				yield break;
			}

			// 保持する.
			if( !_resourceTable.ContainsKey( resourceFilesUid ) )
			{
				// プールに登録.
				_resourcePool.Add( icon );

				// 検索用テーブルに登録.
				_resourceTable.Add( resourceFilesUid, icon );
			}
		}
	}
}
