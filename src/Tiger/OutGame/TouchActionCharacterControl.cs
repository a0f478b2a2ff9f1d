/*
 * Plays touch and idle reactions on a 3D character: balloon text, voice, lip sync or animator
 * triggers, and an optional camera zoom. Reaction records are built per reaction id from the DB,
 * message, sound and asset bundle managers and cached in actionList. The load runs through a
 * UniRx-wrapped coroutine whose handle, loadActionCoroutine, also serves as the loading flag read
 * by IsLoadEnd. Update starts a random cached action when a touch is pending or the idle timer has
 * expired, FixedUpdate advances that timer and the zoom counter, and PlayActionCoroutine runs the
 * whole sequence. Two animator controller sets captured after model load are swapped around talk
 * actions, and ResetAction or CanselActionCoroutine put the "other" set back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using RogoDigital.Lipsync;
using DBaccessor;
using Sound;
using AssetBundles;
using Message;

namespace Tiger.OutGame
{
	public class TouchActionCharacterControl : Talk3DCharaControl
	{
		#region Define
		/// <summary>
		/// One cached reaction, built only by LoadAction(uint) and found later by id.
		/// </summary>
		public class OnTouchActionData
		{
			public uint id = 0;
			public string messageText = null;
			/// <summary>
			/// -1 or any value up to 0 means no voice, so PlayVoice skips it and the action waits
			/// nonSoundWait instead.
			/// </summary>
			public int voiceId = -1;
			public LipSyncData lipSync = null;
			public uint actionId = 0;
			/// <summary>
			/// Null when the reaction has no talk triggers, which selects the lip sync or
			/// single-trigger path instead of the talk controller.
			/// </summary>
			public List<TriggerData> triggerList = null;
			public TriggerData endTrigger = null;
		}
		#endregion

		private bool _stopTalk = false;
		/// <summary>
		/// Reads true while anything is loading, when the base reports a non-looping motion, or
		/// when a caller set the flag. The setter writes only the flag, and the running coroutines
		/// test _stopTalk directly to end their waits early.
		/// </summary>
		public bool stopTalk
		{
			get { return (IsLoadEnd() == false || IsMotionLoop() == false || _stopTalk == true); }
			set { _stopTalk = value; }
		}

		[Space]
		[SerializeField] private CharaTalkBalloon _talkBalloon = null;

		/// <summary>
		/// Resets any running action first, so the old balloon is hidden and the camera restored,
		/// then hides the new balloon before storing it.
		/// </summary>
		public CharaTalkBalloon talkBalloon { get { return _talkBalloon; } set {
			ResetAction();
				if (value != null)
				value.gameObject.SetActive(false);
			_talkBalloon = value;
		} }

		public Button touchButton = null;

		[Space]
		public bool autoTalk = false;
		/// <summary>
		/// With the defaults the idle wait is picked between 15 and 25 seconds by
		/// StartAutoWaitTalk.
		/// </summary>
		public float autoWaitBaseTime = 15.0f;
		public float autoWaitRandomRange = 10.0f;

		[Space]
		public bool zoomTalk = false;
		public RectTransform zoomBg = null;
		public float zoomSize = 0;
		public Vector3 zoomOffset = new Vector3();
		/// <summary>
		/// When set, the zoom target's y is lowered by GetSizeElevatorShoes, e.g. offset y 1.0 and
		/// 0.05 gives 0.95.
		/// </summary>
		public bool zoomSizeElevatorShoes = false;
		public Vector3 zoomBgScale = Vector3.one;
		/// <summary>
		/// Seconds for each zoom in or out, counted by FixedUpdate.
		/// </summary>
		public float zoomTime = 0.2f;

		[Space]
		public GameObject nowLoading = null;
		public Text actionText = null;

		#region AnimatorTriger
		[Space]
		public string animatorChangeTrigaToEP = "oGame2EPSD";
		public string animatorChangeTrigaAnyStateEPSD = "AnyState_EPSD";
		public string animatorChangeTrigaToOG = "EPSD2oGame";
		#endregion

		[Space]
		public float nonSoundWait = 3.0f;

		#region Define
		/// <summary>
		/// Body and head animators, looked up once in SetupAnimatorSet; either may be null and is
		/// then skipped everywhere.
		/// </summary>
		private class AnimatorSet
		{
			public Animator body = null;
			public Animator head = null;
		}
		private class RuntimeAnimatorSet
		{
			public RuntimeAnimatorController body = null;
			public RuntimeAnimatorController head = null;
		}
		/// <summary>
		/// Layer-0 short name hashes, captured when a talk starts and compared to detect the return
		/// to that state.
		/// </summary>
		private class AnimatorStateHash
		{
			public int body = 0;
			public int head = 0;
		}
		/// <summary>
		/// waitTime is measured from the start of the list, because the playing loops never reset
		/// their timer between entries; waits 0.5 and 2.0 fire at 0.5 s and 2.0 s.
		/// </summary>
		public class TriggerData
		{
			public string body = null;
			public string head = null;
			public string hair = null;
			public float waitTime = 0f;

			/// <summary>
			/// True only when all three part triggers are null or empty; such slots are dropped
			/// when the list is built.
			/// </summary>
			public bool IsEnpty { get { return (body.IsNullOrEmpty() && head.IsNullOrEmpty() && hair.IsNullOrEmpty()); } }
		}
		#endregion
		#region Variable
		private List<OnTouchActionData> actionList = new List<OnTouchActionData>();
		/// <summary>
		/// Non-null while a load runs; the subscription sets it back to null when the load
		/// coroutine completes.
		/// </summary>
		private System.IDisposable loadActionCoroutine = null;
		/// <summary>
		/// While non-null, Update starts nothing, so only one load-and-play or play runs at a time.
		/// </summary>
		private Coroutine actionCoroutine = null;
		private bool touch = false;
		private float autoWaitCount = 0;
		private float autoWaitTime = 0;
		private bool playZoom = false;
		private float zoomBaseSize = 0;
		private Vector3 zoomBaseOffset = new Vector3();
		private Vector3 zoomBaseBgScale = new Vector3();
		private float zoomCount = 0;

		private AnimatorSet animatorSet = null;
		private RuntimeAnimatorSet talkAnimator = null;
		private RuntimeAnimatorSet otherAnimator = null;

		private bool charaTalk = false;
		#endregion
		#region UnityFunction
		/// <summary>
		/// The camera size, position and background scale are captured once here as the zoom-out
		/// targets, so zoomTalk must be set before Start runs.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			if (zoomTalk == true)
			{
				if (mainCamera != null)
				{
					zoomBaseSize = mainCamera.orthographicSize;
					zoomBaseOffset = mainCamera.transform.position;
				}
				if (zoomBg != null)
				{
					zoomBaseBgScale = zoomBg.localScale;
				}
			}
			StartAutoWaitTalk();

			if (talkBalloon != null)
				talkBalloon.gameObject.SetActive(false);
		}
		/// <summary>
		/// A touch made during an action is cleared when that action ends, so it does not queue a
		/// second action.
		/// </summary>
		void Update()
		{
			if (actionCoroutine != null)
				return;
			if (stopTalk == true)
				return;

			if (touch == true ||
				(autoTalk == true && autoWaitCount >= autoWaitTime))
				PlayRandomAction();
		}
		/// <summary>
		/// Time.deltaTime here is the fixed step. While stopTalk reads true neither counter
		/// advances, so the idle wait pauses during loading and a zoom holds its current frame.
		/// </summary>
		void FixedUpdate()
		{
			if (stopTalk == true)
				return;

			if (autoTalk == true)
			{
				if (autoWaitCount < autoWaitTime)
					autoWaitCount += Time.deltaTime;
			}
			if (playZoom == true)
			{
				if (zoomCount < zoomTime)
					zoomCount += Time.deltaTime;
			}
		}
		/// <summary>
		/// Releases the message and voice groups held by the cached actions.
		/// </summary>
		void OnDestroy()
		{
			Unload();
		}
		void OnEnable()
		{
			if (touchButton != null)
				touchButton.onClick.AddListener(CharaTouch);
		}
		/// <summary>
		/// Disabling also cancels the running action and restores camera and animators.
		/// </summary>
		void OnDisable()
		{
			ResetAction();
			if (touchButton != null)
				touchButton.onClick.RemoveListener(CharaTouch);
		}
		#endregion
		#region Function
		/// <summary>
		/// Touches are ignored while anything loads; Update consumes the flag.
		/// </summary>
		private void CharaTouch()
		{
			if (IsLoadEnd() == false)
				return;
			touch = true;
		}

		/// <summary>
		/// Stops voice, lip sync and the action coroutine, restores the "other" controllers and the
		/// base camera values. A pending action load is left running.
		/// </summary>
		public void ResetAction()
		{
			if (talkBalloon != null)
				talkBalloon.gameObject.SetActive(false);

			SoundManager.StopVoice();
			StopLipSync();

			// otherAnimator is null before the model loads, in which case the swap is skipped.
			SetNowRuntimeAnimatorControllerSet(otherAnimator);
			ResetAnimeAll();
			if (actionCoroutine != null)
			{
				StopCoroutine(actionCoroutine);
				actionCoroutine = null;
			}
			touch = false;
			// Restarts the idle count but keeps the previously chosen random duration.
			autoWaitCount = 0;
			zoomCount = 0;

			if (zoomTalk == true)
			{
				if (mainCamera != null)
				{
					mainCamera.orthographicSize = zoomBaseSize;
					mainCamera.transform.position = zoomBaseOffset;
				}
				if (zoomBg != null)
				{
					zoomBg.localScale = zoomBaseBgScale;
				}
			}
		}
		/// <summary>
		/// The id must exist in CharacterReaction. Cached data plays at once; otherwise the
		/// load-then-play coroutine is stored in actionCoroutine, which keeps Update blocked during
		/// the load. setText false keeps the balloon's current text.
		/// </summary>
		public void PlayAction(uint id, bool setText = true)
		{
			if (DB.Instance.CharacterReaction.HasUIDRecord(id) == false)
				return;

			autoWaitCount = 0;
			OnTouchActionData dataBuff = (actionList.IsNullOrEmpty() == false) ? actionList.Find(a=>a.id == id) : null;
			if (dataBuff == null)
				actionCoroutine = StartCoroutine(LoadPlayActionCoroutine(id, setText));
			else
				actionCoroutine = StartCoroutine(PlayActionCoroutine(dataBuff, setText, talkBalloon));
		}
		/// <summary>
		/// Plays only the timed triggers, with no balloon, voice or zoom, and leaves the talk
		/// controller applied when done.
		/// </summary>
		public void PlayAction(List<TriggerData> triggerList, bool setText = true)
		{
			if (triggerList.IsNullOrEmpty() == true)
				return;

			autoWaitCount = 0;
			actionCoroutine = StartCoroutine(PlayTalkActionCoroutine(triggerList));
		}
		/// <summary>
		/// Applies the talk controller and fires one trigger set at once, without waiting for
		/// transitions.
		/// </summary>
		public void SetTalkTrigger(TriggerData triggerList)
		{
			SetNowRuntimeAnimatorControllerSet(talkAnimator);
			ResetAnimeAll();
			SetTriggerAll(triggerList);
		}
		/// <summary>
		/// Works only for actions already in the cache; otherwise the text is left unchanged.
		/// </summary>
		public void SetText(uint id)
		{
			if ((talkBalloon == null) || (talkBalloon.talkText == null))
				return;

			OnTouchActionData dataBuff = actionList.Find(a=>a.id == id);
			if (dataBuff == null)
				return;

			talkBalloon.talkText.text = dataBuff.messageText;
		}
		/// <summary>
		/// Uniform pick among cached entries, so an id loaded twice is twice as likely.
		/// </summary>
		public void PlayRandomAction()
		{
			if (actionList.IsNullOrEmpty() == true)
				return;
			PlayAction(actionList[Random.Range(0, actionList.Count)].id);
		}
		/// <summary>
		/// Covers both the load-then-play phase and playback, but only once a body model exists.
		/// </summary>
		public bool IsPlayAction()
		{
			return (bodyObject != null && actionCoroutine != null);
		}
		/// <summary>
		/// Also aborts a pending action load. Unlike ResetAction it leaves the balloon, voice and
		/// camera as they are.
		/// </summary>
		public void CanselActionCoroutine()
		{
			if (actionCoroutine != null)
			{
				StopCoroutine(actionCoroutine);
				actionCoroutine = null;
			}
			if (loadActionCoroutine != null)
			{
				loadActionCoroutine.Dispose();
				loadActionCoroutine = null;
			}
			SetNowRuntimeAnimatorControllerSet(otherAnimator);
			ResetAnimeAll();
			charaTalk = false;
		}
		public override bool IsLoadEnd()
		{
			return (loadActionCoroutine == null && base.IsLoadEnd());
		}
		public override void StopLoad()
		{
			base.StopLoad();
			StopLoadFunc(ref loadActionCoroutine);
		}
		public override void Clear()
		{
			base.Clear();
			talkAnimator = null;
			otherAnimator = null;
		}
		/// <summary>
		/// SetupAnimatorSet runs before the base load, so it sees the body and head objects that
		/// exist at that point. The controllers present right after the base load are kept as the
		/// talk set. Each override load is awaited by polling animatorControllerLoad before the
		/// next starts, and the result is kept as the other set. The final triggers put the model
		/// into the out-game state.
		/// </summary>
		protected override IEnumerator OnLoadModelCreate()
		{
			SetupAnimatorSet();
			yield return base.OnLoadModelCreate();

			talkAnimator = GetNowRuntimeAnimatorControllerSet();
			LoadAnimatorOverrideController(bodyObject, GetBodyAnimatorControllerResId(), 17000u);
			while (animatorControllerLoad != null)
				yield return null;
			LoadAnimatorOverrideController(headObject, GetHeadAnimatorControllerResId(), 18000u);
			while (animatorControllerLoad != null)
				yield return null;
			otherAnimator = GetNowRuntimeAnimatorControllerSet();

			SetTriggerAll(animatorChangeTrigaAnyStateEPSD);
			SetTriggerAll(animatorChangeTrigaToOG);
		}
		/// <summary>
		/// Any other running action load is stopped first. Waiting on IsLoadEnd also covers base
		/// loads, and the play coroutine replaces this one in actionCoroutine.
		/// </summary>
		private IEnumerator LoadPlayActionCoroutine(uint id, bool setText)
		{
			if (actionList != null)
			{
				StopLoadFunc(ref loadActionCoroutine);
				loadActionCoroutine = Observable.FromCoroutine((_)=>LoadAction(id))
					.Subscribe(_=>loadActionCoroutine = null).AddTo(this);

				while (IsLoadEnd() == false)
					yield return null;

				OnTouchActionData dataBuff = actionList.Find(a=>a.id == id);
				if (dataBuff != null)
					actionCoroutine = StartCoroutine(PlayActionCoroutine(dataBuff, setText, talkBalloon));
			}
		}
		private IEnumerator PlayActionCoroutine(OnTouchActionData data, bool setText, CharaTalkBalloon balloon)
		{
			if ((setText == true) && (balloon != null) && (balloon.talkText != null))
				balloon.talkText.text = data.messageText;

			// A copy, so the elevator adjustment never changes the inspector value.
			Vector3 zoomOffsetBuff = zoomOffset;
			if (zoomSizeElevatorShoes == true)
				zoomOffsetBuff.y -= GetSizeElevatorShoes();

			charaTalk = (data.triggerList.IsNullOrEmpty() == false);
			AnimatorStateHash startAnimatorStateHash = null;
			// Fires ToEP and waits one frame so the transition can begin, then waits for it to
			// finish before applying the talk controller and recording the state to return to.
			if (charaTalk == true)
			{
				SetTriggerAll(animatorChangeTrigaToEP);
				yield return null;
				while (IsInTransition() == true)
					yield return null;

				SetNowRuntimeAnimatorControllerSet(talkAnimator);
				startAnimatorStateHash = GetNowAnimatorStateHash();
			}

			// Not awaited directly; the loop below polls playZoom together with the balloon
			// fade-in, so the voice starts only after both finish.
			StartCoroutine(PlayZoomCoroutine(zoomBaseSize, zoomBaseOffset, zoomBaseBgScale, zoomSize, zoomOffsetBuff, zoomBgScale));
			if (balloon != null)
				balloon.gameObject.SetActive(true);
			PlayAnime(balloon, true);
			yield return null;

			while (IsPlayAnime(balloon) == true || playZoom == true)
				yield return null;

			PlayVoice(data.voiceId);

			if (charaTalk == false)
			{
				// Lip sync takes precedence; the single DB trigger is used only when no lip sync
				// asset was loaded.
				if (data.lipSync != null)
					PlayLipSync(data.lipSync);
				else if (data.actionId != 0)
					SetTriggerAll(GetTrigger(data.actionId));
			}
			else
			{
				float timeCount = 0f;
				for (int i = 0; i < data.triggerList.Count; i++)
				{
					while (_stopTalk == false && timeCount < data.triggerList[i].waitTime)
					{
						yield return null;
						timeCount += Time.deltaTime;
					}
					if (_stopTalk == true)
						break;
					SetTriggerAll(data.triggerList[i]);
				}
			}
			// After a 0.1 s pause, this waits until no voice is playing or _stopTalk is set.
			yield return new WaitForSeconds(0.1f);
			while (_stopTalk == false && SoundManager.IsPlayVoice() == true)
				yield return null;

			// Voiceless actions keep the balloon up for nonSoundWait seconds, 3 by default.
			if (data.voiceId <= 0)
			{
				float waitTime = 0f;
				while (_stopTalk == false && waitTime < nonSoundWait)
				{
					yield return null;
					waitTime += Time.deltaTime;
				}
			}
			// Zoom-out and balloon fade-out start together; both are awaited further down.
			SoundManager.StopVoice();
			StartCoroutine(PlayZoomCoroutine(zoomSize, zoomOffsetBuff, zoomBgScale, zoomBaseSize, zoomBaseOffset, zoomBaseBgScale));
			PlayAnime(balloon, false);

			// After the end trigger, this waits until both animators are back in the recorded
			// start state and not in transition. Only then are the other controllers restored and
			// the return triggers fired. With a null endTrigger, nothing is fired and the wait
			// relies on the animators returning by themselves.
			if (charaTalk == true)
			{
				SetTriggerAll(data.endTrigger);
				yield return null;

				while (IsNowAnimatorState(startAnimatorStateHash) == false || IsInTransition() == true)
					yield return null;
				SetNowRuntimeAnimatorControllerSet(otherAnimator);
				SetTriggerAll(animatorChangeTrigaAnyStateEPSD);
				SetTriggerAll(animatorChangeTrigaToOG);
				yield return null;

				while (IsInTransition() == true)
					yield return null;
				charaTalk = false;
			}

			yield return new WaitForSeconds(0.1f);

			// Hides the balloon only after the fade-out and zoom-out have finished.
			while (IsPlayAnime(balloon) == true || playZoom == true)
				yield return null;

			if (balloon != null)
				balloon.gameObject.SetActive(false);

			// Clearing the handle lets Update start the next action; a new random idle time is
			// drawn.
			actionCoroutine = null;
			touch = false;
			StartAutoWaitTalk();
		}
		/// <summary>
		/// Uses the same timing rule as the talk path above. actionCoroutine is cleared one frame
		/// after the last trigger.
		/// </summary>
		private IEnumerator PlayTalkActionCoroutine(List<TriggerData> triggerList)
		{
			if (triggerList.IsNullOrEmpty() == false)
			{
				SetTriggerAll(animatorChangeTrigaToEP);
				yield return null;
				while (IsInTransition() == true)
					yield return null;

				SetNowRuntimeAnimatorControllerSet(talkAnimator);

				float timeCount = 0f;
				for (int i = 0; i < triggerList.Count; i++)
				{
					while (_stopTalk == false && timeCount < triggerList[i].waitTime)
					{
						yield return null;
						timeCount += Time.deltaTime;
					}
					if (_stopTalk == true)
						break;
					SetTriggerAll(triggerList[i]);
				}
			}
			yield return null;
			actionCoroutine = null;
		}
		/// <summary>
		/// Passing null explicitly selects the character's default touch reactions.
		/// </summary>
		public override void SetCharacter(uint charaId = 0, uint cosBodyId = 0, uint cosHairId = 0, System.Action endAction = null)
		{
			ResetAction();
			SetCharacterWithAction(charaId, cosBodyId, cosHairId, endAction, null);
		}
		public override void SetCardData(uint cardId, System.Action endAction = null)
		{
			uint charaId = 0;
			uint cosBodyId = 0;
			uint cosHairId = 0;

			// Nothing is reset or loaded when the card cannot be resolved.
			if (GetIdByCard(cardId, ref charaId, ref cosBodyId, ref cosHairId) == true)
			{
				ResetAction();
				SetCharacterWithAction(charaId, cosBodyId, cosHairId, endAction, null);
			}
		}
		/// <summary>
		/// Cached actions of the previous character are released first. A null actionArray loads up
		/// to three defaults. Calling this without any action ids passes an empty params array, not
		/// null, so no reactions are loaded.
		/// </summary>
		public void SetCharacterWithAction(uint charaId = 0, uint cosBodyId = 0, uint cosHairId = 0, System.Action endAction = null, params uint[] actionArray)
		{
			Unload();
			base.SetCharacter(charaId, cosBodyId, cosHairId, endAction);

			if (actionArray == null)
				actionArray = GetDefaultTouchActionArray(charaId);
			StopLoadFunc(ref loadActionCoroutine);
			loadActionCoroutine = Observable.FromCoroutine((_)=>LoadAction(actionArray))
				.Subscribe(_=>loadActionCoroutine = null).AddTo(this);
		}
		private string GetTrigger(uint id)
		{
			// Id 0 means no trigger; SetTriggerAll is then given null.
			if (id == 0)
				return null;
			return DB.Instance.CharacterAnimatorTrigger.Trigger(id);
		}

		private void PlayVoice(int voiceId)
		{
			if (voiceId <= 0)
				return;
			SoundManager.PlayVoice(DB.Instance.SoundVoice.group(voiceId), DB.Instance.SoundVoice.fileName(voiceId));
		}

		/// <summary>
		/// Skipped when the balloon is missing or inactive; IsPlayAnime then returns false, so the
		/// fade waits pass at once.
		/// </summary>
		private void PlayAnime(CharaTalkBalloon balloon, bool fadeIn)
		{
			if (balloon == null || balloon.animatorGroup == null || balloon.isActiveAndEnabled == false)
				return;

			if (fadeIn == true)
				balloon.animatorGroup.FadeIn(false);
			else
				balloon.animatorGroup.FadeOut();
		}
		/// <summary>
		/// Stops each non-null animator and moves it to the given position.
		/// </summary>
		private void ResetAnime(CompositeAnimator[] target, float seek = 0f)
		{
			if (target == null || target.Length == 0)
				return;

			for (int i = 0; i < target.Length; i++)
			{
				if (target[i] == null)
					continue;

				target[i].Stop();
				target[i].Seek = seek;
			}
		}
		private bool IsPlayAnime(CharaTalkBalloon balloon)
		{
			if (balloon == null || balloon.animatorGroup == null || balloon.isActiveAndEnabled == false)
				return false;
			return (balloon.animatorGroup.isPlaying.Value);
		}
		/// <summary>
		/// Loads the ids one after another, skipping 0. Duplicates are not filtered, so a repeated
		/// id adds a second cache entry.
		/// </summary>
		private IEnumerator LoadAction(uint[] target)
		{
			if (target != null && target.Length > 0)
			{
				for (int i = 0; i < target.Length; i++)
				{
					if (target[i] == 0)
						continue;

					bool loadEnd = false;
					Observable.FromCoroutine((_)=>LoadAction(target[i]))
						.Subscribe(_=>loadEnd = true).AddTo(this);

					while (loadEnd == false)
						yield return null;
				}
			}
			yield return null;
		}
		/// <summary>
		/// The record is added to actionList only after every part has loaded, so Find never
		/// returns a half-built entry.
		/// </summary>
		private IEnumerator LoadAction(uint id)
		{
			if (actionList != null)
			{
				OnTouchActionData dataBuff = new OnTouchActionData();

				// メッセージ読み込み
				uint textGroup = DB.Instance.CharacterReaction.textGroup(id);
				// The message group is loaded only when not already ready, then polled until ready
				// before the text is read.
				if (textGroup > 0 && MessageManager.Instance.IsReadyGroup((MESSAGEGROUP.Defs)textGroup) == false)
				{
					yield return MessageManager.Instance.LoadGroup((MESSAGEGROUP.Defs)textGroup);
					while (MessageManager.Instance.IsReadyGroup((MESSAGEGROUP.Defs)textGroup) == false)
						yield return null;
				}
				dataBuff.id = id;
				dataBuff.messageText = GetMessage(DB.Instance.CharacterReaction.text(id));

				// 音声IDがある場合は読み込む
				dataBuff.voiceId = DB.Instance.CharacterReaction.voice(id);
				// -1 when there is no voice; a group is loaded only when positive.
				int voiceGroup = (dataBuff.voiceId > 0) ? DB.Instance.SoundVoice.group(dataBuff.voiceId) : -1;
				if (voiceGroup > 0)
				{
					bool loadEnd = false;
					Observable.FromCoroutine((_)=>SoundManager.Load(voiceGroup))
						.Subscribe(_=>loadEnd = true).AddTo(this);

					while (loadEnd == false)
						yield return null;
				}

				// リップシンクを読み込む
				dataBuff.actionId = DB.Instance.CharacterReaction.trigger(id);
				uint lipSyncId = DB.Instance.CharacterReaction.lipSync(id);
				if (lipSyncId != 0)
				{
					bool loadEnd = false;
					Observable.FromCoroutine((_)=>LoadLipSyncData(dataBuff, lipSyncId))
						.Subscribe(_=>loadEnd = true).AddTo(this);

					while (loadEnd == false)
						yield return null;
				}

				// triggerList and endTrigger are read from the DB synchronously.
				dataBuff.triggerList = GetTriggerDataList(id);
				dataBuff.endTrigger = GetEndTrigger(id);

				yield return null;
				actionList.Add(dataBuff);
			}
		}
		/// <summary>
		/// For each cached entry, releases its message group if still ready and its voice group,
		/// then empties the cache.
		/// </summary>
		private void Unload()
		{
			if (actionList.IsNullOrEmpty() == true)
				return;

			for (int i = 0; i < actionList.Count; i++)
			{
				if (actionList[i] == null)
					continue;

				if (actionList[i].id > 0)
				{
					uint textGroup = DB.Instance.CharacterReaction.textGroup(actionList[i].id);
					if (textGroup > 0 && MessageManager.Instance.IsReadyGroup((MESSAGEGROUP.Defs)textGroup) == true)
						MessageManager.Instance.UnloadGroup((MESSAGEGROUP.Defs)textGroup);
				}

				if (actionList[i].voiceId > 0)
				{
					int voiceGroup = DB.Instance.SoundVoice.group(actionList[i].voiceId);
					if (voiceGroup > 0)
						SoundManager.Unload(voiceGroup);
				}
			}
			actionList.Clear();
		}
		/// <summary>
		/// Waits for the bundle operation; lipSync stays null when no asset comes back.
		/// </summary>
		private IEnumerator LoadLipSyncData(OnTouchActionData target, uint resId)
		{
			if (target != null && resId != 0)
			{
				LoadAssetOperation ab = AssetBundleManager.LoadAssetAsync(resId, typeof(LipSyncData));
				if (ab != null)
				{
					yield return new WaitUntil(ab.IsDone);

					LipSyncData lipSyncData = ab.GetAsset<LipSyncData>();
					if (lipSyncData != null)
						target.lipSync = lipSyncData;
				}
			}
		}
		private string GetMessage(uint messageId)
		{
			if (messageId == 0)
				return null;
			return MessageManager.Instance.GetMessage(messageId);
		}
		/// <summary>
		/// Reads three reaction slots and keeps the non-zero ids; charaId 0 returns null.
		/// </summary>
		private uint[] GetDefaultTouchActionArray(uint charaId)
		{
			if (charaId == 0)
				return null;

			List<uint> resultList = new List<uint>();
			for (int i = 0; i < 3; i++)
			{
				uint actionId = DB.Instance.CharacterInfo.touch_reaction(charaId, i);
				if (actionId != 0)
					resultList.Add(actionId);
			}
			return resultList.ToArray();
		}
		/// <summary>
		/// With the defaults, 15 plus a random 0 to 10 seconds.
		/// </summary>
		private void StartAutoWaitTalk()
		{
			autoWaitCount = 0;
			autoWaitTime = autoWaitBaseTime + Random.Range(0, autoWaitRandomRange);
		}
		/// <summary>
		/// Linear interpolation with rate = zoomCount / zoomTime, where zoomCount is advanced by
		/// FixedUpdate. With zoomTime 0.2 and zoomCount 0.1 the rate is 0.5, so the size is
		/// halfway. After the loop, values snap exactly to the targets. When zoomTalk is false
		/// playZoom stays false, so the callers' waits end immediately.
		/// </summary>
		private IEnumerator PlayZoomCoroutine(float baseSize, Vector3 basePos, Vector3 baseBgScale, float zoomSize, Vector3 zoomPos, Vector3 zoomBgScale)
		{
			if (zoomTalk == true)
			{
				playZoom = true;
				zoomCount = 0;
				while (zoomCount < zoomTime)
				{
					float rate = zoomCount / zoomTime;
					if (mainCamera != null)
					{
						mainCamera.orthographicSize = baseSize + (zoomSize - baseSize) * rate;
						mainCamera.transform.position = basePos + (zoomPos - basePos) * rate;
					}
					if (zoomBg != null)
					{
						zoomBg.localScale = baseBgScale + (zoomBgScale - baseBgScale) * rate;
					}
					yield return null;
				}
				if (mainCamera != null)
				{
					mainCamera.orthographicSize = zoomSize;
					mainCamera.transform.position = zoomPos;
				}
				if (zoomBg != null)
				{
					zoomBg.localScale = zoomBgScale;
				}
				playZoom = false;
			}
		}
		/// <summary>
		/// Four slots; empty slots are skipped and waitTime is read only for kept ones. Returns
		/// null when none remain, which makes the action take the non-talk path.
		/// </summary>
		private List<TriggerData> GetTriggerDataList(uint uid)
		{
			if (DB.Instance.CharacterReaction.HasUIDRecord(uid) == false)
				return null;

			List<TriggerData> dataList = new List<TriggerData>();
			for (int i = 0; i < 4; i++)
			{
				TriggerData data = new TriggerData();
				data.body = DB.Instance.CharacterReaction.TalkTrigger_body(uid, i);
				data.head = DB.Instance.CharacterReaction.TalkTrigger_head(uid, i);
				data.hair = DB.Instance.CharacterReaction.TalkTrigger_hair(uid, i);

				if (data.IsEnpty == true)
					continue;
				
				data.waitTime = DB.Instance.CharacterReaction.TalkTrigger_waitTime(uid, i);
				dataList.Add(data);
			}

			return (dataList.IsNullOrEmpty() == false) ? dataList : null;
		}
		/// <summary>
		/// Null when the record is missing or all three end triggers are empty.
		/// </summary>
		private TriggerData GetEndTrigger(uint uid)
		{
			if (DB.Instance.CharacterReaction.HasUIDRecord(uid) == false)
				return null;

			TriggerData data = new TriggerData();
			data.body = DB.Instance.CharacterReaction.endTriggerBody(uid);
			data.head = DB.Instance.CharacterReaction.endTriggerHead(uid);
			data.hair = DB.Instance.CharacterReaction.endTriggerHair(uid);

			return (data != null && data.IsEnpty == false) ? data : null;
		}
		private void SetTriggerAll(TriggerData setData)
		{
			if (setData == null)
				return;
			SetTriggerAll(setData.body, setData.head, setData.hair);
		}
		/// <summary>
		/// True if either animator is in transition on layer 0; false before SetupAnimatorSet has
		/// run.
		/// </summary>
		private bool IsInTransition()
		{
			return (animatorSet != null && ((animatorSet.body != null && animatorSet.body.IsInTransition(0) == true) ||
				(animatorSet.head != null && animatorSet.head.IsInTransition(0) == true)));
		}

		private void SetupAnimatorSet()
		{
			animatorSet = new AnimatorSet();
			if (bodyObject != null)
				animatorSet.body = bodyObject.GetComponent<Animator>();
			if (headObject != null)
				animatorSet.head = headObject.GetComponent<Animator>();
		}
		/// <summary>
		/// Snapshot of the current controllers; a missing animator leaves its entry null.
		/// </summary>
		private RuntimeAnimatorSet GetNowRuntimeAnimatorControllerSet()
		{
			if (animatorSet == null)
				return null;

			var runtimeAnimatorSet = new RuntimeAnimatorSet();
			if (animatorSet.body != null)
				runtimeAnimatorSet.body = animatorSet.body.runtimeAnimatorController;
			if (animatorSet.head != null)
				runtimeAnimatorSet.head = animatorSet.head.runtimeAnimatorController;
			return runtimeAnimatorSet;
		}
		/// <summary>
		/// A controller is assigned only when it differs from the current one; a null set is
		/// ignored.
		/// </summary>
		private void SetNowRuntimeAnimatorControllerSet(RuntimeAnimatorSet setData)
		{
			if (animatorSet == null || setData == null)
				return;

			if (animatorSet.body != null && animatorSet.body.runtimeAnimatorController != setData.body)
				animatorSet.body.runtimeAnimatorController = setData.body;
			if (animatorSet.head != null && animatorSet.head.runtimeAnimatorController != setData.head)
				animatorSet.head.runtimeAnimatorController = setData.head;
		}
		private AnimatorStateHash GetNowAnimatorStateHash()
		{
			if (animatorSet == null)
				return null;

			var animatorStateHash = new AnimatorStateHash();
			if (animatorSet.body != null)
				animatorStateHash.body = animatorSet.body.GetCurrentAnimatorStateInfo(0).shortNameHash;
			if (animatorSet.head != null)
				animatorStateHash.head = animatorSet.head.GetCurrentAnimatorStateInfo(0).shortNameHash;

			return animatorStateHash;
		}
		/// <summary>
		/// A missing animator counts as matching; a null snapshot never matches, which keeps the
		/// end-of-talk wait looping.
		/// </summary>
		private bool IsNowAnimatorState(AnimatorStateHash checkData)
		{
			if (animatorSet == null || checkData == null)
				return false;

			if (animatorSet.body != null)
				if (animatorSet.body.GetCurrentAnimatorStateInfo(0).shortNameHash.Equals(checkData.body) == false)
					return false;
			if (animatorSet.head != null)
				if (animatorSet.head.GetCurrentAnimatorStateInfo(0).shortNameHash.Equals(checkData.head) == false)
					return false;

			return true;
		}
		#endregion
	}
}
