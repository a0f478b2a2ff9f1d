/*
 * Plays a chain of home-screen 3D talks. Play starts a loading coroutine that may call the
 * character-touch API, places up to two character models, preloads voice and lip-sync data for
 * every talk in the chain, then fades the blocker in and types the first line. Page feeds first
 * complete a line still being typed, then settle the models' motions and move to the next talk
 * from get_next until the chain reaches ID 0. End plays the level-up animation, clears the models
 * and closes the view. The state field gates entry: Play only from Non, skip and page feed only in
 * Play.
 */
using DBaccessor;
using Message;
using RogoDigital.Lipsync;
using System;
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


namespace Tiger.OutGame
{
	/// <summary>
	///  ホームトーク制御
	/// </summary>
	public class Home3DTalkControl : MonoBehaviour
	{
		/// <summary>
		///  キャラクター位置セット
		/// </summary>
		[Serializable]
		public class CharacterSet
		{
			/// <summary>
			///  キャラクター
			/// </summary>
			public GameObject[] Chara;
		}
		public GameObject		blocker;			///< ブロッカー
		public Button			skipButton;			///< スキップボタン
		public Button			pageFeedButton;		///< ページ送りボタン
		public CharacterSet[]	posSet;				///< 位置セット
		public Text				nameText;			///< 名前テキスト
		public Text				talkText;			///< トークテキスト
		public Color			fadeColor;			///< フェードの色
		[Space]
		public BlockerControl loadBlocker;
		/// <summary>
		/// Hidden before the touch API call and shown again by PlayLevelUpDisplay; when it is null,
		/// the API call and the level-up animation are both left out.
		/// </summary>
		public CharacterLevelUpUIControl levelUpUIControl;

		CompositeAnimatorGroup[] animatorGroup;		///< アニメーターグループ
		uint		talkCharaId;					///< トークキャラクターID
		uint		nowTalkId;						///< 現在のトークID
		float		elapsedTime;					///< 経過時間
		bool		fade;							///< フェード中
		Coroutine	textDisplayCoroutine;			///< テキスト表示コルーチン
		string		talkStr;						///< トーク文字列
		TalkSound			sound;					///< サウンド
		Dictionary<uint, LipSyncData>	lipSyncDataDict;	///< LipSyncDataキャッシュ
		List<TouchActionCharacterControl>	charaList = new List<TouchActionCharacterControl>();	///< 生成キャラリスト
		State				state;					///< ステート
		Coroutine			pageFeedCoroutine;		///< ページ送りコルーチン
		public float		fadeTime = 0.5f;		///< フェード時間
		public float		textWait = 0.1f;		///< 文字表示待ち時間
		Coroutine			endCoroutine;			///< エンドコールーチン
		IDisposable			levelUpFunc;			///< Rankアップ時の処理を行うコルーチン実行中のIDisposable
		Character			charaBuff;				///< 経験値増加前のキャラデータバックアップ
		int					rankBuff;				///< 経験値増加前のキャラランク
		int					expBuff;				///< 経験値増加前のキャラ経験値

		/// <summary>
		///  再生中
		/// </summary>
		/// <returns>再生ならtrue</returns>
		public bool IsPlaying()
		{
			// Any state but Non counts as playing, including Start while assets are still loading.
			return state != State.Non;
		}

		/// <summary>
		///  開始
		/// </summary>
		void Start()
		{
			if (skipButton != null)
			{
				// The listeners are added once here; OnSkip and OnPageFeed check the state
				// themselves, so taps outside a talk do nothing.
				skipButton.onClick.AddListener(OnSkip);
			}
			if (pageFeedButton != null)
			{
				pageFeedButton.onClick.AddListener(OnPageFeed);
			}
		}

		/// <summary>
		///  ブロッカーの初期化
		/// </summary>
		IEnumerator BlockerSetup()
		{
			yield return null;	// BlockerControlがStartメソッドによってインスタンスを取得できるのを待つ(Awakeのタイミングによっては取得できないため)
			this.SetBlockerActive(false);
		}

		/// <summary>
		///  更新
		/// </summary>
		void Update()
		{
			// Any open dialog ends the talk; OnSkip ignores the call unless the state is Play, so
			// this is harmless every frame while idle or loading.
			if (DialogControl.exist)
			{
				this.OnSkip();
			}
		}

