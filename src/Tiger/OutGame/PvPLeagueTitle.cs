/*
 * Shows a PvP league's icon and name image, keeping both hidden from Start until Setup has loaded
 * both sprites. Setup is a coroutine. For a nonzero league id it looks up the icon and name
 * resource ids in the league table and runs LoadSetSprite for each, one after the other. Each load
 * is wrapped as an observable whose subscription handle sits in loadFunc, and Setup polls until
 * the completion callback clears it. AddTo ties each subscription to this component's lifetime.
 * Once both loads are done, both images are activated and the title image is resized to its
 * sprite.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using AssetBundles;

using DBaccessor;
using UniRx;

namespace Tiger.OutGame
{

	/// <summary>
	/// PVPリーグの称号(アイコン&名称画像)表示
	/// </summary>
	public class PvPLeagueTitle : MonoBehaviour
	{
		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region inner member	
		[SerializeField]
		Image iconImage;

		[SerializeField]
		Image titleImage;


		/// <summary>
		/// Handle of the load now running; non-null means Setup is still waiting, and the
		/// subscriber sets it back to null when the wrapped coroutine finishes.
		/// </summary>
		IDisposable loadFunc;
		#endregion

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region override function
		void Start()
		{
			// 最初は非表示にする
			if (null != iconImage) {
				// Both images stay hidden until Setup finishes, so nothing shows for a league that
				// was never set up.
				iconImage.gameObject.SetActive(false);
			}
			if (null != titleImage) {
				titleImage.gameObject.SetActive(false);
			}

			return;
		}

		#endregion

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region externa function
		/// <summary>
		/// 指定のリーグIDに応じた画像で表示する
		/// </summary>
		/// <param name="leagueId"></param>
		/// <returns></returns>
		public IEnumerator Setup(uint leagueId)
		{
			// League id 0 ends at once without loading, so the images stay in whatever active
			// state they had.
			if (0 == leagueId) {
				yield break;
			}

			// アイコン画像を適用
			if (null != loadFunc) {
				// Disposing an earlier handle drops its subscriber, so a load started by a
				// previous Setup call can no longer clear loadFunc while this call waits.
				loadFunc.Dispose();
				loadFunc = null;
			}
			loadFunc =
					Observable.FromCoroutine(
						_ => LoadSetSprite(
							iconImage,
							DB.Instance.PvPLeague.get_icon(leagueId)),
							false
					).ObserveOnMainThread().Subscribe(
						_ => {
							loadFunc = null;
							return;
						}
					).AddTo(this);
			// Polls one frame at a time until the subscriber nulls the handle, so the icon
			// finishes loading before the name load starts.
			while (null != loadFunc) {
				yield return null;
			}


			// 称号画像を適用
			loadFunc =
					Observable.FromCoroutine(
						_ => LoadSetSprite(
							titleImage,
							DB.Instance.PvPLeague.get_leagueNameRes(leagueId)),
							false
					).ObserveOnMainThread().Subscribe(
						_ => {
							loadFunc = null;
							return;
						}
					).AddTo(this);
			while (null != loadFunc) {
				yield return null;
			}


			// 読み込みが終わったら表示する
			if (null != iconImage) {
				// Reached even when a load stopped early, because LoadSetSprite ends normally in
				// every case; an image may then keep its previous sprite.
				iconImage.gameObject.SetActive(true);
			}
			if (null != titleImage) {
				titleImage.gameObject.SetActive(true);
				// 画像のサイズでNativeSizeを行う
				titleImage.SetNativeSize();
			}

			yield break;
		}


		#endregion

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region support function

		private IEnumerator LoadSetSprite(Image target, uint resId)
		{
			// A zero resource id or missing target ends without touching the target; to Setup this
			// looks the same as a finished load.
			if (0 == resId
			|| null == target
					) {
				// エラー
				yield break;
			}

			// 画像取得
			var ab = AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
			if (null == ab) {
				// エラー
				yield break;
			}
			// WaitUntil calls ab.IsDone once per frame until it returns true.
			yield return new WaitUntil(ab.IsDone);

			// 画像適用
			Sprite sprite = ab.GetAsset<Sprite>();
			if (null == sprite) {
				// エラー
				yield break;
			}
			// Assigned only when a sprite was found, so an image whose sprite was not found keeps
			// its earlier sprite.
			target.sprite = sprite;

			// 画像の適用まで完了
			yield break;
		}
		#endregion

	}

}
