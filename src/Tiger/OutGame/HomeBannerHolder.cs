/*
 * Runs a rotating banner carousel over the banner list held in PlayerStatus.current. LoadData
 * hooks an external event that unlocks scrolling, and initialization runs one frame later. A
 * timer, flicks and arrow buttons all call Scroll, which loads the current and neighbouring
 * banners into the main and sub controls and plays a fade. _isScrolling blocks overlapping scrolls
 * and clicks until the fade completes, and clicking a banner routes by its event type.
 */
using UniRx;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BATTLE_MODE = DBaccessor.BATTLE_MODE;

namespace Tiger.OutGame
{
	/// <summary>
	/// ホームバナー・ホルダー
	/// </summary>
	public class HomeBannerHolder : MonoBehaviour
	{
		/// <summary>
		/// バナー・データ
		/// </summary>
		private List<HomeBanner> _bannerData { get { return PlayerStatus.current.homeBannerList; } }

		/// <summary>
		/// フリック・処理制御Ctrl
		/// </summary>
		[SerializeField]
		private FlickControl _flickControl;

		/// <summary>
		/// フェード・アニメーションCtrl
		/// </summary>
		[SerializeField]
		private CompositeAnimatorGroup _bannerAnimator;

		/// <summary>
		/// 左スクロール押下
		/// </summary>
		[SerializeField]
		private ButtonAdapter _leftArrow;

		/// <summary>
		/// 右スクロール押下
		/// </summary>
		[SerializeField]
		private ButtonAdapter _rightArrow;

		/// <summary>
		/// メイン・バナー
		/// </summary>
		[SerializeField]
		private HomeBannerControl _mainBanner;

		/// <summary>
		/// サブ・バナー
		/// </summary>
		[SerializeField]
		private HomeBannerControl _subBanner;

		/// <summary>
		/// エンティティ
		/// </summary>
		private UnityEvent _entity;

		/// <summary>
		/// 現在の表示Index
		/// </summary>
		private int _currentIndex = 0;

		/// <summary>
		/// スクロール間隔 (秒)
		/// </summary>
		private float _timeSpan;

		/// <summary>
		/// 経過時間
		/// </summary>
		private float _deltaTime;

		/// <summary>
		/// スクロール処理中か否か
		/// </summary>
		private bool _isScrolling = true;

		/// <summary>
		/// 毎フレーム処理
		/// </summary>
		void Update()
		{
			// _isScrolling starts true, so auto-scroll, flicks, arrows and clicks stay locked
			// until the entity event fires; the timer is held at zero while locked.
			if (_bannerData.IsNullOrEmpty() || _isScrolling)
			{
				_deltaTime = 0;
				return;
			}

			// オートスクロール 実行処理
			_deltaTime += Time.deltaTime;
			// The timer is reset on a later frame by the locked branch, since Scroll sets
			// _isScrolling.
			if (_deltaTime >= _timeSpan)
			{
				// 次Indexの表示処理
				ScrollToNext();
			}
		}