		/// <summary>
		///  一定時間ごとに呼び出す
		/// </summary>
		void FixedUpdate()
		{
			if (fade)
			{
				// In FixedUpdate, Time.deltaTime gives the fixed step, so the fade clock advances
				// per physics step rather than per rendered frame.
				elapsedTime += Time.deltaTime;
			}
		}
		/// <summary>
		///  フェード
		/// </summary>
		/// <param name="start">開始値</param>
		/// <param name="end">終了値</param>
		/// <param name="next">フェード終了後のステート</param>
		/// <param name="endFunc">終了時処理</param>
		/// <returns>IEnumerator</returns>
		IEnumerator Fade(float start, float end, State next, FadeEndFunc endFunc)
		{
			// elapsedTime is shared with FixedUpdate, which only adds to it while fade is true.
			elapsedTime = 0.0f;
			fade = true;

			while (true)
			{
				// Linear blend clamped to 0..1; with fadeTime 0.5, a fade from 1 to 0 at
				// elapsedTime 0.25 gives 1 + (0 - 1) * 0.5 = 0.5.
				float rate = start + (end - start) * (elapsedTime / fadeTime);
				rate = rate > 0 ? rate : 0;
				rate = rate < 1 ? rate : 1;
				this.SetBlockerAlpha(rate);

				if (fadeTime <= elapsedTime)
				{
					// The last step snaps to the exact end value, since elapsedTime usually
					// overshoots fadeTime.
					this.SetBlockerAlpha(end);
					break;
				}
				yield return null;
			}
			fade = false;
			// The state changes before endFunc runs, so FadeInEnd already sees Play, and
			// FadeOutEnd sets Non again itself.
			state = next;
			endFunc();
		}

		/// <summary>
		///  フェードイン終了
		/// </summary>
		void FadeInEnd()
		{
			if (charaList.IsNullOrEmpty<TouchActionCharacterControl>()) return;
			for (int i = 0; i < this.charaList.Count; i++)
			{
				if (this.charaList[i] != null)
				{
					this.charaList[i].gameObject.SetActive(true);
				}
			}
			// Registers OnSkip with the header so its back action can close the talk; End removes
			// it with RemoveState.
			HeaderControl.PushState(this.OnSkip);
			GameControl.SetBlockObject(null);
		}

		/// <summary>
		///  フェードアウト終了
		/// </summary>
		void FadeOutEnd()
		{
			this.state = State.Non;
			this.endCoroutine = null;
			// Deactivating the object ends the talk; the next Play reactivates it only after
			// loading is done.
			this.gameObject.SetActive(false);
			this.SetBlockerActive(false);
			GameControl.SetBlockObject(null);
		}
		/// <summary>
		///  キャラクタークリア
		/// </summary>
		void ClearChara()
		{
			if (charaList.IsNullOrEmpty<TouchActionCharacterControl>()) return;
			for (int i = 0; i < this.charaList.Count; i++)
			{
				if (this.charaList[i] == null) return;
				this.charaList[i].gameObject.SetActive(false);
				// Each model is hidden and asked to delete its character before the list is
				// emptied.
				this.charaList[i].DeleteChara();
			}
			this.charaList.Clear();
		}

		/// <summary>
		///  再生
		/// </summary>
		/// <param name="setCharaId">キャラクターID</param>
		/// <param name="setTalkId">トークID</param>
		/// <param name="setTalkPlace">トークの場所</param>
		/// <param name="apiEndFunc">API処理が終了した時に呼ばれるデリゲート(渡さなくてもOK)</param>
		public void Play(uint setCharaId, uint setTalkId, uint setTalkPlace, OnAPIEndFunc apiEndFunc = null)
		{
			// Rejects a new talk while one is running, for character ID 0, or while GameControl
			// blocks this object.
			if (this.state != State.Non || setCharaId == 0 || GameControl.IsBlocked(this.gameObject))
			{
				return;
			}
			this.talkCharaId = setCharaId;
			// The state is set before the coroutine starts, so a second Play in the same frame is
			// rejected.
			this.state = State.Start;
			// Runs through Observable.FromCoroutine rather than this.StartCoroutine; the
			// subscription is tied to this component by AddTo.
			Observable.FromCoroutine(_ => Start(setTalkId, setTalkPlace, apiEndFunc)).Subscribe().AddTo(this);
		}


