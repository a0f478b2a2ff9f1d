/*
 * Drives a character detail screen. After scene loading ends, Setup prepares the header, player
 * data, info panel and character list, then shows the character in the static globalCharaUid and
 * loads a background for its school or team. Buttons lead to other scenes, the episode dialog, the
 * character list or a costume mode. A one-finger drag that starts off the UI switches to a camera
 * mode, which BackDetiail undoes. While a mode coroutine is stored in goModeFunc, buttons, drags
 * and character changes are ignored. The static fields carry the chosen character and background
 * across scene loads and back to MemberSelectControl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using AssetBundles;
using Message;
using Tiger.Common;
using UniRx;
using System.Linq;

using LocalSaveData = Tiger.Common.LocalSaveData;

namespace Tiger.OutGame
{
public class MemberDetailControl : MonoBehaviour {
	/// <summary>
	/// Survives scene loads: Setup shows this uid, and OnBack reloads this same scene. Zero means
	/// no character, so ChangeBGByCharaUid and OnBackButton skip it.
	/// </summary>
	public static uint globalCharaUid = 0;
	/// <summary>
	/// Last background that loaded. Start shows it before the new load finishes, and OnDestroy
	/// clears it.
	/// </summary>
	public static Sprite globalBGSprite = null;

	[SerializeField]
	private Camera mainCamera = null;

	[Space]
	public ButtonAdapter cardListButtuon;
	public ButtonAdapter charaEpisodeButtuon;
	public ButtonAdapter costumeButtuon;
	public ButtonAdapter cameraButtuon;
	public ButtonAdapter charaListButton;

	[Space]
	public GameObject episodeNewBadge;
	public GameObject costumeNewBadge;

	[Space]
	public MemberDetailCharaInfoControl charaInfo;
	public CharacterListDialogControl charaList;
	public MemberDetailEpisodeListControl episodeList;

	[Space]
	public Image bgImage;
	public Image bgFadeImage;

	[Space]
	public TouchActionCharacterControl touchActionChara = null;
	public CharacterIK charaIK = null;

	[Space]
	public RoomControl roomControl = null;
	public CompositeAnimatorGroup animatorGroup = null;
	public CostumeCameraControl cameraControl = null;

	[Space]
	public GameObject undoObj = null;
	public ButtonAdapter undoButton = null;
	public CompositeAnimator undoIn = null;
	public CompositeAnimator undoOut = null;

	[Space]
	public float inputDistanceRate = 0.02f;

	/// <summary>
	/// Set only at the end of Setup. Every button, character change and mode switch checks it
	/// first.
	/// </summary>
	private bool setup = false;
	private Coroutine bgLoadCoroutine = null;
	/// <summary>
	/// Holds the running costume or camera transition and is reset to null when it ends. It stops a
	/// second transition from starting.
	/// </summary>
	private Coroutine goModeFunc = null;
	/// <summary>
	/// inputFlag says whether the current one-finger touch may still open camera mode. inputCount
	/// is last frame's touch count, so a new touch can be found.
	/// </summary>
	private bool inputFlag = false;
	private int inputCount = 0;
	private Vector2 inputPos;

	/// <summary>
	/// Pushed onto the header before leaving for the card list, so the header back action there
	/// reloads this scene.
	/// </summary>
	private static void OnBack() {
		GameControl.SetBlockObject(GameControl.current.gameObject);
		GameControl.GotoScene("MemberDetail", true, true, true, HeaderControl.StaminaType.Stamina, 10005, 15099, true, 0.1f, 20f);
	}

	/// <summary>
	/// Callback for the character list. It switches only after setup but always closes the list.
	/// </summary>
	private void ChangeChara(uint srtCharaUid) {
		if (setup) PlayCharaChange(srtCharaUid);
		if (charaList != null) charaList.Close();
	}

	void Start() {
		if (cardListButtuon != null) {
			cardListButtuon.onClick.AddListener(OnCardListButtuon);
		}
		if (charaEpisodeButtuon != null)
		{
			charaEpisodeButtuon.onClick.AddListener(OnCharaEpisodeButtuon);
		}
		if (costumeButtuon != null) {
			costumeButtuon.onClick.AddListener(OnCostumeButtuon);
		}
		if (cameraButtuon != null) {
			cameraButtuon.onClick.AddListener(OnCameraButtuon);
		}
		if (charaListButton != null) {
			charaListButton.onClick.AddListener(OnCharaListButtuon);
		}

		// Shows the previous background at once; a null sprite is ignored.
		SetBG(globalBGSprite);

		StartCoroutine(Setup());
		StartCoroutine(FeatureTutorialControl.PlayTutorial(500, gameObject));
		if (charaList != null) charaList.onChangeCharaFunc.Add(ChangeChara);
	}

	/// <summary>
	/// Runs on first activation and again when BackDetiail reactivates this object. ClearState
	/// first so the header stack holds only this screen's back handler. It also undoes what the
	/// modes changed: UI faded back in, talk allowed, face button shown, IK target and camera play
	/// released.
	/// </summary>
	void OnEnable() {
		HeaderControl.ClearState();
		HeaderControl.PushState(OnBackButton);
		if (animatorGroup != null) {
			animatorGroup.FadeIn(false);
		}
		if (touchActionChara != null) {
			touchActionChara.stopTalk = false;
			if (touchActionChara.touchButton != null)
			{
				touchActionChara.touchButton.gameObject.SetActive(true);
			}
		}
		if (charaIK != null) {
			charaIK.lookAt = null;
		}
		if (cameraControl != null)	cameraControl.play = false;

		HeaderControl.SetTitle(15099);

		if (episodeNewBadge != null) {
			episodeNewBadge.SetActive(CharacterList.ExistNewEpisode(globalCharaUid));
		}
		if (costumeNewBadge != null) {
			costumeNewBadge.SetActive(CharacterList.ExistNewCostume(globalCharaUid));
		}
	}

	void OnDestroy() {
		globalBGSprite = null;
		HeaderControl.RemoveState(OnBackButton);
		HeaderControl.RemoveState(BackDetiail);
	}

	/// <summary>
	/// The order matters. PlayCharaChange reads character data through charaList, so the list must
	/// finish its setup before the first character is shown.
	/// </summary>
	private IEnumerator Setup() {
		while (GameControl.IsLoading()) { yield return null; }

		// ステータスヘッダーの距離.
		if (mainCamera != null) {
			HeaderControl.SetDistance(mainCamera, 0.1f, 20f);
		}

		// ステータスヘッダーのタイトル.
		HeaderControl.SetTitle(15099);

		yield return PlayerStatus.current.LoadData();
		HeaderControl.StartMissionPopup();

		if (charaInfo != null) {
			// 情報表示の下地設定
			charaInfo.StartSetup();
			while (!charaInfo.IsSetup()) { yield return null; }
		}
		if (charaList != null) {
			charaList.StartSetup();
			while (!charaList.IsSetup()) { yield return null; }
		}

		// Must be set before PlayCharaChange, which returns at once while setup is false.
		setup = true;
		PlayCharaChange(globalCharaUid);
	}

	private void OnCardListButtuon() {
		if (!setup || GameControl.IsBlocked(gameObject) || goModeFunc != null) return;
		HeaderControl.PushState(OnBack);
		LocalSaveData.Instance.listMode = ListControl.ListMode.CardAlbum;
		PlayerStatus.current.targetCard = null;
		GameControl.GotoScene("CardAndTankList", true, true, true, HeaderControl.StaminaType.Stamina, 10005, 0);
	}

	private void OnCharaEpisodeButtuon()
	{
		// Only checks for a running mode; the episode list's own Open refuses until its data is
		// built.
		if(goModeFunc != null) return;
		if (episodeList != null) episodeList.Open();
	}

  // 服を着替える.
  private void OnCostumeButtuon() {
		if (!setup || GameControl.IsBlocked(gameObject) || goModeFunc != null) return;
		// Storing the coroutine blocks other buttons and drags until GoCostumeMode clears it.
		goModeFunc = StartCoroutine(GoCostumeMode());
  }
  /// <summary>
  /// Stops talk and waits for any running character action, hides the face button, then fades the
  /// UI out and waits for it. Only then does it open the room and hide this screen.
  /// </summary>
  private IEnumerator GoCostumeMode() {
		if (touchActionChara != null) {
			touchActionChara.stopTalk = true;
			while (touchActionChara != null && touchActionChara.IsPlayAction()) { yield return null; }
			if (touchActionChara.touchButton != null)
			{
				touchActionChara.touchButton.gameObject.SetActive(false);
			}
		}

		if (animatorGroup != null) {
			animatorGroup.FadeOut();
			while (animatorGroup != null && animatorGroup.isPlaying.Value) { yield return null; }
		}

		// 着替え画面を開く.
		if (roomControl != null) {
			roomControl.gameObject.SetActive(true);
		}
		// The character looks at the main camera; OnEnable clears this when the screen returns.
		if (charaIK != null && Camera.main != null) {
			charaIK.lookAt = Camera.main.transform;
		}

		GameControl.SetBlockObject(null);
		gameObject.SetActive(false);
		goModeFunc = null;
	}

	private void OnCameraButtuon() {
		if (!setup || GameControl.IsBlocked(gameObject) || goModeFunc != null) return;
		PhotographyControl.charaId = globalCharaUid;
		GameControl.GotoScene("Photography", false, false, false, HeaderControl.StaminaType.Stamina, 0, 0);
	}

	private void OnCharaListButtuon() {
		if (!setup || charaList == null || GameControl.IsBlocked(gameObject) || goModeFunc != null) return;
		GameControl.SetBlockObject(null);
		charaList.Open();
	}

	/// <summary>
	/// An unknown uid (GetCharaData returns null) leaves everything unchanged. The episode list
	/// gets the character's uid and Rank. globalCharaUid is written last, so it changes only when a
	/// character was found.
	/// </summary>
	private void PlayCharaChange(uint uid) {
		if (!setup || charaInfo == null || GameControl.IsBlocked(gameObject) || goModeFunc != null) return;

		GameControl.SetBlockObject(null);
		Character chara = GetCharaData(uid);

		if (chara == null) return;

		charaInfo.SetChara(chara);
		if (episodeList != null) episodeList.StartSetup(chara.info.uid, chara.Rank);
		ChangeBGByCharaUid(uid);
		if (touchActionChara != null) touchActionChara.SetCharacter(chara.info.uid);

		globalCharaUid = uid;
	}
	// キャラクター情報の取得. 無ければnullが返ってきます
	private Character GetCharaData(uint uid) {
		if (charaList == null) return null;
		return charaList.GetCharaData(uid);
	}

	/// <summary>
	/// Hands the background, school and team of the shown character to MemberSelectControl before
	/// loading that scene, then blocks input on this object.
	/// </summary>
	private void OnBackButton() {
		if (globalBGSprite != null) MemberSelectControl.globalBGSprite = globalBGSprite;
		if ( globalCharaUid != 0 ) {
			MemberSelectControl.globalSchoolUid = DBaccessor.DB.Instance.CharacterInfo.get_school( globalCharaUid );
			MemberSelectControl.globalTeamUid = DBaccessor.DB.Instance.CharacterInfo.get_original_team( globalCharaUid );
		}
		GameControl.GotoScene("MemberSelect", true, true, false, HeaderControl.StaminaType.Stamina, 10005, 15098);
		GameControl.SetBlockObject(gameObject);
	}
	/// <summary>
	/// Stops an older load first, so a slow earlier load cannot overwrite the background of the
	/// newly chosen character.
	/// </summary>
	private void ChangeBGByCharaUid(uint uid) {
		if (uid == 0) return;
		if (bgLoadCoroutine != null) { StopCoroutine(bgLoadCoroutine); }
		bgLoadCoroutine = StartCoroutine(LoadSetBG(DBaccessor.DB.Instance.CharacterInfo.get_school(uid), DBaccessor.DB.Instance.CharacterInfo.get_original_team(uid)));
	}
	private void SetBG(Sprite setSprote) {
		if (setSprote == null) return;
		if (bgImage != null) bgImage.sprite = setSprote;
		if (bgFadeImage != null) {
			bgFadeImage.sprite = setSprote;
		}
	}
	/// <summary>
	/// A resId of 0 or a null sprite keeps the current background. bgLoadCoroutine is cleared on
	/// every exit path.
	/// </summary>
	private IEnumerator LoadSetBG(uint schoolUid, uint teamUid) {
		uint resId = GetBackgroundResId(schoolUid, teamUid);
		if (resId == 0) {
			bgLoadCoroutine = null;
			yield break;
		}

		LoadAssetOperation ab = AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
		if (ab != null) {
			yield return new WaitUntil(ab.IsDone);
			Sprite sprite = ab.GetAsset<Sprite>();
			if (sprite == null) { }
			else {
				globalBGSprite = sprite;
				SetBG(globalBGSprite);
			}
		}
		bgLoadCoroutine = null;
	}
	/// <summary>
	/// The team background wins whenever teamUid is nonzero. School 3 with team 0 reads SchoolDef.
	/// School 3 with team 7 reads TeamDef. Both 0 gives 0, meaning no background.
	/// </summary>
	private uint GetBackgroundResId(uint schoolUid, uint teamUid) {
		if (schoolUid == 0 && teamUid == 0) return 0;
		if (teamUid == 0) return DBaccessor.DB.Instance.SchoolDef.get_backgroundResId((int)schoolUid);
		return DBaccessor.DB.Instance.TeamDef.get_backgroundResId((int)teamUid);
	}

	/// <summary>
	/// Checks each frame for the drag that opens camera mode. While blocked, or with two or more
	/// fingers down, inputCount is forced to 2. A one-finger touch in that same frame then records
	/// no start point, so a touch that began while blocked cannot fire until it is released.
	/// </summary>
	void Update() {
		int nowtouchCount = brivovio.TBinput.GetTouchCount();
		Vector2 touchPos = Vector2.zero;

		if(!setup || goModeFunc != null || (nowtouchCount > 1))
		{
			inputCount = 2;
			inputFlag = false;
		}
		// The first frame of a one-finger touch records the start point. It arms the flag only if
		// the touch is not on UI.
		if (nowtouchCount == 1 && brivovio.TBinput.GetTouch(0, ref touchPos)) // 1本指で触った
		{

			//触った位置を確保
			if (inputCount == 0)
			{
				inputPos = touchPos;
				inputFlag = !IsOnUI(touchPos);
			}
			if (inputFlag)
			{
				// ２点の距離
				float distance = Vector2.Distance(touchPos, inputPos);

				// 距離の割合
				if (inputDistanceRate < (distance / Screen.width))
				{
					GoCameraMode();
					// Cleared so one touch fires at most once.
					inputFlag = false;
				}
			}
		}
		else if(nowtouchCount == 0)
		{
			inputFlag = true;
		}

		// 触っている指の数をカウント
		inputCount = nowtouchCount;

	}
	/// <summary>
	/// Also refuses while the camera is still playing the angle reset started by BackDetiail
	/// (&amp;&amp; binds tighter than ||).
	/// </summary>
	private void GoCameraMode() {
		if (!setup || GameControl.IsBlocked(gameObject) || goModeFunc != null || cameraControl != null && cameraControl.IsPlayingResetAngle()) return;
		goModeFunc = StartCoroutine(GoCameraModeCoroutine());
	}
	/// <summary>
	/// Any hit from the EventSystem raycast counts as UI. The exception is when the only hit is the
	/// face touch button, so a drag starting on the face can still open camera mode.
	/// </summary>
	private bool IsOnUI(Vector2 touchPos) {
		// UIEventSystemがないならfalseを返す
		if (UnityEngine.EventSystems.EventSystem.current == null) return false;

		// PointerEventData型の引数にスクリーン位置情報の代入
		var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		pointer.position = touchPos;
		// タッチ位置にUIがあるかどうかをRaycastの衝突判定を使って判定
		var raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
		UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointer, raycastResults);

		// RaycastResult型の衝突判定リストに要素があるかどうかで衝突が起こったかを判定
		if (raycastResults.Count <= 0) return false;
		// 顔をタッチした時はUiとして見ない
		if (raycastResults.Count == 1 && touchActionChara != null && touchActionChara.touchButton != null)
		{
			return raycastResults[0].gameObject != touchActionChara.touchButton.gameObject;
		}
		return true;
	}
	/// <summary>
	/// Waits for both the UI fade-out and the undo button's intro before wiring BackDetiail to the
	/// face button, header and undo button. It then hides this screen.
	/// </summary>
	private IEnumerator GoCameraModeCoroutine() {
		if (cameraControl != null)	cameraControl.play = true;
		if (touchActionChara != null) {
			touchActionChara.stopTalk = true;
			while (touchActionChara != null && touchActionChara.IsPlayAction()) { yield return null; }
		}
		if (undoObj != null) {
			undoObj.SetActive(true);
			if (undoIn != null) {
				undoIn.enabled = true;
				undoIn.Replay();
			}
		}
		if (animatorGroup != null) {
			animatorGroup.FadeOut();
		}
		while ((animatorGroup != null && animatorGroup.isPlaying.Value) || (undoIn != null && undoIn.IsPlaying())) { yield return null; }

		// 顔をタッチしたときに戻ってくる
		if (touchActionChara != null && touchActionChara.touchButton != null)
		{
			touchActionChara.touchButton.onClick.AddListener(BackDetiail);
		}
		HeaderControl.PushState(BackDetiail);

		if (charaIK != null && Camera.main != null) {
			charaIK.lookAt = Camera.main.transform;
		}
		if (undoButton != null) {
			undoButton.onClick.AddListener(BackDetiail);
		}

		GameControl.SetBlockObject(null);
		gameObject.SetActive(false);
		goModeFunc = null;
		// Disposes any earlier loop so only one CameraMode runs.
		if (cameraModeFunc != null)
		{
			cameraModeFunc.Dispose();
			cameraModeFunc = null;
		}
		// Started through UniRx's Observable.FromCoroutine rather than this object's
		// StartCoroutine, because this object was just deactivated. AddTo(this) disposes it when
		// this object is destroyed.
		cameraModeFunc = Observable.FromCoroutine(_ => CameraMode())
			.Subscribe()
			.AddTo(this);
	}

	IDisposable cameraModeFunc = null;

	/// <summary>
	/// Gates the face button while in camera mode. The button becomes clickable only after all
	/// fingers are lifted. A one-finger move beyond the threshold between consecutive frames (more
	/// than 21.6 px at 1080 wide with 0.02) disables it until release, as do two or more fingers.
	/// inoputActive starts false, so a finger still down when the mode starts keeps the button
	/// disabled.
	/// </summary>
	IEnumerator CameraMode()
	{
		/// タッチされているかどうか
		bool inoputActive = false;
		/// 前の座標
		Vector2 prevInoputPosBuff = Vector2.zero;
		/// 前の指の数
		int prevInoputCount = brivovio.TBinput.GetTouchCount();

		while (true)
		{
			int inputCountBuff = brivovio.TBinput.GetTouchCount();
			Vector2 inoputPosBuff = Vector2.zero;

			if (inputCountBuff == 0)		// 指を離した
			{
				// 入力可
				inoputActive = true;
				// 座標クリア
				prevInoputPosBuff = Vector2.zero;
				// 顔を触る
				if (touchActionChara != null && touchActionChara.touchButton != null)
				{
					touchActionChara.touchButton.interactable = true;
				}
			}
			else if (inputCountBuff == 1 && inoputActive && brivovio.TBinput.GetTouchPosition(0, ref inoputPosBuff))   // 1本指で触った
			{
				// 指を離してから初のタッチなら
				if (prevInoputCount == 0)
				{
					// 座標を記録
					prevInoputPosBuff = inoputPosBuff;
				}
				// 前の位置から今の位置の距離
				float distance = Vector2.Distance(prevInoputPosBuff, inoputPosBuff);

				// 距離の割合
				if (inputDistanceRate < (distance / Screen.width))
				{
					// 入力不可
					inoputActive = false;
					// 顔に触れない
					if (touchActionChara != null && touchActionChara.touchButton != null)
					{
						touchActionChara.touchButton.interactable = false;
					}
				}
				// 座標を記録
				prevInoputPosBuff = inoputPosBuff;
			}
			else															// その他
			{
				inoputActive = false;

				// 顔に触れない
				if (touchActionChara != null && touchActionChara.touchButton != null)
				{
					touchActionChara.touchButton.interactable = false;
				}
			}
			prevInoputCount = inputCountBuff;

			yield return null;
		}
	}
	/// <summary>
	/// Undoes camera mode. It resets the camera angle over 0.5, during which GoCameraMode refuses,
	/// and stops the input loop. Reactivating this object runs OnEnable. The listeners are removed
	/// so they do not stack on the next camera mode.
	/// </summary>
	private void BackDetiail() {
		if (!setup || GameControl.IsBlocked(gameObject) || goModeFunc != null) return;

		if (cameraControl != null)
		{
			cameraControl.play = false;
			cameraControl.ResetAngle(0.5f);
		}


		if (cameraModeFunc != null)
		{
			cameraModeFunc.Dispose();
			cameraModeFunc = null;
		}
		HeaderControl.RemoveState(BackDetiail);

		GameControl.SetBlockObject(null);
		gameObject.SetActive(true);
		if (touchActionChara != null && touchActionChara.touchButton != null)
		{
			touchActionChara.touchButton.onClick.RemoveListener(BackDetiail);
			touchActionChara.touchButton.interactable = true;
		}
		if (undoOut != null) {
			undoOut.enabled = true;
			undoOut.hideOnStop = true;
			undoOut.Replay();
		}
		if (undoButton != null) {
			undoButton.onClick.RemoveListener(BackDetiail);
		}
	}

}

}
