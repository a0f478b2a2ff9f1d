/*
 * Decides what follows a card reveal cutscene. Once loading ends, it plays a sound effect when the
 * cutscene starts and waits for a touch release when it finishes. The skip button goes straight to
 * the result scene. On a touch release, targetCard moves to the next card from FindNewCard and the
 * GashaCard scene reloads. If there is no next card, the result scene opens instead. pushSkip
 * makes skipping and finishing exclusive, so only the first of them acts.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Tiger.Common;

namespace Tiger.OutGame {
	public class GashaCardSkipControl : MonoBehaviour
	{
		public CutsceneControl cutsceneControl;
		public ButtonAdapter skipButton;

		public TipsControl tipsControl;
		public Canvas UICanvas;

		public bool HasNext;
		private bool pushSkip = false;

		private void Start()
		{
			StartCoroutine(StartSetup());
		}

		private IEnumerator StartSetup()
		{
			while(GameControl.IsLoading()) { yield return null; }

			// Listeners are added only after loading, so they are not attached while GameControl
			// still reports loading.
			cutsceneControl.onStarted.AddListener(OnStarted);
			cutsceneControl.onFinished.AddListener(OnCutsceneEnd);
			skipButton.onClick.AddListener(OnSkip);
		}

		private void OnCutsceneEnd()
		{
			// The wait starts only after the cutscene ends, so touches during playback do not move
			// on.
			this.StartCoroutine(WaitTouch());
		}

		private IEnumerator WaitTouch()
		{
			var nowTouch = false;
			var prevTouch = false;
			var touchPos = Vector2.zero;
			while(true) {
				prevTouch = nowTouch;
				nowTouch = brivovio.TBinput.GetTouchCount() > 0;
				if(prevTouch && !nowTouch) {
					OnFinished();
					break;
				}
				if(nowTouch) {
					brivovio.TBinput.GetTouchPosition(0, ref touchPos);
				}
				yield return null;
			}
		}

		/// <summary>
		/// HasResult and HasNew are used only in the log output below.
		/// </summary>
		private bool HasResult { get { return PlayerStatus.current.resultCardList != null && (PlayerStatus.current.resultCardList.Length > 0); } }
		private bool HasNew { get { return PlayerStatus.current.resultCardList != null && PlayerStatus.current.resultCardList.Any(a => a.isNew); } }

		private void OnSkip()
		{
			// Guards against repeated clicks and against a finish that has already run.
			if(pushSkip) {
				return;
			}
			pushSkip = true;
			Debug.Log("OnSkip");
			GotoGashaResult();
		}

		private void OnStarted()
		{
			Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1017);
		}

		private void OnFinished()
		{
			if(pushSkip) {
				return;
			}
			pushSkip = true;
			Debug.LogFormat("OnFinished: {0}, {1}", HasResult, HasNew);

			Sound.SoundManager.StopSEAll();

			// The search for the next card starts one slot after the current card. For example, a
			// current card at index 2 starts the search at 3.
			int currentIndex = PlayerStatus.current.resultCardList.FindIndex(a => a == PlayerStatus.current.targetCard);
			PlayerStatus.current.targetCard = PlayerStatus.current.FindNewCard(currentIndex + 1);

			Debug.LogWarningFormat("resultCardList: {0}/{1}, {2}", currentIndex, PlayerStatus.current.resultCardList.CountOrElse(), PlayerStatus.current.targetCard);

			// HasNext is public and records whether another card reveal follows.
			HasNext = PlayerStatus.current.targetCard != null;

			if(HasNext) {
				GameControl.GotoScene("GashaCard");
			} else {
				GotoGashaResult();
			}
		}

		private void GotoGashaResult()
		{
			Sound.SoundManager.StopSEAll();

			// Switches the UI canvas to screen-space overlay and shows the tips before the scene
			// changes.
			if(UICanvas) { UICanvas.renderMode = RenderMode.ScreenSpaceOverlay; }
			tipsControl.gameObject.SetActive(true);

			// The tutorial passes false as the second GotoScene argument, and every other case
			// passes true.
			bool isBattle = !LocalSaveData.Instance.IsTutorial();
			if(isBattle) {
				GameControl.GotoScene("GashaResult", true, true);
			}else {
				GameControl.GotoScene("GashaResult", false, true);
			}
		}
	}
}