		/// <summary>
		///  起動
		/// </summary>
		IEnumerator Start(uint setTalkId, uint setTalkPlace, OnAPIEndFunc apiEndFunc)
		{
			// An unknown talk ID puts the state back to Non so later Play calls are accepted.
			if (!DB.Instance.TalkHome3DInfo.HasUIDRecord(setTalkId))
			{
				this.state = State.Non;
				yield break;
			}

			this.nowTalkId = setTalkId;

			if (this.nameText != null)
			{
				this.nameText.text = null;
			}
			if (this.talkText != null)
			{
				this.talkText.text = null;
			}
			if (this.sound == null)
			{
				// The TalkSound component is added once and reused by every later talk.
				this.sound = this.gameObject.AddComponent<TalkSound>();
			}
			if (loadBlocker)
			{
				loadBlocker.Show(null);
			}

			// rankBuff and expBuff keep the rank and experience read before the touch API call;
			// PlayLevelUpDisplay passes them together with charaBuff's Rank and Exp as read when
			// the talk ends.
			this.charaBuff = PlayerStatus.current.characterList.Find(chara => chara.info.uid == talkCharaId); // キャラデータバックアップ
			if (charaBuff != null && levelUpUIControl != null) {
				levelUpUIControl.gameObject.SetActive(false);
				if (!PlayerStatus.current.characterList.IsNullOrEmpty()) {
					this.rankBuff = charaBuff.Rank;
					this.expBuff = charaBuff.Exp;
					bool endApi = false;
					yield return Observable.FromCoroutine(_ => ApiControl.CharacterTouch(talkCharaId, setTalkPlace, (res) => {
						if (apiEndFunc != null) {
							// apiEndFunc runs inside the response callback, before the flag is
							// set.
							apiEndFunc();
						}
						endApi = true;
					})).Subscribe(_ => endApi = true).AddTo(this);
					// The yield above only waits for the subscription object, so this loop is what
					// holds the talk until the request ends, refused or not.
					while (!endApi) {
						yield return null;
					}
				}
			}

			if (loadBlocker)
			{
				loadBlocker.Hide();
			}
			// Only a talk still in Start goes on to build the scene; any other state is put back
			// to Non.
			if (state == State.Start)
			{
				// Models are placed before the voice load so their loading overlaps it, and
				// WaitLoad3DChara then waits for both.
				this.SetChara(setTalkId);
				this.SetBlockerActive(true);
				this.SetBlockerAlpha(0);
				if (loadBlocker)
				{
					loadBlocker.Show(null);
				}

				{
					bool loadEnd = false;
					// Voice and lip-sync assets for the whole chain load first, then the 3D
					// models; each block waits on its own flag.
					yield return Observable.FromCoroutine(_ => this.SetVoice(setTalkId)).Subscribe(_ => loadEnd = true).AddTo(this);
					while (!loadEnd)
					{
						yield return null;
					}
				}
				{
					bool loadEnd = false;
					yield return Observable.FromCoroutine(_ => WaitLoad3DChara()).Subscribe(_ => loadEnd = true).AddTo(this);
					while (!loadEnd)
					{
						yield return null;
					}
				}
				// Activated before this.StartCoroutine is used for the fade, since Unity refuses
				// to start a coroutine on an inactive object.
				this.gameObject.SetActive(true);

				if (this.loadBlocker)
				{
					this.loadBlocker.Hide();
				}
				AnimatorGroupFadeIn();
				// The fade runs to its end before the first line starts typing; FadeInEnd then
				// shows the models and registers the header skip.
				yield return this.StartCoroutine(this.Fade(0, 1, State.Play, this.FadeInEnd));
				this.PlayTalkTextDisplay(setTalkId);

			}
			else
			{
				this.state = State.Non;
			}
		}

		void PlayTalkTextDisplay(uint setTalkId)
		{
			if (this.textDisplayCoroutine != null)
			{
				// Only one typing coroutine may write to talkText, so a running one is stopped
				// before the next starts.
				this.StopCoroutine(this.textDisplayCoroutine);
			}
			this.textDisplayCoroutine = this.StartCoroutine(this.TalkTextDisplay(setTalkId));
		}

		IEnumerator WaitLoad3DChara()
		{
			// Waits while any non-null model has not finished loading; an empty list ends the wait
			// at once.
			while (!this.charaList.IsNullOrEmpty() && this.charaList.Exists(a => a != null && !a.IsLoadEnd()))
			{
				yield return null;
			}
		}

		void AnimatorGroupFadeIn()
		{
			if (animatorGroup == null)
			{
				// The child groups are looked up on first use and cached; the fade-in runs just
				// after the object is activated.
				animatorGroup = GetComponentsInChildren<CompositeAnimatorGroup>();
			}
			for (int i = 0; i < animatorGroup.Length; i++)
			{
				animatorGroup[i].FadeIn();
			}
		}
		void AnimatorGroupFadeOut()
		{
			// Null対策のため再取得
			if (animatorGroup == null)
			{
				animatorGroup = GetComponentsInChildren<CompositeAnimatorGroup>();
			}
			for (int i = 0; i < animatorGroup.Length; i++)
			{
				animatorGroup[i].FadeOut();
			}
		}

		void SetChara(uint setTalkId)
		{
			int charaNum = GetTalkCharaNum(setTalkId);
			// Nothing is placed when no slot of the talk names a known character, or when no
			// position sets are assigned.
			if (posSet.IsNullOrEmpty() || charaNum == 0) { return; }
			for (int i = 0; i < posSet.Length; i++)
			{
				// 空で初期化されてた時対策
				if (posSet[i] == null || posSet[i].Chara.Length != charaNum)
				{
					continue;
				}

				// 3Dキャラ生成
				Set3DChara(setTalkId, posSet[i].Chara);
				break;
			}

		}

