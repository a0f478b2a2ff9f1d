/*
 * Runs the member-select screen. Start hooks up the arrow buttons and flick input and shows any
 * carried-over background, then Setup loads status, messages and CharacterList, builds team icons
 * and shows the first page. Each page is a school index plus a team index into
 * CharacterList.Instance.sortTeamList, where a team index equal to the school's team count selects
 * the school's own list. A page change slides groupSub in and groupMain out, fills groupSub, waits
 * for both, then swaps the references. A single teamChangeCoroutine handle blocks new changes
 * until the current one ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using Message;

namespace Tiger.OutGame
{
	//============================================================================================================
	// 概要
	// ・メンバーセレクトを制御する
	//============================================================================================================
	public class MemberSelectControl : MonoBehaviour
	{
		//------------------------------------------------------------------------------------------------------
		// 静的変数
		//------------------------------------------------------------------------------------------------------
		// 参照するBGスプライト
		public static Sprite globalBGSprite = null;
		// 選択したチームの学校ID（全キャラ一覧の場合0）
		public static uint globalSchoolUid = 0;
		// 選択したチームのチームID （全キャラ一覧の場合0）
		public static uint globalTeamUid = 0;


		//------------------------------------------------------------------------------------------------------
		// インスペクタ変数
		//------------------------------------------------------------------------------------------------------
		// 画面右ボタン
		public Button rightButton;
		// 画面左ボタン
		public Button leftButton;
		// 所属表記テキスト
		public Text belongingText;
		// メインで表示Only
		public MemberSelectGroup groupMain;
		// サブで表示Only
		public MemberSelectGroup groupSub;
		// 校章アイコン
		public MemberSelectTeamIconControl teamIconControl;
		// フリック入力コンポーネント
		public InputFlick inputFlick;

		// 背景画像
		public Image bgImage;
		// 背景のフェードImage
		public Image bgFadeImage;

		//------------------------------------------------------------------------------------------------------
		// メンバー変数
		//------------------------------------------------------------------------------------------------------
		// 選択している学校ID
		int selectSchoolId = 0;
		// 選択しているチームID
		int selectTeamId = 0;

		// 押された時のコルーチン
		Coroutine teamChangeCoroutine = null;
		// BGロードコルーチン
		Coroutine bgLoadCoroutine = null;

		// 「接続」メッセージ
		string connectingText = null;
		// 「隊」メッセージ
		string teamUnit = null;

		// セットアップ完了
		bool setup = false;


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・選択しているチームを外から設定して、チームの変更を行う
		//------------------------------------------------------------------------------------------------------
		public void SetSelectTeam(uint schoolUid, uint teamUid)
		{
			// チーム変更できなかったら終了
			if(IsCanChangeTeam() == false) return;

			CharacterList.SchoolData schoolData = null;
			CharacterList.TeamData   teamData = null;

			// データがnullだったら終了
			if(GetData(schoolUid,teamUid, ref schoolData,ref teamData) == false) return;

			// 外から適用するだけなのでシンプルにデータを保存
			int gotoSchoolId = schoolData.index;
			// A school-wide target is mapped to team index 0.
			int gotoTeamId   = teamData != null ? teamData.index : 0;

			// 押されたタブと現在のタブが違う場合
			if(selectSchoolId != gotoSchoolId || selectTeamId != gotoTeamId)
			{
				// 正しいキャラ表示にする
				teamChangeCoroutine = StartCoroutine(PlayTeamChange(gotoSchoolId,gotoTeamId, IsRighrIn(gotoSchoolId,gotoTeamId)));
			}
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・チーム、スクールのデータを引っ張ってくる
		//------------------------------------------------------------------------------------------------------
		private bool GetData(uint schoolUid, uint teamUid, ref CharacterList.SchoolData out_schoolData , ref CharacterList.TeamData out_teamData)
		{
			// 参照するDataがなかったら抜ける
			if (CharacterList.Instance.GetSchoolData(schoolUid, out out_schoolData) == false) return false;
			// The team lookup's result is not checked. When it yields no team, the school's own
			// character list must exist instead.
			CharacterList.Instance.GetTeamData(out_schoolData.teamDataList, teamUid, out out_teamData);

			// 参照先のキャラリストがなかったらNG
			return (out_schoolData != null) && (out_teamData != null ? out_teamData.charaDataList != null : out_schoolData.charaDataList != null);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・UIのセットアップ
		//------------------------------------------------------------------------------------------------------
		void Start()
		{
			// ボタン入力受付
			if(rightButton != null && leftButton != null)
			{
				// Listeners are added only when both arrow buttons are assigned.
				rightButton.onClick.AddListener(GotoNext);
				leftButton.onClick.AddListener(GotoPrev);
			}

			// 初期化
			if( belongingText != null) belongingText.text = null;

			// フリック受付
			if(inputFlick != null)
			{
				// Flicks pass the same IsCanChangeTeam gate as the arrow buttons.
				inputFlick.AddOnFlickFunc(OnFlick);
			}

			// 引き継いだ情報をセット
			SetBG(globalBGSprite);

			// セットアップ
			StartCoroutine(Setup());
		}


		/// <summary>
		/// Leaving the screen resets the carried-over selection to school and team 0 (the
		/// all-character list), drops the background and unloads the message group loaded in Setup.
		/// </summary>
		private void OnDisable()
		{
			globalBGSprite = null;
			globalSchoolUid = 0;
			globalTeamUid = 0;
			MessageManager.Instance.UnloadGroup(DBaccessor.MESSAGEGROUP.Defs.CharacterProfile);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・セットアップ
		//------------------------------------------------------------------------------------------------------
		private IEnumerator Setup()
		{
			// セットアップしていない
			setup = false;

			// ロード中だったら、ロード終了するまで待つ
			while (GameControl.IsLoading())
			{
				yield return null;
			}

			// ヘッダーにシーン名指示
			HeaderControl.SetTitle(15098);

			// ステータスのロード
			yield return PlayerStatus.current.LoadData();
			// This message group stays loaded until OnDisable unloads it.
			yield return MessageManager.Instance.LoadGroup(DBaccessor.MESSAGEGROUP.Defs.CharacterProfile);

			// UI変換してあるテキスト
			connectingText = MessageManager.Instance.GetMessage(669);
			// Cached once here; SetGroupName joins the school name, connectingText, team name and
			// teamUnit.
			teamUnit       = MessageManager.Instance.GetMessage(670);

			// キャラリストのセットアップ
			bool charaListSetup = false;
			// CharacterList.Setup is a coroutine, so it is wrapped in an observable and a flag is
			// polled until it finishes; AddTo ties the subscription to this component.
			Observable.FromCoroutine(_ => CharacterList.Instance.Setup(this.gameObject))
				.Subscribe(_ => charaListSetup = true)
				.AddTo(this);
			while (!charaListSetup) yield return null;

			// メンバー選択UI要素のセットアップ
			yield return StartCoroutine(SetupGroupIcon());

			// 前シーンからの引継ぎに基づきインデックスをセット
			ReflectGlobalSetTeam();

			// 最初のチーム表示
			teamChangeCoroutine = StartCoroutine(PlayTeamChange(selectSchoolId, selectTeamId, true));

			// セットアップ完了
			setup = true;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・学校とチームのアイコン設定を行う
		//------------------------------------------------------------------------------------------------------
		private IEnumerator SetupGroupIcon()
		{
			// 必要な情報がなかったら終わりー
			if(teamIconControl == null || CharacterList.Instance.sortTeamList == null) yield break;

			// 学校配列
			List<CharacterList.SchoolData> schoolDataList = CharacterList.Instance.sortTeamList;

			// 「在籍」「チーム未所持」「新入生」にセットするUID配列を作る
			var setTeamIconDataList = new List<MemberSelectTeamIconControl.SetTeamIconData>();
			// For each school, its team entries are added first, then one entry with teamUid left
			// at 0 if the school has its own list, matching the page order GotoNext walks.
			for(int loopSchool = 0; loopSchool < schoolDataList.Count; loopSchool++)
			{
				// 学校のアイコンUI要素を設定
				SetupTemeIcon(schoolDataList[loopSchool], setTeamIconDataList);

				// 存在したらチーム表示もセットアップ
				if(schoolDataList[loopSchool].charaDataList != null)
				{
					var data = new MemberSelectTeamIconControl.SetTeamIconData();
					data.schoolUid = schoolDataList[loopSchool].uid;
					// The school entry's badge reflects only the school-wide list.
					data.newFlag   = ExistNewChara(schoolDataList[loopSchool].charaDataList);
					setTeamIconDataList.Add(data);
				}
			}

			// 学校とチームのアイコンを確定させる
			yield return StartCoroutine(teamIconControl.SetupIconArray(setTeamIconDataList));
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・学校とチームのアイコン設定に追加で設定する
		//------------------------------------------------------------------------------------------------------
		private void SetupTemeIcon(CharacterList.SchoolData schoolData, List<MemberSelectTeamIconControl.SetTeamIconData> teamIconDataList)
		{
			// ゴミデータが入っていたら終わる
			if(schoolData == null || schoolData.teamDataList == null || teamIconDataList == null) return;

			// チーム配列がなかったら終わる
			List<CharacterList.TeamData> teamDataList = schoolData.teamDataList;
			for(int loopTeam = 0; loopTeam < teamDataList.Count; loopTeam++)
			{
				// キャラ情報がなかったら飛ばす
				if(teamDataList[loopTeam].charaDataList == null) continue;

				// Only teams that have a character list get an icon entry.
				var data = new MemberSelectTeamIconControl.SetTeamIconData();
				data.schoolUid = schoolData.uid;
				data.teamUid   = teamDataList[loopTeam].uid;
				data.newFlag   = ExistNewChara(teamDataList[loopTeam].charaDataList);
				teamIconDataList.Add(data);
			}
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・Newキャラがいるか
		//------------------------------------------------------------------------------------------------------
		private bool ExistNewChara(List<CharacterList.CharaData> charaList)
		{
			// A list counts as new when at least one entry has newCostumeHave set; null lists and
			// null entries count as not new.
			if(charaList != null) {
				for(int loopChara = 0; loopChara < charaList.Count; loopChara++)
				{
					if(charaList[loopChara] != null && charaList[loopChara].newCostumeHave) return true;
				}
			}
			return false;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・UIDからメンバーリストのスクールデータを引っ張ってくる
		//------------------------------------------------------------------------------------------------------
		private bool GetSchoolData(uint uid, ref CharacterList.SchoolData out_data)
		{
			// Forwards to CharacterList.Instance.
			return CharacterList.Instance.GetSchoolData(uid, out out_data);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・効率のチームデータを引っ張ってくる
		//------------------------------------------------------------------------------------------------------
		private bool GetTeamData(List<CharacterList.TeamData> teamList, uint uid, ref CharacterList.TeamData out_data)
		{
			return CharacterList.Instance.GetTeamData(teamList, uid, out out_data);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・チーム変更り可能か
		//------------------------------------------------------------------------------------------------------
		private bool IsCanChangeTeam()
		{
			// Three gates must all pass: Setup has finished, at least one school exists, and no
			// page change is running. PlayTeamChange clears the handle at its end.
			return setup == true && CharacterList.Instance.sortTeamList.IsNullOrEmpty() == false && teamChangeCoroutine == null;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・視聴するキャラを右のものに変更する
		//------------------------------------------------------------------------------------------------------
		void GotoNext()
		{
			if(IsCanChangeTeam() == false) return;

			// 受け渡したいインデックスが読み込み可能か確認しつつ、空のデータだったら飛ばす
			int gotoSchoolId = selectSchoolId;
			// Steps one team to the right; AdjustNextId rolls over to the next school when that
			// passes the school's last page.
			int gotoTeamId   = selectTeamId + 1;
			AdjustNextId(ref gotoSchoolId, ref gotoTeamId);
			// 表示しているインデックスを更新
			teamChangeCoroutine = StartCoroutine(PlayTeamChange(gotoSchoolId, gotoTeamId, true));
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・視聴するキャラを左のものに変更する
		//------------------------------------------------------------------------------------------------------
		void GotoPrev()
		{
			if(IsCanChangeTeam() == false) return;

			// 受け渡したいインデックスが読み込み可能か確認しつつ、空のデータだったら飛ばす
			int gotoSchoolId = selectSchoolId;
			// Steps one team to the left; AdjustPrevId rolls back to the previous school's last
			// page when this drops below 0.
			int gotoTeamId   = selectTeamId-1;
			AdjustPrevId(ref gotoSchoolId, ref gotoTeamId);
			// 表示しているインデックスを更新
			teamChangeCoroutine = StartCoroutine(PlayTeamChange(gotoSchoolId, gotoTeamId, false));
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・訪問先が空の場合、次にキャラ表示があるページまで飛ぶ
		//------------------------------------------------------------------------------------------------------
		private void AdjustNextId(ref int schoolId, ref int teamId)
		{
			// 学校データが不足していたら、nullチェックを行いつつ、
			// チームリスト、キャラリストの両方がnull、
			// もしくはどちらかがnullの場合

			if (!CharacterList.Instance.sortTeamList.IsNullOrEmpty()
				&& CharacterList.Instance.sortTeamList.Count > schoolId)
			{
				CharacterList.SchoolData schoolData = CharacterList.Instance.sortTeamList[schoolId];
				// A school with its own list has pages 0..Count, where Count is the school page;
				// one without has pages 0..Count-1. With 3 teams plus a school list, teamId 4
				// moves on and 3 does not; with 3 teams and no school list, teamId 3 moves on. A
				// null team list always moves on.
				if (schoolData.teamDataList == null || (schoolData.charaDataList != null ? schoolData.teamDataList.Count < teamId : schoolData.teamDataList.Count <= teamId))
				{
					// 右へ移動
					++schoolId;

					// 最初のチームから表示
					teamId = 0;

					// CharacterList.Instance.sortTeamList数を超えないようにIdを調整
					if (CharacterList.Instance.sortTeamList.Count <= schoolId)
					{
						// Wraps from the last school back to the first.
						schoolId = 0;
					}
				}
			}
		}

		/// <summary>
		/// Mirror of AdjustNextId for leftward moves; only a team index below 0 triggers a school
		/// change.
		/// </summary>
		private void AdjustPrevId(ref int schoolId, ref int teamId)
		{
			// 学校データが不足していたら、nullチェックを行いつつ、

			if (!CharacterList.Instance.sortTeamList.IsNullOrEmpty()
				&& teamId < 0)
			{
				// 左へ移動
				--schoolId;
				// 最後のチームから表示
				teamId = 0;

				// CharacterList.Instance.sortTeamList数を超えないようにIdを調整
				if (schoolId < 0)
				{
					// Wraps from the first school to the last.
					schoolId = CharacterList.Instance.sortTeamList.Count-1;
				}

				if (CharacterList.Instance.sortTeamList[schoolId].teamDataList != null)
				{
					// Lands on that school's last page: 2 teams plus a school list gives 2 (the
					// school page), and 2 teams without one gives 1. A school with a null team
					// list stays at 0.
					teamId = CharacterList.Instance.sortTeamList[schoolId].teamDataList.Count;
					if (CharacterList.Instance.sortTeamList[schoolId].charaDataList == null) --teamId;
				}
			}
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・キャラ表示に表示するキャラクターを算出して変更する
		// 引数
		// schoolId : 表示する学校インデックス
		// teamId   : 表示するチームインデックス
		// righrIn  : 表示を滑らせる方向。true=右
		//------------------------------------------------------------------------------------------------------
		private IEnumerator PlayTeamChange(int schoolId, int teamId, bool righrIn)
		{
			// スライド
			PlayGropSlide(righrIn);
			// The slides are started before groupSub is filled, and SetGroupData runs on the next
			// frame.
			yield return null;

			// スライドを終えるまで待つ
			SetGroupData(schoolId, teamId);
			// Waits for both pages to finish; after this, the page shown is the one just filled.
			while(groupMain.IsSlide() || groupSub.IsSlide())
			{
				yield return null;
			}

			// メイングループを入れ替え
			var groupBuff = groupMain;
			// After the swap, groupMain is the visible page and groupSub is the hidden one the
			// next change fills.
			groupMain = groupSub;
			groupSub  = groupBuff;
			
			// 表示している学校IDとキャラIDを更新
			selectSchoolId = schoolId;
			selectTeamId   = teamId;
			// Clearing the handle last re-enables input only after the indices are updated.
			teamChangeCoroutine = null;
		}
		
		
		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・右から表示するか
		//------------------------------------------------------------------------------------------------------
		private bool IsRighrIn(int schoolId, int teamId)
		{
			// 同じ学校だったら、IDが小さいほうが右
			return (selectSchoolId == schoolId) ? selectTeamId < teamId :
												// 違う学校だったら、IDが小さいほうが右
												  selectSchoolId < schoolId;
		}
		
		
		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・自グループをスライドさせる
		//------------------------------------------------------------------------------------------------------
		private void PlayGropSlide(bool right)
		{
			// true brings the new page in from the right and pushes the current one out to the
			// left; false does the reverse.
			if(right)
			{
				// サブグループを右から表示
				groupSub.PlaySlide(MemberSelectGroup.Slide.In_Right);
				// A hidden main page, such as before the first page is shown, is not slid out.
				if(groupMain.gameObject.activeSelf)
				{
					// メイングループを左へ表示
					groupMain.PlaySlide(MemberSelectGroup.Slide.Out_Left);
				}
			}
			else
			{
				// サブグループを左から表示
				groupSub.PlaySlide(MemberSelectGroup.Slide.In_Left);
				if(groupMain.gameObject.activeSelf)
				{
					// メイングループを右へ表示
					groupMain.PlaySlide(MemberSelectGroup.Slide.Out_Right);
				}
			}
		}
		
		
		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・表示キャラの設定を確定させる
		//------------------------------------------------------------------------------------------------------
		private void SetGroupData(int schoolId, int teamId)
		{
			// 表示するキャラがいなかったら抜ける
			if(CharacterList.Instance.sortTeamList.IsNullOrEmpty() == true) return;

			// 学校取得
			CharacterList.SchoolData schoolData = CharacterList.Instance.sortTeamList[schoolId];

			// チーム取得
			CharacterList.TeamData   teamData = null;
			// A teamId equal to the team count, or past it, leaves teamData null and selects the
			// school's own list.
			if(schoolData.teamDataList != null && schoolData.teamDataList.Count > teamId)
			{
				teamData = schoolData.teamDataList[teamId];
			}

			// チーム名・学校名の表示を更新
			SetGroupName(schoolData, teamData);
			
			// キャラリストからキャラクターの配列を取得
			SetGroupCharaData(schoolData, teamData);
			
			// 校章の選択表示更新
			if(teamIconControl != null) teamIconControl.SetSelectTeamDisplay( schoolData != null ? schoolData.uid : 0,
			                                                                  teamData   != null ? teamData.uid : 0);
			
			// 背景をセット
			if(bgLoadCoroutine != null) StopCoroutine(bgLoadCoroutine);
			// Stopping the previous background load before starting a new one means only the
			// latest page's background is applied.
			bgLoadCoroutine = StartCoroutine(LoadSetBG(schoolData.uid, teamData != null ? teamData.uid : 0));
		}
		

		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・左上の所属表記UIをセットする
		//------------------------------------------------------------------------------------------------------
		private void SetGroupName(CharacterList.SchoolData schoolData, CharacterList.TeamData teamData)
		{
			if(schoolData == null) return;
			
			// 学校名
			belongingText.text  = schoolData.name;
			// Without a team only the school name shows; with one, the text is the school name,
			// connectingText, the team name and teamUnit.
			if(teamData == null) return;
			
			// 「接続」
			belongingText.text += connectingText;
			// チーム名
			belongingText.text += teamData.name;
			// 「隊」
			belongingText.text += teamUnit;
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・渡された各キャラクターをセットする
		//------------------------------------------------------------------------------------------------------
		private void SetGroupCharaData(CharacterList.SchoolData schoolData, CharacterList.TeamData teamData)
		{
			// 生徒会のときはデータなしで問題ない。生徒会以外はNG
			if(schoolData == null) return;

			var charaDataArray = new List<MemberSelectGroup.CharaData>();
			// Uses the team's list on a team page, otherwise the school's list.
			List<CharacterList.CharaData> nowCharaDataList = ((teamData != null) ? teamData.charaDataList : schoolData.charaDataList);

			for(int loopCharaNo = 0; loopCharaNo < nowCharaDataList.Count; loopCharaNo++)
			{
				var charaData = new MemberSelectGroup.CharaData();
				// Every entry keeps its uid, so unowned characters can still show their name.
				charaData.uid = nowCharaDataList[loopCharaNo].uid;
				
				// データが存在したら設定する
				if(nowCharaDataList[loopCharaNo].data != null)
				{
					charaData.data = nowCharaDataList[loopCharaNo].data;
					// Badge state comes from CharacterList, looked up by the owned character's
					// uid.
					charaData.newFlag = CharacterList.IsCharaHaveNew(nowCharaDataList[loopCharaNo].data.info.uid);
				}
				
				charaDataArray.Add(charaData);
			}
			
			// Fills the hidden page that PlayGropSlide is sliding in.
			groupSub.SetCharaGroup(charaDataArray);
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・画面をフリックしたときの処理
		// 引数
		// vec          : フリックされた方向ベクトル
		// startPos     : フリック開始座標
		//------------------------------------------------------------------------------------------------------
		private void OnFlick(Vector2 vec, Vector2 startPos)
		{
			// After the gate, an x below 0 (leftward flick) goes to the next page, and any other
			// x, including 0, goes to the previous one.
			if(IsCanChangeTeam() == false) return;

			// 左方向のフリックは右ページへ移動
			if(vec.x < 0) GotoNext();
			// 右方向のフリックは左ページへ移動
			else GotoPrev();
		}
		
		
		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・背景画像をセットする
		//------------------------------------------------------------------------------------------------------
		private void SetBG(Sprite setSprote)
		{
			// A null sprite leaves the current background in place.
			if(setSprote == null) return;

			if(bgImage != null)
			{
				bgImage.sprite = setSprote;
			}
			if(bgFadeImage != null)
			{
				bgFadeImage.sprite = setSprote;
			}
		}
		
		
		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・背景画像をロードしてセットする
		//------------------------------------------------------------------------------------------------------
		private IEnumerator LoadSetBG(uint schoolUid, uint teamUid)
		{
			// 参照するリソースIDをDBから取得
			uint resId = GetBackgroundResId(schoolUid, teamUid);
			// An id of 0, as for the all-character list, keeps the previous background.
			if(resId == 0) {
				bgLoadCoroutine = null;
				yield break;
			}

			// ロード
			AssetBundles.LoadAssetOperation ab = AssetBundles.AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
			if (ab != null)
			{
				// ロード完了待ち
				yield return new WaitUntil(ab.IsDone);

				// 取得（取得できなかったら背景は保存しない）
				Sprite sprite = ab.GetAsset<Sprite>();
				if (sprite != null)
				{
					// 画像変更
					MemberSelectControl.globalBGSprite = sprite;
					// The sprite is kept in the static field so OnCharaButton can hand it to
					// MemberDetail; it stays there until OnDisable clears it.
					SetBG(globalBGSprite);
				}
			}

			bgLoadCoroutine = null;
		}
		
		
		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・学校、チームの背景リソースIDを取得する
		//------------------------------------------------------------------------------------------------------
		private uint GetBackgroundResId(uint schoolUid, uint teamUid)
		{
			// 全キャラ一覧のときは読まない
			if(schoolUid == 0 && teamUid == 0) return 0;

			// チームがいないとき
			if(teamUid == 0)
			{
				// DBから引っ張ってくる
				return DBaccessor.DB.Instance.SchoolDef.get_backgroundResId((int)schoolUid);
			}
			else
			{
				// DBから引っ張ってくる
				return DBaccessor.DB.Instance.TeamDef.get_backgroundResId((int)teamUid);
			}
		}


		//------------------------------------------------------------------------------------------------------
		// 概要
		// ・前シーンから引き継いだ情報に基づき、表示ページを設定する
		//------------------------------------------------------------------------------------------------------
		private void ReflectGlobalSetTeam()
		{
			// A failed lookup leaves the current selection as it is.
			int index;
			// 学校インデックスが取れなかったら抜ける
			if(CharacterList.Instance.GetSchoolIndex(globalSchoolUid, out index) == false) return;
			// Index of the school in sortTeamList, which the team lookup below then reads.
			selectSchoolId = index;
			
			// テーム配列取得を試みる
			if(CharacterList.Instance.GetTeamIndex(CharacterList.Instance.sortTeamList[selectSchoolId].teamDataList, globalTeamUid, out index) == false) return;
			selectTeamId = index;
		}
	}
}
