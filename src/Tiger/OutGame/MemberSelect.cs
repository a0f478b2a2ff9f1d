/*
 * Builds one page of the member-select screen. MemberSelectGroup holds a row of MemberSelectChara
 * icons and fills them from a list of CharaData. It slides itself in or out horizontally, then
 * loads each icon's full-length sprite one after another. An owned character shows its name, level
 * and experience gauge; one not owned shows a greyed or coming-soon state, and only an owned icon
 * opens the MemberDetail scene. The group's IsSlide flag is read by its icons, so taps are ignored
 * while the page moves. Icons must be filled before their images load, because loading reads the
 * uid and ownership set during the fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using AssetBundles;
using DBaccessor;
using Message;

namespace Tiger.OutGame
{
	//============================================================================================================
	// 概要
	// ・メンバーセレクトで表示する個別キャラ用クラス
	// ・キャラ情報やLvやExpの表示を一括で管理する
	//============================================================================================================
	public class MemberSelectChara : MonoBehaviour
	{
		// キャラ画像の表示先
		public Image charaImage;
		// キャラ画像に付与されているボタン（キャラ詳細への遷移ボタン等）
		public Button charaButton;
		// キャラクター名の表示先
		[Space()]
		public Text nameText;
		/// <summary>
		/// SetLv writes the formatted prefix followed by the rank here, and ResetLv writes the
		/// prefix followed by the not-owned placeholder.
		/// </summary>
		[Space()]
		public Text lvText;
		[Space()]
		public GameObject expBarObj;
		/// <summary>
		/// Filled image whose fillAmount is the experience ratio after SetExp clamps it to 0–1.
		/// </summary>
		public Image expBar;
		[Space()]
		public GameObject newBadge;
		[Space()]
		public GameObject commingSoon;
		public Color commingSoonColor;

		// 親クラス
		MemberSelectGroup group = null;
		// ロードコルーチン
		IDisposable loadCoroutine;

		// このアイコンに対応するキャラクターのUID
		uint uid = 0;
		// 所持しているか
		bool have = false;
		// Colle未表示表示中か
		bool commingSoonDiaplay = false;


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・所持キャラクターのセットアップ
		// 引数
		// setGroup : セットアップするメンバーセレクトグループ
		// chara    : メンバーセレクトキャラ毎に渡す
		// newFlag  : Newバッジを表示するか
		//------------------------------------------------------------------------------------------------------
		public void SetHaveChara(MemberSelectGroup setGroup, Character chara, bool newFlag = false)
		{
			// 初期化
			group = setGroup;
			// The uid is stored before SetName and before any later LoadImage, since both look up
			// the character tables by it.
			uid   = chara.info.uid;
			SetName(uid);
			SetLv(chara.Rank);
			SetExp(chara.NextExpRatio);
			SetNewBadge(newFlag);
			SetInfoDisplay(true);
			// The old sprite is hidden here and only reappears when LoadImage finishes, so a
			// reused icon never shows the previous character's picture.
			HideCharaImage();
			// have feeds both the tint chosen in LoadImage and the guard in OnCharaButton.
			have = true;
			commingSoonDiaplay = false;
			if(charaButton != null) charaButton.interactable = true;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・未所持キャラクターのセットアップ
		// 引数
		// setUid : キャラのUID
		//------------------------------------------------------------------------------------------------------
		public void SetNotHaveChara(MemberSelectGroup setGroup, uint setUid)
		{
			// 初期化
			Init();
			// Init has already cleared the uid, name, sprite, level, gauge and badge, so nothing
			// from a previously shown owned character stays on this icon.
			group = setGroup;
			uid   = setUid;
			have  = false;
			SetName(uid);
			// A list-display value above 1, for example 2, switches to the coming-soon state,
			// where SetInfoDisplay(false) hides the name, level and gauge and shows commingSoon. A
			// value of 0 or 1 keeps them visible, with the placeholder level from ResetLv.
			commingSoonDiaplay = DB.Instance.CharacterInfo.get_list_display(setUid) > 1;
			SetInfoDisplay(!commingSoonDiaplay);
			// 未所持状態はタップできない
			if(charaButton != null) charaButton.interactable = false;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・UI表示をキャラ所持/未所持に切り替える
		//------------------------------------------------------------------------------------------------------
		private void SetInfoDisplay(bool active)
		{
			// commingSoon is always toggled opposite to the name, level and gauge widgets.
			if(commingSoon != null) commingSoon.SetActive(!active);
			if(nameText != null) nameText.gameObject.SetActive(active);
			if(lvText != null) lvText.gameObject.SetActive(active);
			if(expBarObj != null) expBarObj.gameObject.SetActive(active);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・キャラのフルサイズ画像のロード
		//------------------------------------------------------------------------------------------------------
		public void LoadImage()
		{
			// リソースID取得
			uint resId = DB.Instance.CharacterInfo.get_full_length_Image(uid);
			// A resource id of 0 means there is no image; the sprite stays hidden and no load is
			// started.
			if(resId == 0) return;
			
			// 表示色を確定
			Color setColor = Color.white;
			// The coming-soon state takes precedence over ownership: coming-soon uses
			// commingSoonColor, an owned character white and an unowned one gray.
			if(commingSoonDiaplay) setColor = commingSoonColor;
			else                   setColor = have ? Color.white : Color.gray;

			// ロード中コルーチンが存在したら消す
			if(loadCoroutine != null)
			{
				// Disposing the previous load stops its coroutine, so an older sprite cannot land
				// on the icon after a newer request.
				loadCoroutine.Dispose();
				loadCoroutine = null;
			}
			// ロード
			// A load with no asset request ends inside Subscribe, before its handle is stored.
			bool loaded = false;
			// The subscription callback and LoadSetSprite both clear loadCoroutine when the load
			// ends; AddTo ties the subscription to this component's lifetime.
			var load = Observable.FromCoroutine(s => LoadSetSprite(resId, setColor)).Subscribe(_ => { loaded = true; loadCoroutine = null; }).AddTo(this);
			// If the load already completed, keeping the handle would make IsLoading report true
			// forever and stall the group's one-at-a-time loader. So the handle is only kept for a
			// load still running.
			loadCoroutine = loaded ? null : load;
		}

		/// <summary>
		/// Polled every frame by MemberSelectGroup so icons load one at a time; true while a
		/// LoadImage request is in flight.
		/// </summary>
		public bool IsLoading()
		{
			return (loadCoroutine != null);
		}


		//------------------------------------------------------------------------------------------------------
		// イベント関数
		//------------------------------------------------------------------------------------------------------
		void Start()
		{
			Init();
			if(charaButton.onClick != null) charaButton.onClick.AddListener(OnCharaButton);
			if(expBar != null) expBar.fillAmount = 0;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・初期化
		//------------------------------------------------------------------------------------------------------
		private void Init()
		{
			// uid 0 marks an empty icon, and OnCharaButton refuses to act on it.
			uid = 0;
			if(nameText != null) nameText.text = null;
			HideCharaImage();
			ResetLv();
			SetExp(0);
			SetNewBadge(false);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・引数のレベルと「LV:」をあわせた文字列をUIの表示にセットする
		// 引数
		// lv     : 設定するレベル
		//------------------------------------------------------------------------------------------------------
		private void SetLv(int lv)
		{
			// The rank is appended after the formatted prefix from GetLvText; rank 12 gives the
			// prefix text followed by "12".
			if(lvText != null) lvText.text = GetLvText() + lv;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・レベルをリセットする
		//------------------------------------------------------------------------------------------------------
		private void ResetLv()
		{
			// Used as the placeholder until SetLv overwrites it; unowned icons keep it.
			if(lvText != null) lvText.text = GetNotHaveCharaLvText();
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・引数のUIDから名前のメッセージを取得し、UIのTextに反映する
		// 引数
		// uid     : キャラクターのUID
		//------------------------------------------------------------------------------------------------------
		private void SetName(uint uid)
		{
			if(nameText == null) return;

			// The table gives a message id rather than text, and MessageManager resolves it to the
			// displayed name.
			uint msgId = DB.Instance.CharacterInfo.get_name(uid);
			nameText.text = MessageManager.Instance.GetMessage(msgId);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・レベルの経験ゲージの表示を更新する
		// 引数
		// rate     : 0〜1までの経験値ゲージの割合
		//------------------------------------------------------------------------------------------------------
		private void SetExp(float rate)
		{
			if(expBar == null) return;

			// Clamped into 0–1: -0.2 becomes 0, 1.5 becomes 1 and 0.4 stays 0.4.
			rate = rate < 0 ? 0 : rate;
			rate = rate > 1 ? 1 : rate;
			expBar.fillAmount = rate;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・引数によりNewバッジを在籍/非在籍に切り替える
		//------------------------------------------------------------------------------------------------------
		private void SetNewBadge(bool newFlag)
		{
			// Init always clears the badge; only SetHaveChara can turn it on.
			if(newBadge != null) newBadge.SetActive(newFlag);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・キャラ画像のボタンを押したときの処理
		//------------------------------------------------------------------------------------------------------
		void OnCharaButton()
		{
			// 所持していない場合はボタンが無効のため、UIDの0も存在しない想定
			// 移動中に触られた場合は処理を行わない
			// BGロード中は処理を行わない
			if (!have) return;
			if (uid == 0) return;
			// A null group means the icon was never filled. While the page is sliding, the tap is
			// dropped so the target does not change mid-transition.
			if (group == null || group.IsSlide()) return;
			// When GameControl.IsBlocked returns true for this object, the tap does nothing.
			if(GameControl.IsBlocked(this.gameObject)) return;

			// MemberDetailへ送るUIDを保存
			MemberDetailControl.globalCharaUid = uid;

			// BGのセットアップ情報を保存
			MemberDetailControl.globalBGSprite = MemberSelectControl.globalBGSprite;

			// 移動
			GameControl.GotoScene("MemberDetail",true,true,true);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・キャラ画像を非表示にする
		//------------------------------------------------------------------------------------------------------
		private void HideCharaImage()
		{
			// Only the GameObject is deactivated; the old sprite and color stay on the Image until
			// the next successful load replaces them.
			if(charaImage != null) charaImage.gameObject.SetActive(false);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・スプライトのロード
		//------------------------------------------------------------------------------------------------------
		private IEnumerator LoadSetSprite(uint resId, Color setColor)
		{
			// 無効IDだったら抜ける
			if (resId == 0)
			{
				// Clearing the handle here keeps IsLoading false for an id of 0.
				loadCoroutine = null;
				yield break;
			}

			// ロード
			LoadAssetOperation ab = AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
			// A null operation skips straight to clearing the handle and leaves the image hidden.
			// In that case the coroutine ends without ever yielding, which is the case LoadImage
			// handles.
			if (ab != null)
			{
				// ロード完了待ち
				yield return new WaitUntil(ab.IsDone);

				// 取得
				Sprite sprite = ab.GetAsset<Sprite>();

				// 画像変更
				if (sprite != null && charaImage != null)
				{
					// The sprite, tint and visibility change together, and only when both the
					// sprite and the target Image exist; otherwise the icon stays hidden.
					charaImage.sprite = sprite;
					charaImage.color = setColor;
					charaImage.gameObject.SetActive(true);
				}
			}

			// Cleared after every outcome, so the group's wait loop moves on to the next icon.
			loadCoroutine = null;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・LVテキストをメッセージから持ってくる
		//------------------------------------------------------------------------------------------------------
		private string GetLvText()
		{
			// 「LV:」のメッセージ
			string lvMsgText = MessageManager.Instance.GetMessage(671);
			// 「[fff700]{0}[-]」のメッセージ
			return MessageManager.Instance.GetMessage(13060, lvMsgText);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・LVを持っていないキャラクターのテキスト
		//------------------------------------------------------------------------------------------------------
		private string GetNotHaveCharaLvText()
		{
			// Result is the level prefix followed by the placeholder from message 674.
			string defaultLvText = MessageManager.Instance.GetMessage(674);
			return GetLvText() + defaultLvText;
		}
	}


	//============================================================================================================
	// 概要
	// ・メンバーセレクトで使用するキャラリソース全体管理用のクラス
	//============================================================================================================
	public class MemberSelectGroup : MonoBehaviour
	{
		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・キャラ毎に設定するデータ
		//------------------------------------------------------------------------------------------------------
		public class CharaData
		{
			/// <summary>
			/// uid of the character this entry stands for; it is used on its own when data is null.
			/// </summary>
			public uint uid;
			/// <summary>
			/// Owned character record. Null means not owned, which SetCharaData uses to choose
			/// SetNotHaveChara.
			/// </summary>
			public Character data;
			/// <summary>
			/// Turns on the New badge; only read for owned entries.
			/// </summary>
			public bool newFlag;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・スライドの種類
		//------------------------------------------------------------------------------------------------------
		public enum Slide : int
		{
			/// <summary>
			/// In_* values activate the group before moving and end at the stored original x. Out_*
			/// values start at the original x, end one root width away and then deactivate the
			/// group.
			/// </summary>
			In_Right,
			In_Left,
			Out_Right,
			Out_Left,
		}


		// スライドにかける時間
		public float slideTime = 0.25f;

		// 経過時間
		float elapsedTime = 0;
		// 自キャラ配列
		MemberSelectChara[] charaArray = null;
		// スライドアニメーション中か
		bool slideCoroutine = false;


		// 自身のRectTransform
		RectTransform myRect   = null;
		// RootのRectTransform
		RectTransform rootRect = null;
		// 移動前に保存しておく座標X
		float originalRectPosX = 0;

		// キャラロードコルーチン
		IDisposable charaLoadCoroutine;


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・スライド中か
		//------------------------------------------------------------------------------------------------------
		public bool IsSlide()
		{
			// Also read by each icon's tap handler and by MemberSelectControl while it waits for
			// both pages.
			return slideCoroutine;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・スライドをスタートする
		// 引数
		// slide    : スライドの種類
		//------------------------------------------------------------------------------------------------------
		public void PlaySlide(Slide slide)
		{
			// スライド開始条件を満たしていなかったら終了
			if(!IsCanStartSlide()) return;
			// Set before the coroutine starts, so a second PlaySlide in the same frame is refused;
			// the subscription clears it when the slide coroutine completes.
			slideCoroutine = true;

			// 終了時の座標
			Observable.FromCoroutine(s => PlaySlideCoroutine(slide, GetOriginalPosX(slide), GetGotoPosX(slide))).Subscribe(_ => slideCoroutine = false).AddTo(this);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・所持キャラデータを元に、自キャラのキャラデータを作成する
		//------------------------------------------------------------------------------------------------------
		public void SetCharaGroup(List<CharaData> charaDataArray)
		{
			// 自キャラがnullだったらUI要素から持ってくる
			if(charaArray == null) {
				// Collected once and cached. GetComponentsInChildren without includeInactive skips
				// children that are inactive at that moment, and later calls reuse the same array
				// even though they hide some icons.
				charaArray = this.transform.GetComponentsInChildren<MemberSelectChara>();
				if(charaArray == null) return;
			}
			
			// キャラクターの個数ぶん回す
			for(int loopCharaNo = 0; loopCharaNo < charaArray.Length; loopCharaNo++)
			{
				// 対応するキャラデータがなかったら表示しない
				charaArray[loopCharaNo].gameObject.SetActive(charaDataArray.Count > loopCharaNo);
				// Icon i is shown only when i < Count. With 8 icons and 5 entries, icons 0–4 are
				// filled and 5–7 hidden, so every hidden icon comes after every shown one.
				if(charaArray[loopCharaNo].gameObject.activeSelf)
				{
					// 表示するキャラデータを作る
					SetCharaData(charaArray[loopCharaNo], charaDataArray[loopCharaNo]);
				}
			}

			// ロード中コルーチンが存在したら消す
			if(charaLoadCoroutine != null)
			{
				// A new fill cancels the previous image pass, so it cannot keep loading sprites
				// for the old characters.
				charaLoadCoroutine.Dispose();
				charaLoadCoroutine = null;
			}
			// The loading subscription clears its own handle when it finishes.
			charaLoadCoroutine = Observable.FromCoroutine(s => PlayCharaLoadCoroutine()).Subscribe(_ => charaLoadCoroutine = null).AddTo(this);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・毎フレーム
		//------------------------------------------------------------------------------------------------------
		void FixedUpdate()
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the slide clock
			// advances in fixed steps and stops adding once it reaches slideTime.
			if(elapsedTime < slideTime) elapsedTime += Time.deltaTime;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・他クラスから参照するためのデータを更新する
		// 引数
		// target : 設定するキャラ
		// data   : キャラデータ（dataがnullの場合は未所持）
		//------------------------------------------------------------------------------------------------------
		private void SetCharaData(MemberSelectChara target, CharaData data)
		{
			if(target == null || data == null) return;
			
			// Ownership is decided only by whether data.data is null; owned entries take their uid
			// from chara.info.uid instead of data.uid.
			if(data.data != null) target.SetHaveChara   (this, data.data, data.newFlag);
			else                  target.SetNotHaveChara(this, data.uid);
		}
		
		
		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・スライドのメイン処理
		// 引数
		// slide      : スライドの種類
		// originalPosX    : 移動前の座標
		// gotoPosX        : 移動後の座標
		//------------------------------------------------------------------------------------------------------
		private IEnumerator PlaySlideCoroutine(Slide slide, float originalPosX, float gotoPosX)
		{
			// Activating first makes an In slide visible from its off-screen start position.
			if(slide == Slide.In_Right || slide == Slide.In_Left)
			{
				this.gameObject.SetActive(true);
			}

			// 経過時間
			elapsedTime = 0;
			
			float rate = 0;
			while(true)
			{
				// 経過時間から加算割合を算出
				rate  = elapsedTime / slideTime;
				// Linear progress clamped to 1: with slideTime 0.25 and 0.125 s elapsed, rate is
				// 0.5.
				rate  = (rate) < 1 ? (rate) : 1;
				
				// 計算した値を登録
				float posX = originalPosX + ((gotoPosX-originalPosX) * rate);
				// Only x changes, so moving from 1080 to 0 at rate 0.5 gives 540; y is kept from
				// the current position.
				myRect.anchoredPosition = new Vector2(posX, myRect.anchoredPosition.y);
				
				// 割合が1になると終了
				if(rate >= 1) break;
				
				// Steps once per rendered frame; the position only changes on frames where
				// FixedUpdate has advanced elapsedTime.
				yield return null;
			}
			
			if(slide == Slide.Out_Right || slide == Slide.Out_Left)
			{
				// After an Out slide the page is off-screen and inactive, and the controller reads
				// activeSelf to skip sliding out a page that is not shown.
				this.gameObject.SetActive(false);
			}
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・スライド処理が開始できるか
		//------------------------------------------------------------------------------------------------------
		private bool IsCanStartSlide()
		{
			// オブジェクトのトランスフォーム取得
			if(myRect == null) {
				// The rect and its x are captured only on the first slide, so originalRectPosX
				// stays the page's starting x and every later slide returns to or leaves from it.
				myRect = this.gameObject.GetComponent<RectTransform>();
				// 取得不可だったらNG
				if(myRect == null) return false;
				// オリジナル座標X保存
				originalRectPosX = myRect.anchoredPosition.x;
			}
			
			// オブジェクトのRootのトランスフォーム取得
			if(rootRect == null) {
				// The root rect's width is the slide distance. Both rects must exist, or no slide
				// starts and slideCoroutine stays false.
				rootRect = this.transform.root.gameObject.GetComponent<RectTransform>();
				// 取得不可だったらNG
				if(rootRect == null) return false;
			}
			
			// スライド中ではないか
			return (IsSlide() == false);
		}
		

		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・スライド後のポジションXを取得する
		// 引数
		// slide   : スライド方法
		//------------------------------------------------------------------------------------------------------
		float GetGotoPosX(Slide slide)
		{
			// オリジナル座標を参照する
			float gotoPosX = originalRectPosX;
			
			// 右方向に移動
			if(slide == Slide.Out_Right) gotoPosX += rootRect.rect.width;
			// 左方向に移動
			else if(slide == Slide.Out_Left) gotoPosX -= rootRect.rect.width;
			
			// With original x 0 and root width 1080, Out_Right gives 1080, Out_Left gives -1080
			// and In_* gives 0.
			return gotoPosX;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・スライド前のポジションXを取得する
		// 引数
		// slide   : スライド方法
		//------------------------------------------------------------------------------------------------------
		float GetOriginalPosX(Slide slide)
		{
			// オリジナル座標を参照する
			float originalPosX = originalRectPosX;
			
			// 右外からスライド
			if(slide == Slide.In_Right) originalPosX += rootRect.rect.width;
			
			// 左外からスライド
			else if(slide == Slide.In_Left) originalPosX -= rootRect.rect.width;
			
			// With original x 0 and width 1080, In_Right starts at 1080, In_Left at -1080 and
			// Out_* at 0.
			return originalPosX;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・キャラ毎のフル画像を読み込む
		//------------------------------------------------------------------------------------------------------
		private IEnumerator PlayCharaLoadCoroutine()
		{
			// キャラがいないときは抜ける
			if (charaArray == null)
			{
				// Nothing has been filled yet, so there is nothing to load.
				charaLoadCoroutine = null;
				yield break;
			}

			for(int loopCharaNo = 0; loopCharaNo < charaArray.Length; loopCharaNo++)
			{
				// 非アクティブだったら終わり
				if(charaArray[loopCharaNo].isActiveAndEnabled == false) break;

				// キャラ画像を読み込む
				charaArray[loopCharaNo].LoadImage();
				// Loads run strictly one at a time in icon order, each waiting until the previous
				// icon's IsLoading turns false. The loop ends at the first inactive icon, since
				// hidden icons all sit at the end.
				while (charaArray[loopCharaNo].IsLoading() == true)
				{
					yield return null;
				}
			}
			charaLoadCoroutine = null;
		}
	}
}