		int GetTalkCharaNum(uint setTalkId)
		{
			if (!DB.Instance.TalkHome3DInfo.HasUIDRecord(setTalkId))
			{
				return 0;
			}
			int charaNum = 0;
			// キャラクター数取得
			for (int i = 0; i < 2; i++)
			{
				uint charId = DB.Instance.TalkHome3DInfo.get_CharaModel_charaId(setTalkId, i);
				if (DB.Instance.CharacterInfo.HasUIDRecord(charId))
				{
					charaNum++;
				}
			}

			return charaNum;
		}
		void Set3DChara(uint setTalkId, GameObject[] objList)
		{
			for (int count = 0; count < objList.Length; count++)
			{
				// 上限越えたらBreak
				int charaNum = 2;
				if (count >= charaNum)
				{
					break;
				}
				// 立ち絵キャラのID取得
				uint charaId = DB.Instance.TalkHome3DInfo.get_CharaModel_charaId(setTalkId, count);

				TouchActionCharacterControl setCharaModel = null;
				if (objList[count] != null)
				{
					setCharaModel = objList[count].GetComponent<TouchActionCharacterControl>();
				}

				//表示するIDのキャラがいない || 表示するキャラが前のトークと同じかだったらやらない
				if (setCharaModel == null || setCharaModel.currentCharaId == charaId)
				{
					continue;
				}

				setCharaModel.SetCharacter(charaId);
				charaList.Add(setCharaModel);
			}
		}
		/// <summary>
		///  ボイス設定
		/// </summary>
		IEnumerator SetVoice(uint setTalkId)
		{
			if (this.sound == null)
			{
				yield break;
			}
			// Old lip-sync data is dropped so the cache holds only this chain's entries.
			sound.ClearLipSyncData();
			uint talkIdBuff = setTalkId;

			// 先にサウンドデータアセットのロードを行う(を全てのトークで回す)
			while (talkIdBuff != 0)
			{
				// 使用するボイスIDを取得
				int setVoiceId = DB.Instance.TalkHome3DInfo.get_voice(talkIdBuff);
				// A voice ID of 0 skips the group lookup, and group 0 skips the sound load.
				int setVoiceGroup = (setVoiceId != 0) ? DB.Instance.SoundVoice.get_group(setVoiceId) : 0;

				// サウンド取得
				if (setVoiceGroup != 0)
				{
					bool loadEnd = false;
					Observable.FromCoroutine(_ => this.sound.SetupGroup(setVoiceGroup)).Subscribe(_ => loadEnd = true).AddTo(this);

					while (!loadEnd)
					{
						yield return null;
					}
				}
				// リップシンク取得
				uint lipSynkId = DB.Instance.TalkHome3DInfo.get_lipSync(talkIdBuff);
				if (lipSynkId != 0)
				{
					bool loadEnd = false;
					Observable.FromCoroutine(_ => this.sound.LoadLipSyncData(lipSynkId)).Subscribe(_ => loadEnd = true).AddTo(this);
					while (!loadEnd)
					{
						yield return null;
					}
				}

				// The loop ends when a talk has no next ID, which GetNextId reports as 0.
				talkIdBuff = this.GetNextId(talkIdBuff);
			}

		}

		void PlayLevelUpDisplay() {
			if (charaBuff != null && levelUpUIControl != null) { // ダミーだった時は消す
				levelUpUIControl.gameObject.SetActive(true);
				if (levelUpFunc != null) {
					levelUpFunc.Dispose();
					levelUpFunc = null;
				}
				// The level-up animation gets the values from before the touch API call and the
				// current Rank and Exp; when it completes, levelUpFunc goes back to null, which
				// End waits for, and the subscription is tied to the TalkSound component.
				levelUpFunc = Observable.FromCoroutine(_ => this.levelUpUIControl.StartAnime(talkCharaId, rankBuff, expBuff, charaBuff.Rank, charaBuff.Exp, true)).Subscribe(_ => levelUpFunc = null).AddTo(sound);
			}
		}

		public void OnSkip()
		{
			// Skipping is only possible once the fade-in has finished and the state is Play.
			if (this.state != State.Play)
			{
				return;
			}
			// Setting Skip before starting End makes End close without a fade-out.
			this.state = State.Skip;
			// If End is already running or the object is inactive, only the state changes.
			if (this.endCoroutine != null || !this.gameObject.activeSelf)
			{
				return;
			}
			this.endCoroutine = this.StartCoroutine(this.End());
		}
		public void OnPageFeed()
		{
			// Taps are ignored during a fade and outside Play.
			if (this.state != State.Play || this.fade)
			{
				return;
			}
			// A first tap while the line is still typing shows the full name and text at once;
			// only a tap after typing has finished moves on to the next talk.
			if (this.textDisplayCoroutine != null)
			{
				this.StopCoroutine(this.textDisplayCoroutine);
				this.textDisplayCoroutine = null;
				if (this.nameText != null)
				{
					uint chara = DB.Instance.TalkHome3DInfo.get_chara(nowTalkId);
					this.nameText.text = GatDisplayName(chara, nowTalkId);
				}
				if (this.talkText != null)
				{
					this.talkText.text = this.GetTalkText(nowTalkId);
				}
			}
			else
			{
				if (this.pageFeedCoroutine == null)
				{
					// pageFeedCoroutine guards against overlapping advances; it is cleared at the
					// end of OnPageFeedCoroutine and by End.
					this.pageFeedCoroutine = this.StartCoroutine(this.OnPageFeedCoroutine());
				}
			}
		}

