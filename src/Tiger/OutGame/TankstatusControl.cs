/*
 * Runs the tank status screen. Start waits for player data, takes the player's target tank, fills
 * the detail panel, and wires the buttons for the model view, the status toggle, lock, sell and
 * grade-up. Two coroutine handles act as guards: switchModeFunc covers panel switches and apiFunc
 * covers server calls. Handlers return early while the relevant handle is set or GameControl
 * reports this object as blocked. Each finished switch or call clears the block object and nulls
 * its handle. For grade-up, SetGradeUpData fills the cost slots and enables the button,
 * GradeUpTank collects items from the active slots, and GradeUpTankAPI refreshes both panels after
 * success.
 */
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {

/// <summary>
/// Most serialized references may be left unassigned, so most uses are null-checked before touching
/// them.
/// </summary>
public class TankStatusControl : MonoBehaviour {

	/*
	======================================================================
	┌──────────────────────────────────────
	│	Variables
	└──────────────────────────────────────
	*/

	//-------------------------------
	[SerializeField] private OutGameTankModelControl model = null;



	//-------------------------------------------
	[Header("詳細")]
	[SerializeField] private TankDetailControl detail = null;
	/// <summary>
	/// Root of the detail panel; WaitSwitchGradeUp deactivates it while the grade-up panel is
	/// shown, and SwitchGradeUp does nothing without it.
	/// </summary>
	[SerializeField] private GameObject detailObj = null;
	/// <summary>
	/// Plays the show and hide of the detail controls; both mode switches refuse to run if it is
	/// unassigned.
	/// </summary>
	[SerializeField] private CompositeAnimatorGroup detailAnimatorGroup = null;

	[SerializeField] private Text seatText = null;
	[SerializeField] private Text characteristicsText = null;
	/// <summary>
	/// One object per grade mark; entry i is active when i is below the tank level, so level 2
	/// shows entries 0 and 1.
	/// </summary>
	[SerializeField] private GameObject[] gradeObj = null;

	[Space]
	[SerializeField] private ButtonAdapter modelDetailButton = null;

	[Space]
	[SerializeField] private ButtonAdapter sellButton = null;
	[SerializeField] private Text sellGetCoin = null;
	[SerializeField] private DialogControl sellDialog = null;
	[SerializeField] private DialogControl sellResultDialog = null;
	/// <summary>
	/// Receives the coin gain, computed from the change in the player's coin balance across the
	/// sale call.
	/// </summary>
	[SerializeField] private Text sellResultCoin = null;
	/// <summary>
	/// Separate button whose handler explains why selling is unavailable, either because the tank
	/// is locked or because it is set to a deck.
	/// </summary>
	[SerializeField] private Button canNotSellButton = null;

	[Space]
	[SerializeField] private CardDetail.StatusUI statusText1 = null;
	[SerializeField] private CardDetail.StatusUI statusText2 = null;
	[SerializeField] private CardDetail.StatusUI statusText3 = null;
	[SerializeField] private ButtonAdapter statusChangeButton = null;

	[Space]
	[SerializeField] private GameObject skillObj = null;
	/// <summary>
	/// The skill texts and icon are filled only when the tank's passive skill set resolves to a
	/// record; otherwise skillObj stays hidden.
	/// </summary>
	[SerializeField] private Text skillTitle = null;
	[SerializeField] private Text skillName = null;
	[SerializeField] private Text skillFlavor = null;
	[SerializeField] private Image skillIcon = null;

	[Space]
	[SerializeField] private ButtonAdapter lockButton = null;
	[Space]
	[SerializeField] private ButtonAdapter switchGradeUpButton = null;



	//-------------------------------------------
	[Header("グレードアップ")]
	[SerializeField] private GameObject gradeUpObj = null;
	/// <summary>
	/// Plays the show and hide of the grade-up panel, mirroring detailAnimatorGroup in
	/// WaitSwitchGradeUp.
	/// </summary>
	[SerializeField] private CompositeAnimatorGroup gradeUpAnimatorGroup = null;

	[SerializeField] private ButtonAdapter gradeUpButton = null;
	[SerializeField] private Text gradeUpTitle = null;


	[Space]
	[SerializeField] private TankDetailControl beforeDetail = null;
	[SerializeField] private Text beforeTitle = null;

	/// <summary>
	/// afterDetail is given a copy of the tank raised one level, so the live tank is never modified
	/// for the preview.
	/// </summary>
	[SerializeField] private TankDetailControl afterDetail = null;
	[SerializeField] private Text afterTitle = null;


	[Space]
	[SerializeField] private GameObject[] gradeUpMaxDisplay = null;
	[SerializeField] private GameObject[] gradeUpMaxHide = null;


	[Space]
	[SerializeField] private TankGradeUpCost[] gradeUpCost = null;

	[Space]
	[SerializeField] private Text gradeUpCostCoin = null;
	[Space]
	[SerializeField] private TankLevelUpResultControl tankLevelUpResult = null;

	[Space]
	[SerializeField] private NaviDialogControl naviDialog = null;


	//-------------------------------------------
	[Space]
	[SerializeField] private Color baseTextColor;
	[SerializeField] private Color notEnoughTextColor;


	/// <summary>
	/// Set by SetGradeUpData, and also forced true there when the tank has no parts or there are no
	/// cost slots; GradeUpTank then shows an alert instead of calling the server.
	/// </summary>
	private bool levelMax = false;

	private Tank targetTank = null;

	//モデルの詳細表示中か
	private bool modelDetailMode = false;
	//アップ画面切り替え中か
	private bool gradeUpMode = false;
	//ステータス表示切り替え中か
	private bool changeStatus = false;


	/// <summary>
	/// Non-null while a lock, sell or grade-up server coroutine is running; the lock, sell and
	/// grade-up handlers refuse new requests while it is set.
	/// </summary>
	private Coroutine apiFunc = null;
	/// <summary>
	/// Non-null while a model-detail or grade-up panel switch is animating; GradeUpTankAPI waits
	/// for it to clear before unblocking.
	/// </summary>
	private Coroutine switchModeFunc = null;


	/*
	======================================================================
	┌──────────────────────────────────────
	│	Initialize
	└──────────────────────────────────────
	*/ 
	private IEnumerator Start()
	{
		//初期設定
		if (detailAnimatorGroup != null) {
			// Seeks the detail animators to time 0 and pauses them, so nothing plays until data is
			// set and a switch drives them.
			detailAnimatorGroup.FadeIn( false );
			detailAnimatorGroup.Seek( 0.0f, false );
			detailAnimatorGroup.PauseAll( true );
		}


		//戦車データがロードされていなければロードしてから表示
		if (!PlayerStatus.current.isLoadData) {
			yield return PlayerStatus.current.LoadData();
		}
		targetTank = PlayerStatus.current.targetTank;
		// Without a target tank the screen goes back immediately, and none of the listeners below
		// are attached.
		if (targetTank == null) {
			ReturnPrevScene();
			yield break;
		}

		//NEWフラグON表示だった場合OFFに
		if (targetTank.isNew) {
			// The flag is cleared locally first; the state call runs as its own coroutine and
			// Start does not wait for it.
			targetTank.isNew = false;
			//状態変更API
			StartCoroutine(ApiControl.TankState(new Tank[]{targetTank}));
		}


		//UIにセット
		SetTankDetail();



		// Listeners are attached after SetTankDetail, so buttons act only once tank data is shown.
		if (modelDetailButton != null) {
			modelDetailButton.onClick.AddListener(SwitchModelDetailMode);
		}

		if (statusChangeButton != null) {
			statusChangeButton.onClick.AddListener(SwitchStatusText);
		}

		if (lockButton != null) {
			lockButton.onClick.AddListener(SwitchLock);
		}

		if (sellButton != null) {
			sellButton.onClick.AddListener(SellTank);
		}

		if (switchGradeUpButton != null) {
			switchGradeUpButton.onClick.AddListener(SwitchGradeUp);
		}



		if (sellDialog != null) {
			sellDialog.onClose.AddListener(SellTankCloseDialog);
		}

		if (sellResultDialog != null) {
			// Closing the sale result dialog, with any result, leaves the screen.
			sellResultDialog.onClose.AddListener( (_) => ReturnPrevScene() );
		}

		if (canNotSellButton != null) {
			canNotSellButton.onClick.AddListener(OnCanNotSellTank);
		}


		if (gradeUpButton != null) {
			gradeUpButton.onClick.AddListener(GradeUpTank);
		}


		//ゲームデータのロード待ち
		while (GameControl.IsLoading()) {
			// The camera adjustment below is deferred until GameControl stops reporting loading.
			yield return null;
		}


		//カメラチェック
		var cameraBuff = (Camera.main != null)
			? Camera.main : Camera.current;
		//存在していたら描画距離を変える（カメッレオン対応）
		if (cameraBuff != null) {
			// Passes a near distance just beyond the camera's own near clip plane, with 30 as the
			// second value.
			HeaderControl.SetDistance( cameraBuff,
				cameraBuff.nearClipPlane + 0.01f,
				30f );
		}
	}


	//戦車の基本情報を表示
	private void SetTankDetail()
	{
		// Also called after a successful grade-up, so every field it sets is fully rewritten,
		// including skillObj, which is hidden first.
		if (targetTank == null) {
			return;
		}

		//詳細ページのチュートリアル
		StartCoroutine(FeatureTutorialControl.PlayTutorial(900, gameObject, null));


		//詳細を表示
		if (detail != null) {
			detail.tank = targetTank;
		}

		//画面の戦車更新
		if (model != null) {
			model.SetTank(targetTank.info.uid, false);
		}

		//特性
		if (characteristicsText != null) {
			characteristicsText.text = targetTank.characteristics;
		}


		//レベル
		if (!gradeObj.IsNullOrEmpty()) {
			for (int i=0; i<gradeObj.Length; i++) {
				if (gradeObj[i] == null) {
					continue;
				}
				gradeObj[i].SetActive( i < targetTank.level );
			}
		}

		// Also resets changeStatus, so the status toggle restarts from base mode after a refresh.
		SetBaseStatus();

		//乗車人数
		if (seatText != null) {
			seatText.text = Message.MessageManager.Instance.GetMessage( 10088, targetTank.seat );
		}


		//売却価格
		if (sellGetCoin != null) {
			sellGetCoin.text = targetTank.info.SellPrice.ToString();
		}


		if (detailAnimatorGroup != null) {
			detailAnimatorGroup.FadeIn( false );
		}


		if (sellButton != null) {
			//ロック中はNG
			sellButton.interactable = !(targetTank.isLock || PlayerStatus.current.IsTankSetToDeck(targetTank.id));
		}

		if (switchGradeUpButton != null) {
			// Entry to grade-up uses targetTank.maxLevel, while SetGradeUpData derives levelMax
			// from a CommonKeyValue setting.
			switchGradeUpButton.interactable = targetTank.level < targetTank.maxLevel;
		}


		//必殺技
		if (skillObj != null) {
			// Hidden first so that each early return below leaves the skill area hidden.
			skillObj.SetActive( false );
		}

		uint skillSet = targetTank.info.Passive.skillSet;
		// A skill set that is zero or has no CardSkillDef record shows no skill.
		if (!DBaccessor.DB.Instance.CardSkillDef.HasUIDRecord(skillSet) || skillSet == 0) {
			return;
		}

		var skillDef = DBaccessor.DB.Instance.CardSkillDef[skillSet];

		// Only the first skill of the set is displayed.
		uint skillID = skillDef.skill[0];
		var skillParam = DBaccessor.DB.Instance.BattleActionParam[skillID];

		if (skillTitle != null) {
			skillTitle.text = Message.MessageManager.Instance.GetMessage(
				DBaccessor.DB.Instance.CardSkillTitleDef.get_title(3) );
		}
		if (skillName != null) {
			skillName.text = Message.MessageManager.Instance.GetMessage(skillParam.skill_name);
		}
		if (skillFlavor != null) {
			skillFlavor.text = Message.MessageManager.Instance.GetMessage(skillParam.skill_flavor);
		}
		if (skillIcon != null) {
			ImageCache.SubscribeToImage( skillIcon, skillParam.skill_icon, false );
		}

		if (skillObj != null) {
			skillObj.SetActive( true );
		}
	}


	/*
	======================================================================
	│	Destroy
	----------------------------------------------------------------------
	*/
	private void OnDestroy()
	{
		//ヘッダーの消去
		HeaderControl.RemoveState(SwitchModelDetailMode);
		// Removes both toggles registered with HeaderControl, so it holds no delegate into this
		// destroyed component.
		HeaderControl.RemoveState(SwitchGradeUp);
	}



	/*
	======================================================================
	┌──────────────────────────────────────
	│	ステータス処理
	└──────────────────────────────────────
	*/

	//─────────────────────────────────
	// ● ３Dモデルの詳細モード切り替え
	//─────────────────────────────────
	private void SwitchModelDetailMode()
	{
		//通信途中、もしくはモデルの準備が出来てなければ中止
		if (switchModeFunc != null
			|| detailAnimatorGroup == null
			|| model == null
			|| model.IsPlayingModeChangeAnimation()
			|| GameControl.IsBlocked(gameObject)
			)
		{
			return;
		}


		// The mode flips before the coroutine starts; WaitSwitchModelDetailMode reads the new
		// value.
		modelDetailMode = !modelDetailMode;
		switchModeFunc = StartCoroutine( WaitSwitchModelDetailMode() );
	}


	//モデルの詳細モードを切り替える処理
	private IEnumerator WaitSwitchModelDetailMode()
	{
		// Entering detail mode gives touch to the model and fades the buttons out, since fadeIn is
		// !modelDetailMode; leaving fades them back in.
		if (model != null) {
			//戦車のモデルにタッチ操作を渡す
			model.touchControl = modelDetailMode;

			//ボタンを隠す
			yield return WaitAnimation( detailAnimatorGroup, !modelDetailMode );

			//3Dモデル演出待ち
			while (model != null && model.IsPlayingModeChangeAnimation()) {
				yield return null;
			}


			// The toggle is registered with HeaderControl while detail mode is open and removed on
			// leaving.
			if (modelDetailMode) {
				HeaderControl.PushState(SwitchModelDetailMode);
			} else {
				HeaderControl.RemoveState(SwitchModelDetailMode);
			}
		}

		// Clearing switchModeFunc re-enables both mode switches and releases any GradeUpTankAPI
		// waiting on it.
		GameControl.SetBlockObject(null);
		switchModeFunc = null;
	}


	/*
	======================================================================
	┌──────────────────────────────────────
	│	ステータス変更
	└──────────────────────────────────────
	*/
	//─────────────────────────────────
	// ● 基本情報の表示切り替え
	//─────────────────────────────────
	private void SwitchStatusText()
	{
		if (targetTank == null) {
			return;
		}

		// Each call alternates between views: the first press shows reload, and the second
		// restores HP, attack and defence through SetBaseStatus.
		changeStatus = !changeStatus;

		if (changeStatus) {
			//リロードを表示
			SetStatusText(statusText1, GetMessage(10018), targetTank.reload);
			if (statusText2 != null) {
				statusText2.gameObject.SetActive(false);
			}
			if (statusText3 != null) {
				statusText3.gameObject.SetActive(false);
			}
		} else {
			//基本ステータス表示
			SetBaseStatus();
		}
	}

	//─────────────────────────────────
	// ● 基本ステータス表示
	//─────────────────────────────────
	private void SetBaseStatus()
	{
		if (targetTank == null) {
			return;
		}

		changeStatus = false;

		//HP, 攻撃力, 防御力を表示
		SetStatusText(statusText1, GetMessage(10015), targetTank.hp);
		SetStatusText(statusText2, GetMessage(10016), targetTank.attack);
		SetStatusText(statusText3, GetMessage(10017), targetTank.defence);
	}


	//─────────────────────────────────
	// ● ステータスのテキストを設定
	//─────────────────────────────────
	private void SetStatusText(CardDetail.StatusUI target, string title, int num)
	{
		if (target == null) {
			return;
		}

		// Reactivates the slot, because reload mode deactivates slots 2 and 3.
		target.gameObject.SetActive(true);
		target.title.text = title;
		target.number.text = num.ToString();
	}

	//─────────────────────────────────
	// ● 戦車のロック切り替え
	//─────────────────────────────────
	private void SwitchLock()
	{
		// Ignored while another server call runs or input is blocked, so lock toggles cannot
		// overlap.
		if (apiFunc != null || targetTank == null || GameControl.IsBlocked(gameObject)) {
			return;
		}
		apiFunc = StartCoroutine(SwitchLockAPI());
	}

	//状態変更API
	private IEnumerator SwitchLockAPI()
	{
		// The lock flag is flipped before the call, so the request carries the new state.
		targetTank.isLock = !targetTank.isLock;
		yield return ApiControl.TankState(new Tank[]{targetTank});

		//売却可能か表示切替
		if (sellButton != null) {
			//ロック中はNG
			sellButton.interactable = !(targetTank.isLock || PlayerStatus.current.IsTankSetToDeck(targetTank.id));
		}

		GameControl.SetBlockObject(null);
		apiFunc = null;
	}
	//─────────────────────────────────
	// ● 戦車の売却
	//─────────────────────────────────
	private void SellTank()
	{
		if (targetTank == null || sellDialog == null || apiFunc != null || GameControl.IsBlocked(gameObject)) {
			return;
		}

		// Clears the block object before showing the confirmation; the sale itself starts from
		// SellTankCloseDialog.
		GameControl.SetBlockObject(null);

		//売却するかの確認
		sellDialog.Show();
	}


	private void OnCanNotSellTank()
	{
		if (targetTank == null) {
			return;
		}

		// Lock is checked first, so a tank that is both locked and in a deck gets the lock
		// message; if neither applies, nothing is shown.
		if (targetTank.isLock) {
			//ロック中処理
			ShowAlertDialog( GetMessage(10086), GetMessage(18767) );
		} else if (PlayerStatus.current.IsTankSetToDeck(targetTank.id)) {
			//出撃中処理
			ShowAlertDialog( GetMessage(10087), GetMessage(18767) );
		}
	}

	//売却処理
	private void SellTankCloseDialog(DialogControl dialog)
	{
		// Only a Yes result proceeds; any other close does nothing.
		if (dialog == null || dialog.result != DialogControl.DialogResult.Yes) {
			return;
		}

		//所持数が上限に達してしまったら処理しない
		if (PlayerStatus.current.coin.Value + targetTank.info.SellPrice
            > DBaccessor.DB.Instance.ItemInfo.get_max(10000))
        {
			HeaderControl.ShowAlertDialog(Message.MessageManager.Instance.GetMessage(10053),
				Message.MessageManager.Instance.GetMessage(17933), "OK");

			return;
		}

		apiFunc = StartCoroutine(SellTankAPI());
	}
	//売却API
	private IEnumerator SellTankAPI()
	{
		//変更前のコイン数
		int prevCoin = PlayerStatus.current.coin.Value;

		// The displayed gain is the balance after the call minus prevCoin; for example, 500 before
		// and 700 after shows 200.
		yield return ApiControl.TankSale(new Tank[]{targetTank}, (ApiTankSell res) => {
			sellResultCoin.text = (PlayerStatus.current.coin.Value - prevCoin).ToString();

			//結果のダイアログ
			if (sellResultDialog != null) {
				sellResultDialog.Show();
			}
		});

		//ここでセットせずに次の操作をさせる為、戻り通信のあるAPIは
		//終わるまでゲームブロックをしないよう処理
	}

	//xxx無しでメッセージ表示
	private void ShowAlertDialog(string setStr, string caption)
	{
		HeaderControl.ShowAlertDialog(setStr, caption, "OK");
	}

	/*
	======================================================================
	┌──────────────────────────────────────
	│	グレードアップ
	└──────────────────────────────────────
	*/
	//─────────────────────────────────
	// ● グレードアップ画面切り替え
	//─────────────────────────────────
	private void SwitchGradeUp()
	{
		//通信途中、もしくはモデルの準備が出来てなければ中止
		if (switchModeFunc != null 
			|| targetTank == null 
			|| detailObj == null 
			|| detailAnimatorGroup == null 
			|| gradeObj == null
			|| gradeUpAnimatorGroup == null
			|| GameControl.IsBlocked(gameObject)
			)
		{
			return;
		}


		// The mode flips first; the cost data is rebuilt only when entering grade-up.
		gradeUpMode = !gradeUpMode;

		if (gradeUpMode) {
			SetGradeUpData();
		}

		switchModeFunc = StartCoroutine( WaitSwitchGradeUp() );
	}

	//グレードアップをしてもらうか表示
	//--------------------------------
	private IEnumerator WaitSwitchGradeUp()
	{
		if (detailObj != null
			&& detailAnimatorGroup != null
			&& gradeUpObj != null
			&& gradeUpAnimatorGroup != null
			)
		{
			// Fades out the panel currently shown (detail when entering, grade-up when leaving),
			// deactivates it, then activates and fades in the other.
			GameObject targetObj = gradeUpMode ? detailObj : gradeUpObj;
			CompositeAnimatorGroup targetAnimatorGroup = gradeUpMode ? detailAnimatorGroup : gradeUpAnimatorGroup;
			yield return WaitAnimation( targetAnimatorGroup, false );

			//終了
			targetObj.SetActive(false);


			//反転
			targetObj = !gradeUpMode ? detailObj : gradeUpObj;
			targetAnimatorGroup = !gradeUpMode ? detailAnimatorGroup : gradeUpAnimatorGroup;

			//始める
			targetObj.SetActive( true );

			yield return WaitAnimation( targetAnimatorGroup, true );


			// Entering registers the toggle with HeaderControl and sets one title; leaving only
			// sets the other title.
			if (gradeUpMode) {
				HeaderControl.PushState(SwitchGradeUp);
				HeaderControl.SetTitle( 10121 );
			} else {
				HeaderControl.SetTitle( 10120 );
			}
		}

		GameControl.SetBlockObject(null);
		switchModeFunc = null;
	}


	//グレードアップのコストと名前を設定
	private void SetGradeUpData()
	{
		// Every slot is hidden first, so slots from an earlier fill do not linger.
		for (int i=0; i<gradeUpCost.Length; i++) {
			gradeUpCost[i].gameObject.SetActive(false);
		}


		if (targetTank == null) {
			return;
		}


		//戦車昇格のチュートリアル
		StartCoroutine(FeatureTutorialControl.PlayTutorial(901, gameObject, null));


		// levelMax is true when the level reaches the integer read from CommonKeyValue.
		levelMax = targetTank.level >= DBaccessor.DB.Instance.CommonKeyValue.get_value_int(9004);

		string levelTitle = GetMessage(10084);

		//戦車名前
		if (gradeUpTitle != null) {
			gradeUpTitle.text = targetTank.fullName + GetMessage(10083);
		}

		//変更前レベル
		if (beforeTitle != null) {
			beforeTitle.text = levelTitle + targetTank.level;
		}

		//変更後レベル
		if (afterTitle != null) {
			// At max level the after title is blank; otherwise it shows the next level, so level 3
			// gives the level label followed by 4.
			afterTitle.text = 
				levelMax
				? null
				: (levelTitle + (targetTank.level + 1));
		}


		//パーツ情報
		if (beforeDetail != null) {
			beforeDetail.tank = targetTank;
		}

		if (afterDetail != null && !levelMax) {
			Tank afterTank = new Tank(targetTank);
			afterTank.level = afterTank.level + 1;
			afterDetail.tank = afterTank;
		}



		//グレードアップに必要なコイン
		uint upCostCoin = 0;
		Item haveCoin = null;

		if (!levelMax) {
			// Coin cost and the paying item's id are looked up by the current level; haveCoin
			// stays null if the player holds no item with that id.
			upCostCoin = DBaccessor.DB.Instance.TankUpgrade.get_UpgradeCoin( targetTank.level );
			uint costCoinId = DBaccessor.DB.Instance.TankUpgrade.get_UpgradeMaterial( targetTank.level );
			haveCoin = PlayerStatus.current.itemList.Find( (Item item) => {
				return item.info.uid == costCoinId;
			} );
		}

		if (gradeUpCostCoin != null) {
			// A cost of zero leaves the text blank.
			gradeUpCostCoin.text = (upCostCoin > 0) ? upCostCoin.ToString() : null;

			// For example, holding 80 against a cost of 100 colours the text with
			// notEnoughTextColor; holding no item does the same.
			gradeUpCostCoin.color = 
				((haveCoin != null) && (haveCoin.count >= upCostCoin)) 
				? baseTextColor
				: notEnoughTextColor;
		}


		//最大レベル時の表示切り替え
		SetActive( gradeUpMaxDisplay, levelMax );
		SetActive( gradeUpMaxHide, !levelMax );


		//グレードアップに必要なコストアイテムリスト表示
		int needCostCount = 0;
		bool enoughFlag = true;	//素材足りてるかフラグ

		if (!levelMax) {
			if (!targetTank.part.PartList.IsNullOrEmpty() && !gradeUpCost.IsNullOrEmpty()) {
				for (int i=0; i<targetTank.part.PartList.Length; i++) {
					// Stops once every slot is used; parts beyond that are not shown or charged.
					if (gradeUpCost.Length <= needCostCount) {
						break;
					}

					var parts = targetTank.part.PartList[i];
					// Parts without an enhancement material are skipped and do not use a slot.
					if (parts.EnhancementMaterial1 == 0) {
						continue;
					}

					uint itemId = parts.EnhancementMaterial1;
					int materialCount = parts.EnhancementMaterialCount;

					gradeUpCost[needCostCount].gameObject.SetActive(true);
					// itemId is declared inside the loop, so each slot's callback opens the navi
					// dialog for its own material.
					gradeUpCost[needCostCount].SetCostItem( itemId, materialCount, () => {
						ShowNaviDialog( itemId );
					} );

					// A slot whose costItem is still null after SetCostItem marks the materials as
					// not enough.
					if (enoughFlag && gradeUpCost[needCostCount].costItem == null) {
						enoughFlag = false;
					}

					needCostCount++;
				}
			} else {
				// With no parts or no slots, the tank is treated as max level, which disables the
				// button and makes GradeUpTank show the alert.
				levelMax = true;
				enoughFlag = false;
			}
		} else {
			enoughFlag = false;
		}


		if (gradeUpButton != null) {
			bool enoughCoin = (haveCoin != null) && (haveCoin.count >= upCostCoin);
			// Enabled only when below max level, every material slot has a cost item, and the coin
			// item covers the cost.
			gradeUpButton.interactable = !levelMax && enoughFlag && enoughCoin;
		}
		//余りを非表示
		for (int i=needCostCount; i<gradeUpCost.Length; i++) {
			if (gradeUpCost[i] == null) {
				continue;
			}
			gradeUpCost[i].gameObject.SetActive(false);
		}
	}


	private void ShowNaviDialog(uint itemId)
	{
		if (naviDialog == null) {
			return;
		}

		naviDialog.Show( itemId, 0 );
	}


	//─────────────────────────────────
	// ● グレードアップの通信
	//─────────────────────────────────
	private void GradeUpTank()
	{
		//最終GRの場合や、使用アイテム数が０の場合戻る
		if (levelMax) {
			// Shows an alert instead of calling the server when SetGradeUpData judged the tank
			// maxed or without materials.
			ShowAlertDialog( GetMessage(10085), GetMessage(18768) );
			return;
		}


		if (targetTank == null || apiFunc != null || gradeUpCost.IsNullOrEmpty()) {
			return;
		}

		List<NwoItem> costList = new List<NwoItem>();
		for (int i=0; i<gradeUpCost.Length; i++) {
			// Inactive slots are the surplus hidden by SetGradeUpData and are left out of the
			// request.
			if (gradeUpCost[i] == null || !gradeUpCost[i].isActiveAndEnabled) {
				continue;
			}

			// Any active slot without a cost item aborts the whole request.
			if (gradeUpCost[i].costItem == null) {
				return;
			}

			costList.Add( gradeUpCost[i].costItem );
		}

		if (costList.IsNullOrEmpty()) {
			return;
		}


		apiFunc = StartCoroutine( GradeUpTankAPI( costList.ToArray() ) );
	}


	//通信
	//--------------------------------
	private IEnumerator GradeUpTankAPI( NwoItem[] costItem )
	{
		bool success = false;

		//グレードアップ前の情報を掴んでおく
		var prevTank = new Tank(targetTank);

		yield return ApiControl.TankReinforcement( targetTank.id, 
			costItem,  
			(ApiTankReinforcement res) => {
				// success becomes true only if this callback runs.
				success = true;		//レベルアップ成功
			}
		);


		if (success) {
			if (tankLevelUpResult != null) {
				//アップ演出
				tankLevelUpResult.Show(prevTank);
				// Waits until the result display closes before refreshing the screen.
				while (tankLevelUpResult.IsShow()) {
					yield return null;
				}
			}


			//戻り値込み
			SetTankDetail();
			SetGradeUpData();
		}


		//モードを立ち上げているならそれが終わるまで待つ
		while (switchModeFunc != null) {
			yield return null;
		}

		GameControl.SetBlockObject(null);
		apiFunc = null;
	}


	/*
	======================================================================
	┌──────────────────────────────────────
	│	補助関数
	└──────────────────────────────────────
	*/	
	//─────────────────────────────────
	// ● アニメーション待ち。フェードではない
	//─────────────────────────────────
	private IEnumerator WaitAnimation(CompositeAnimatorGroup target, bool fadeIn)
	{
		if (target != null) {
			if (fadeIn) {
				target.FadeIn( false );
			} else {
				target.FadeOut();
			}

			// Polls every frame until the group reports it has stopped playing.
			while (target.isPlaying.Value) {
				yield return null;
			}
		}
	}


	/*
	==================================================
	┌──────────
	│	前のUIに遷移する
	└──────────
	*/
	private void ReturnPrevScene()
	{
		// Clears the block object so the back navigation can run, then sets this object as the
		// block object.
		GameControl.SetBlockObject(null);
		HeaderControl.OnBack();
		GameControl.SetBlockObject(gameObject);
	}

	//配列に文字を渡す
	private void SetTextArray(Text[] target, string setStr)
	{
		if (target.IsNullOrEmpty()) {
			return;
		}

		for (int i=0; i<target.Length; i++) {
			// Null entries are skipped; a null or empty array does nothing.
			if (target[i] == null) {
				continue;
			}
			target[i].text = setStr;
		}
	}


	//配列のアクティブ状態を設定
	private void SetActive(GameObject[] target, bool setActive)
	{
		if (target.IsNullOrEmpty()) {
			return;
		}

		for (int i=0; i<target.Length; i++) {
			// Null entries are skipped; a null or empty array does nothing.
			if (target[i] == null) {
				continue;
			}
			target[i].SetActive(setActive);
		}
	}


	//メッセージ取得
	private string GetMessage(uint id)
	{
		// Id 0 yields null without a message lookup.
		if (id == 0) {
			return null;
		}

		return Message.MessageManager.Instance.GetMessage(id);
	}


} // class TankStatusControl
} // namespace Tiger.OutGame