		/// <summary>
		/// データ事前ロード処理
		/// </summary>
		/// <param name="entity">エンティティ</param>
		/// <returns></returns>
		public IEnumerator LoadData(UnityEvent entity)
		{
			_entity = entity;
			if (_entity != null)
			{
				UnityAction onClick = null;
				onClick = () =>
				{
					// This is the only place that releases the initial lock.
					_isScrolling = false;
				};
				
				_entity.AddListener(onClick);
			}
			
			yield return null;
			// Initialize runs one frame after LoadData starts.
			Initialize();
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		void Initialize()
		{
			// スクロール間隔時間を設定
			_timeSpan = DBaccessor.DB.Instance.CommonKeyValue.get_value_f(26000u);

			// フェード・アニメ用意
			_bannerAnimator.Mark();

			// スワイプ・スクロール
			_flickControl.onLeft.Subscribe(_ => ScrollToNext());
			// A left flick shows the next banner and a right flick the previous; the arrows use
			// the opposite mapping.
			_flickControl.onRight.Subscribe(_ => ScrollToPrev());

			// 矢印 押しスクロール
			_leftArrow.onClick.AddListener(ScrollToPrev);
			_rightArrow.onClick.AddListener(ScrollToNext);

			// HomeBanner.CompareTo sorts the shared list in place by descending priority, so index
			// 0 is the highest priority.
			if (!_bannerData.IsNullOrEmpty())
			{
				// バナー情報 ソート
				_bannerData.Sort();

				// メイン 初期データ セット
				_mainBanner.SetBanner(_bannerData[_currentIndex]);
			}

			// バナー・画像 押下
			_mainBanner.Button.onClick.AddListener(() => { OnBannerClick(_mainBanner); });
			// Both controls can be clicked, and each reports its own banner data.
			_subBanner.Button.onClick.AddListener(() => { OnBannerClick(_subBanner); });
		}

		/// <summary>
		/// 左スクロール処理
		/// </summary>
		void ScrollToPrev()
		{
			Scroll(false);
		}

		/// <summary>
		/// 右スクロール処理
		/// </summary>
		void ScrollToNext()
		{
			Scroll(true);
		}

		/// <summary>
		/// スクロール処理
		/// </summary>
		/// <param name="isNext">右スクロールか否か</param>
		void Scroll(bool isNext)
		{
			// 表示対象なし もしくはデータ1件のみ スルー
			if (_bannerData == null || _bannerData.Count <= 1)
			{
				// With fewer than two banners, there is nothing to rotate.
				return;
			}

			// Calls made during a fade are dropped, not queued.
			if (_isScrolling)
			{
				return;
			}
			_isScrolling = true;

			// 切替える次Indexを割り出し
			int count = _bannerData.Count;
			// Wraps in both directions: with 3 banners, moving back from 0 gives (0-1+3)%3 = 2,
			// and moving forward from 2 gives 0.
			int next = isNext ? (_currentIndex + 1) % count : (_currentIndex - 1 + count) % count;

			if (isNext)
			{
				// 右スクロール
				_mainBanner.SetBanner(_bannerData[_currentIndex]);
				_subBanner.SetBanner(_bannerData[next]);
				// The fade's completion callback releases the lock.
				_bannerAnimator.FadeOut().onComplete.Subscribe(_ => _isScrolling = false);
			}
			else
			{
				// 左スクロール
				_mainBanner.SetBanner(_bannerData[next]);
				_subBanner.SetBanner(_bannerData[_currentIndex]);
				// For a backward scroll, main gets the new banner and sub keeps the current one,
				// then FadeIn(false) plays.
				_bannerAnimator.FadeIn(false).onComplete.Subscribe(_ => _isScrolling = false);
			}

			// The index moves at once, while the fade is still running.
			_currentIndex = next;
		}

		/// <summary>
		/// バナー・クリック時イベント
		/// </summary>
		void OnBannerClick(HomeBannerControl banner)
		{
			// Clicks during a fade, before the lock is released, or on an empty control are
			// ignored.
			if (_isScrolling || banner == null || banner.Data == null)
			{
				return;
			}

			HomeBanner data = banner.Data;

			// バナー・イベント登録
			switch (data.Type)
			{
				// Each case writes the destination info needed by the next scene, then changes
				// scene and plays the OK sound.
				case (int)DBaccessor.NWO_HOME_BANNER_EVENT_TYPE.GASHA:
					// ガチャページ表示
					PlayerStatus.current.gashaCategoryId = data.ActionUid;
					GameControl.GotoScene("Gasha", false, false, false, HeaderControl.StaminaType.Stamina, 10005, 10124);
					Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.OK);
					break;
				case (int)DBaccessor.NWO_HOME_BANNER_EVENT_TYPE.STORY_STAGE:
					// ステージセレクトページ表示 (メインモード = Main)
					Tiger.Common.BattleMode.Instance.SetModeInfo((uint)BATTLE_MODE.MAIN, data.ActionUid);
					GameControl.GotoScene("StageSelect_002", true, true, false, HeaderControl.StaminaType.Stamina, 10000, 0, false);
					Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.OK);
					break;
				case (int)DBaccessor.NWO_HOME_BANNER_EVENT_TYPE.HARD_STAGE:
					// ステージセレクトページ表示 (メインモード = Hard)
					Tiger.Common.BattleMode.Instance.SetModeInfo((uint)BATTLE_MODE.HARD, data.ActionUid);
					GameControl.GotoScene("StageSelect_002", true, true, false, HeaderControl.StaminaType.Stamina, 10000, 0, false);
					Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.OK);
					break;
				case (int)DBaccessor.NWO_HOME_BANNER_EVENT_TYPE.MULTI_STAGE:
					// マルチページ表示
					GameControl.GotoScene("MultiMain", true, true, false, HeaderControl.StaminaType.Stamina, 10006);
					Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.OK);
					break;
				case (int)DBaccessor.NWO_HOME_BANNER_EVENT_TYPE.PVP:
					// 対戦ページ表示
					GameControl.GotoScene("PvPmain_002", true, true, false, HeaderControl.StaminaType.PvPTicket, 10008, 12496);
					Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.OK);
					break;
				case (int)DBaccessor.NWO_HOME_BANNER_EVENT_TYPE.CHARA_TRA:
					// キャラトレページ表示
					HeaderControl.OnShop(true);
					Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.OK);
					break;
				case (int)DBaccessor.NWO_HOME_BANNER_EVENT_TYPE.CHARA_TICKET:
					// ショップ（キャラチケット）ページ表示
					GameControl.GotoScene("Shop", true, true, false, HeaderControl.StaminaType.Stamina, 10003, 15082);
					Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.OK);
					break;
					
				// Unknown event types do nothing and play no sound.
				default:
					break;
			}
		}
	}
}