		IEnumerator OnPageFeedCoroutine()
		{
			if (DB.Instance.TalkHome3DInfo.HasUIDRecord(nowTalkId))
			{
				if (this.sound != null)
				{
					sound.StopVoice();
				}

				uint charaId = DB.Instance.TalkHome3DInfo.get_chara(nowTalkId);
				bool doLipSync = DB.Instance.ResourceFiles.HasUIDRecord(DB.Instance.TalkHome3DInfo.get_lipSync(nowTalkId));
				int endCount = 0;

				for (int i = 0; i < 2; i++)
				{
					// Both model slots are settled in parallel, and each CharaMotionSkip raises
					// endCount once when done, so the wait ends at 2.
					StartCoroutine(CharaMotionSkip(i, doLipSync, charaId, () => endCount++));
				}
				while (endCount < 2)
				{
					yield return null;
				}
			}

			// Advancing happens after the motions settle; a next ID of 0 ends the talk while the
			// component is active.
			this.nowTalkId = this.GetNextId(this.nowTalkId);

			if (this.nowTalkId == 0 && this.isActiveAndEnabled)
			{
				if (this.endCoroutine == null)
				{
					this.endCoroutine = this.StartCoroutine(this.End());
				}
			}
			else
			{
				// The next talk may change characters, so the models are placed again before
				// typing restarts.
				this.SetChara(this.nowTalkId);
				this.PlayTalkTextDisplay(this.nowTalkId);
			}
			this.pageFeedCoroutine = null;
		}
		IEnumerator CharaMotionSkip(int index, bool doLipSync, uint lipSyncCharaId, Action endFunc)
		{
			// This local charaBuff hides the field of the same name; it is the model in slot index
			// of the current talk.
			TouchActionCharacterControl charaBuff = GetChara(DB.Instance.TalkHome3DInfo.get_CharaModel_charaId(nowTalkId, index));
			// Only a model still playing an action needs settling; otherwise endFunc is called at
			// once.
			if (charaBuff != null && charaBuff.IsPlayAction())
			{
				// 置き換えトークを探す
				TouchActionCharacterControl.TriggerData FirstLineStartTrigger = GetFirstLineStartTrigger(nowTalkId, index);
				TouchActionCharacterControl.TriggerData FirstLineMiddleTrigger = GetFirstLineMiddleTrigger(nowTalkId, index);
				TouchActionCharacterControl.TriggerData SecondLineStartTrigger = GetSecondLineStartTrigger(nowTalkId, index);
				TouchActionCharacterControl.TriggerData SecondLineMiddleTrigger = GetSecondLineMiddleTrigger(nowTalkId, index);
				//キャラモーションの停止
				if (!doLipSync || lipSyncCharaId != charaBuff.currentCharaId)
				{
					charaBuff.CanselActionCoroutine();
					TouchActionCharacterControl.TriggerData trigger = new TouchActionCharacterControl.TriggerData();
					GetExistTriger(trigger, FirstLineStartTrigger);
					GetExistTriger(trigger, FirstLineMiddleTrigger);
					GetExistTriger(trigger, SecondLineStartTrigger);
					GetExistTriger(trigger, SecondLineMiddleTrigger);

					// それぞれ一つでも取れてたらモーション停止
					if (!trigger.IsEnpty)
					{
						// Animations are reset only when at least one trigger part was found, so a
						// talk without triggers leaves the pose as it is.
						charaBuff.ResetAnimeAll();
						charaBuff.SetTalkTrigger(trigger);
					}
				}
				// リップシンクだった場合はリップシンク優先
				charaBuff.SetDynamicBoneEnabled(false);
				yield return null;
				SetCharaAnimationSpeed(charaBuff, 100000);
				yield return null;
				SetCharaAnimationSpeed(charaBuff, 1);
				charaBuff.SetDynamicBoneEnabled(true);
			}

			endFunc();
		}

		void SetCharaAnimationSpeed(CharacterControl target, float setSpeed)
		{
			if (target == null)
			{
				return;
			}
			// Body, head and hair each have their own Animator; a missing object or Animator is
			// skipped.
			SetAnimatorSpeed(target.bodyObject, setSpeed);
			SetAnimatorSpeed(target.headObject, setSpeed);
			SetAnimatorSpeed(target.hairObject, setSpeed);
		}
		void SetAnimatorSpeed(GameObject target, float setSpeed)
		{
			if (target == null)
			{
				return;
			}
			Animator ani = target.GetComponent<Animator>();
			if (ani == null)
			{
				return;
			}
			ani.speed = setSpeed;
		}


		void GetExistTriger(TouchActionCharacterControl.TriggerData target, TouchActionCharacterControl.TriggerData setData)
		{
			if (target == null || setData == null)
			{
				return;
			}
			// Later data overwrites earlier parts only where it is non-empty; a first-line start
			// with body A followed by a second-line middle with head B gives body A and head B;
			// waitTime is not copied.
			if (!setData.body.IsNullOrEmpty())
			{
				target.body = setData.body;
			}
			if (!setData.head.IsNullOrEmpty())
			{
				target.head = setData.head;
			}
			if (!setData.hair.IsNullOrEmpty())
			{
				target.hair = setData.hair;
			}
		}

		IEnumerator End()
		{
			// A page feed in progress is stopped so it cannot start another talk or call End
			// again.
			if (this.pageFeedCoroutine != null)
			{
				this.StopCoroutine(this.pageFeedCoroutine);
				this.pageFeedCoroutine = null;
			}

			HeaderControl.RemoveState(this.OnSkip);
			// The block object is set to this talk while it closes, and FadeOutEnd sets it back to
			// null.
			GameControl.SetBlockObject(this.gameObject);

			this.AnimatorGroupFadeOut();
			if (this.sound != null)
			{
				this.sound.End();
			}
			// Starts the level-up animation before waiting for it below; when no animation is
			// started, levelUpFunc stays null and the wait ends at once.
			this.PlayLevelUpDisplay();

			if (levelUpUIControl != null) { // Null対策
				levelUpUIControl.levelUpParallelDisplayStop = false; // 何処かからTrueの状態で抜けてくること多発による対処
				while (levelUpFunc != null) { // コルーチンがこの値をnull化するまで待つ。
					yield return null; // コルーチンはスキップできないようなので、Null化を待つことにした。
				}

				this.levelUpUIControl.Hide();
				this.levelUpUIControl.gameObject.SetActive(false);
			}

			this.ClearChara();
			// A skipped talk or an inactive object closes without a fade-out, a frame later, so that
			// endCoroutine is stored before FadeOutEnd clears it.
			if (this.state != State.Skip && this.gameObject.activeSelf)
			{
				// The fade-out is started without waiting for it, so End finishes while it runs;
				// endCoroutine stays set until FadeOutEnd, which keeps OnSkip and page feeds from
				// starting End again.
				this.StartCoroutine(this.Fade(1, 0, State.Non, this.FadeOutEnd));
			}
			else
			{
				yield return null;
				this.FadeOutEnd();
			}
		}

		void SetBlockerActive(bool active)
		{
			if (this.blocker != null)
			{
				this.blocker.SetActive(active);
			}
		}
		void SetBlockerAlpha(float rate)
		{
			RawImage image = blocker != null ? this.blocker.GetComponent<RawImage>() : null;
			if (image != null)
			{
				// The whole color, alpha included, is scaled by rate; fadeColor (0,0,0,1) at rate
				// 0.5 gives (0,0,0,0.5).
				image.color = this.fadeColor * rate;
			}
		}

		/// <summary>
		///  トークテキスト表示
		/// </summary>
		IEnumerator TalkTextDisplay(uint setTalkId)
		{
			// Without a talk ID or text fields, nothing is typed, and textDisplayCoroutine is left
			// set.
			if (setTalkId == 0 || nameText == null || talkText == null) { yield break; }

			this.talkStr = this.GetTalkText(setTalkId) ?? string.Empty;
			// Typing waits for the models to load and for the actions, including any lip-sync
			// start, and the voice starts just before the first character appears.
			yield return this.StartCoroutine(this.WaitLoad3DChara());
			yield return this.StartCoroutine(PlayActin(setTalkId));
			PlayVoice(setTalkId);

			uint charaId = DB.Instance.TalkHome3DInfo.get_chara(setTalkId);

			this.nameText.text = GatDisplayName(charaId, setTalkId);
			this.talkText.text = null;
			int displayTextPos = 0;
			// One more character is shown per textWait seconds; with textWait 0.1, a
			// five-character line takes about 0.5 seconds.
			while (displayTextPos < talkStr.Length)
			{
				displayTextPos++;
				this.talkText.text = talkStr.Substring(0, displayTextPos);
				yield return new WaitForSeconds(textWait);
			}
			// Clearing this marks the line as complete, so the next page-feed tap advances instead
			// of completing the text.
			this.textDisplayCoroutine = null;
		}

		void PlayVoice(uint setTalkId)
		{
			if (setTalkId == 0 || this.sound == null) { return; }

			int voiceId = DB.Instance.TalkHome3DInfo.get_voice(setTalkId);
			int voiceSheetId = DB.Instance.SoundVoice.get_group(voiceId);
			// ボイス再生
			int cueId = DB.Instance.SoundVoice.get_cueId(voiceId);
			// A cue ID is used when the voice record has one; otherwise the voice is played by
			// file name from the same group.
			if (cueId != 0)
			{
				this.sound.PlayVoice(voiceSheetId, cueId);
			}
			else
			{
				this.sound.PlayVoice(voiceSheetId, DB.Instance.SoundVoice.get_fileName(voiceId));
			}
		}

		IEnumerator PlayActin(uint setTalkId)
		{
			if (DB.Instance.TalkHome3DInfo.HasUIDRecord(setTalkId))
			{
				uint charaId = DB.Instance.TalkHome3DInfo.get_chara(setTalkId);
				uint lipSynunID = DB.Instance.TalkHome3DInfo.get_lipSync(setTalkId);
				// Lip-sync is used only when the talk's lip-sync ID exists in ResourceFiles.
				bool doLipSync = DB.Instance.ResourceFiles.HasUIDRecord(lipSynunID);

				for (int i = 0; i < 2; i++)
				{
					TouchActionCharacterControl charaBuff = GetChara(DB.Instance.TalkHome3DInfo.get_CharaModel_charaId(setTalkId, i));
					if (charaBuff == null)
					{
						continue;
					}

					// Only the model showing the speaking character lip-syncs, and the loop waits
					// for it; other models get the talk's action triggers.
					if (doLipSync && charaId == charaBuff.currentCharaId)
					{
						yield return this.StartCoroutine(this.PlayLipSync(charaId, lipSynunID));
					}
					else
					{
						PlayTalkAction(setTalkId, i);
					}
				}
			}
		}

		IEnumerator PlayLipSync(uint charaId, uint lipSyncId)
		{
			TouchActionCharacterControl charaBuff = GetChara(charaId);
			if (charaBuff != null)
			{
				// The data comes from the cache filled by SetVoice; if it is missing, a fixed
				// trigger from CharacterAnimatorTrigger is set instead.
				LipSyncData dataBuff = (lipSyncId != 0) ? this.sound.GetLipSyncData(lipSyncId) : null;
				// リップシンク取得
				if (dataBuff != null)
				{
					charaBuff.PlayLipSync(dataBuff);
					// Waits until the model reports that loading has finished.
					while (!charaBuff.IsLoadEnd())
					{
						yield return null;
					}
				}
				else
				{
					charaBuff.SetTriggerAll(DB.Instance.CharacterAnimatorTrigger.get_Trigger(7));
				}

			}
		}
		void PlayTalkAction(uint setTalkId, int index)
		{
			TouchActionCharacterControl charaBuff = GetChara(DB.Instance.TalkHome3DInfo.get_CharaModel_charaId(setTalkId, index));
			if (charaBuff == null)
			{
				return;
			}

			// Non-null triggers are added in order: first-line start, first-line middle,
			// second-line start, second-line middle.
			List<TouchActionCharacterControl.TriggerData> talkTrigger = new List<TouchActionCharacterControl.TriggerData>();
			AddTalkTriger(talkTrigger, GetFirstLineStartTrigger(setTalkId, index));
			AddTalkTriger(talkTrigger, GetFirstLineMiddleTrigger(setTalkId, index));
			AddTalkTriger(talkTrigger, GetSecondLineStartTrigger(setTalkId, index));
			AddTalkTriger(talkTrigger, GetSecondLineMiddleTrigger(setTalkId, index));

			charaBuff.PlayAction(talkTrigger, true);
		}

		void AddTalkTriger(List<TouchActionCharacterControl.TriggerData> targetList, TouchActionCharacterControl.TriggerData setData)
		{
			if (targetList == null || setData == null)
			{
				return;
			}
			targetList.Add(setData);
		}

		TouchActionCharacterControl GetChara(uint charaId)
		{
			// Returns the first listed model showing the given character, or null if none does.
			return this.charaList.IsNullOrEmpty() ?
				 null : this.charaList.Find(a => a != null && a.currentCharaId == charaId);
		}

		/// <summary>
		/// 次に再生するトークIDを取得
		/// </summary>
		uint GetNextId(uint setTalkId)
		{
			if (setTalkId == 0)
			{
				return 0;
			}
			// The talk table links talks into a chain; ID 0 means no next talk.
			return DB.Instance.TalkHome3DInfo.get_next(setTalkId);
		}

		/// <summary>
		/// 表示する名前を取得
		/// </summary>
		string GatDisplayName(uint charId, uint setTalkId)
		{
			// The talk's own name ID takes precedence; 0 falls back to the character's name.
			uint nameId = DB.Instance.TalkHome3DInfo.get_name(setTalkId);
			if (nameId == 0)
			{
				nameId = DB.Instance.CharacterInfo.get_name(charId);
			}
			return GetMessage(nameId);
		}

		/// <summary>
		///  トークテキスト取得
		/// </summary>
		string GetTalkText(uint talkId)
		{
			uint textId = (talkId != 0) ? DB.Instance.TalkHome3DInfo.get_text(talkId) : 0;
			return this.GetMessage(textId);
		}

		/// <summary>
		///  メッセージ取得
		/// </summary>
		string GetMessage(uint id)
		{
			if (id == 0)
			{
				// ID 0 means no message and gives null; TalkTextDisplay turns that into an empty
				// line.
				return null;
			}
			return MessageManager.Instance.GetMessage(id);
		}

		// 第一行開始時トリガー取得
		TouchActionCharacterControl.TriggerData GetFirstLineStartTrigger(uint setTalkId, int index)
		{
			TouchActionCharacterControl.TriggerData trigger = new TouchActionCharacterControl.TriggerData();

			trigger.waitTime = DB.Instance.TalkHome3DInfo.get_CharaModel_firstLineStartTtime(setTalkId, index);
			trigger.body = DB.Instance.TalkHome3DInfo.get_CharaModel_firstLineStartTrigger_Boby(setTalkId, index);
			trigger.head = DB.Instance.TalkHome3DInfo.get_CharaModel_firstLineStartTrigger_Head(setTalkId, index);
			trigger.hair = DB.Instance.TalkHome3DInfo.get_CharaModel_firstLineStartTrigger_Hair(setTalkId, index);

			// A trigger with no body, head or hair part is returned as null so callers skip it;
			// waitTime alone does not keep it.
			return (trigger.body.IsNullOrEmpty() && trigger.head.IsNullOrEmpty() && trigger.hair.IsNullOrEmpty()) ? null : trigger;
		}
		TouchActionCharacterControl.TriggerData GetFirstLineMiddleTrigger(uint setTalkId, int index)
		{
			TouchActionCharacterControl.TriggerData trigger = new TouchActionCharacterControl.TriggerData();

			trigger.waitTime = DB.Instance.TalkHome3DInfo.get_CharaModel_firstLineMiddleTtime(setTalkId, index);
			trigger.body = DB.Instance.TalkHome3DInfo.get_CharaModel_firstLineMiddleTrigger_Boby(setTalkId, index);
			trigger.head = DB.Instance.TalkHome3DInfo.get_CharaModel_firstLineMiddleTrigger_Head(setTalkId, index);
			trigger.hair = DB.Instance.TalkHome3DInfo.get_CharaModel_firstLineMiddleTrigger_Hair(setTalkId, index);

			return (trigger.body.IsNullOrEmpty() && trigger.head.IsNullOrEmpty() && trigger.hair.IsNullOrEmpty()) ? null : trigger;
		}
		TouchActionCharacterControl.TriggerData GetSecondLineStartTrigger(uint setTalkId, int index)
		{
			TouchActionCharacterControl.TriggerData trigger = new TouchActionCharacterControl.TriggerData();

			trigger.waitTime = DB.Instance.TalkHome3DInfo.get_CharaModel_secondLineStartTtime(setTalkId, index);
			trigger.body = DB.Instance.TalkHome3DInfo.get_CharaModel_secondLineStartTrigger_Boby(setTalkId, index);
			trigger.head = DB.Instance.TalkHome3DInfo.get_CharaModel_secondLineStartTrigger_Head(setTalkId, index);
			trigger.hair = DB.Instance.TalkHome3DInfo.get_CharaModel_secondLineStartTrigger_Hair(setTalkId, index);

			return (trigger.body.IsNullOrEmpty() && trigger.head.IsNullOrEmpty() && trigger.hair.IsNullOrEmpty()) ? null : trigger;
		}
		TouchActionCharacterControl.TriggerData GetSecondLineMiddleTrigger(uint setTalkId, int index)
		{
			TouchActionCharacterControl.TriggerData trigger = new TouchActionCharacterControl.TriggerData();

			trigger.waitTime = DB.Instance.TalkHome3DInfo.get_CharaModel_secondLineMiddleTtime(setTalkId, index);
			trigger.body = DB.Instance.TalkHome3DInfo.get_CharaModel_secondLineMiddleTrigger_Boby(setTalkId, index);
			trigger.head = DB.Instance.TalkHome3DInfo.get_CharaModel_secondLineMiddleTrigger_Head(setTalkId, index);
			trigger.hair = DB.Instance.TalkHome3DInfo.get_CharaModel_secondLineMiddleTrigger_Hair(setTalkId, index);

			return (trigger.body.IsNullOrEmpty() && trigger.head.IsNullOrEmpty() && trigger.hair.IsNullOrEmpty()) ? null : trigger;
		}


		/// <summary>
		///	ステート
		/// </summary>
		enum State
		{
			/// <summary>
			/// IsPlaying treats any value other than Non as a running talk; Start covers loading,
			/// Play accepts input, and Skip makes End close without a fade-out.
			/// </summary>
			Non = 0,
			Start,
			Play,
			End,
			Skip,
		}

		/// <summary>
		///	フェード終了
		/// </summary>
		delegate void FadeEndFunc();

		/// <summary>
		///	API終了
		/// </summary>
		public delegate void OnAPIEndFunc();
	}
}
