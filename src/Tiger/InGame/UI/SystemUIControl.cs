/*
 * Runs the in-battle system controls: the auto and speed toggles, the stop button and a chain of
 * modal dialogs for pause, continue, continue confirmation, retire, raid result and errors. Every
 * dialog is shown with DontClosing as its first closing callback, and a decision handler then
 * either lets it close or sets closingCancel to keep it open while the next dialog opens, often
 * handing the countdown over with TakeOverTimer. The fields _condition, _isRetireDecide and
 * _isPhotonErrored are shared across these handlers. Retire and forced finish are reported only
 * through the two UnityEvents, and a continue ends with the battle switched back to WaveLoop.
 */
using System;
using System.Collections;
using DBaccessor;
using Caltenex.WebNetwork;
using Tiger.Common;
using Tiger.OutGame;
using Tiger.Photon;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
	[Serializable]
	public class SystemUIControl : MonoBehaviour, IOptionControls
	{
		/// <summary>
		/// Chooses the branch taken in ShowApiErrorDialog; Photon also marks the session as
		/// Photon-errored.
		/// </summary>
		public enum ErrorApiType
		{
			None,
			Continue,
			Retire,
			Raid,
			Photon
		}

		/// <summary>
		/// Set to Stop when the pause dialog opens and to Continue when the continue dialog opens;
		/// OnDecidePause reads it to decide which results lead to the retire dialog.
		/// </summary>
		private enum Condition
		{
			Stop,
			Continue
		}

		private const int PhotonDialogSiblingIndex = 4;

		[Header("Button")]
		[SerializeField]
		private Toggle _autoButton;

		[SerializeField]
		private Toggle _fastButton;

		[SerializeField]
		private Button _stopButton;

		[SerializeField]
		[Tooltip("チャットボタン用の余白")]
		private GameObject _stampSpace;

		/// <summary>
		/// Stored by ActivatePause and called with true when pausing and false when the pause
		/// dialog closes; while it is null, the stop button and back key do nothing.
		/// </summary>
		private UnityAction<bool> _onPauseEvent;

		private UnityAction _onRaidResutFinish;

		private UnityEvent _onRetireEvent = new UnityEvent();

		private UnityEvent _onForceFinishEvent = new UnityEvent();

		[SerializeField]
		[Space]
		[Header("Dialalogs")]
		private IngameDialogControl _pauseDialog;

		[SerializeField]
		private IngameDialogControl _raidResultDialog;

		[SerializeField]
		private IngameDialogControl _continueDialog;

		[SerializeField]
		private IngameDialogControl _retireDialog;

		[SerializeField]
		private IngameDialogControl _errorDialog;

		[SerializeField]
		private IngameDialogControl _photonErrorDialog;

		[SerializeField]
		private IngameDialogControl _continueConfirmDialog;

		private Condition _condition;

		/// <summary>
		/// Set by DoRetire and cleared by ShowContinueDialog; the guest wait coroutine stops
		/// polling once it turns true.
		/// </summary>
		private bool _isRetireDecide;

		/// <summary>
		/// Set by a Photon error and cleared only by Initialize; while true, ShowContinueDialog
		/// returns at once and later API errors also show ERROR_UNKNOWN.
		/// </summary>
		private bool _isPhotonErrored;

		public UnityEvent OnRetireEvent => _onRetireEvent;

		public UnityEvent OnForceFinishEvent => _onForceFinishEvent;

		/// <summary>
		/// Each control is null-checked, so references left empty in the inspector are skipped.
		/// </summary>
		public void DeactivateAll()
		{
			if (null != _autoButton)
			{
				_autoButton.gameObject.SetActive(false);
			}
			if (null != _fastButton)
			{
				_fastButton.gameObject.SetActive(false);
			}
			if (null != _stopButton)
			{
				_stopButton.gameObject.SetActive(false);
			}
			if (null != _stampSpace)
			{
				_stampSpace.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// isOn is set before the listener is added, so onChanged is not invoked for the initial
		/// value. Removing before adding keeps repeated calls with the same delegate from
		/// registering it twice.
		/// </summary>
		public void ActivateAuto(UnityAction<bool> onChanged, bool firstValue, bool isPreventRepeat)
		{
			if (!(null == _autoButton))
			{
				_autoButton.isOn = firstValue;
				_autoButton.onValueChanged.RemoveListener(onChanged);
				_autoButton.onValueChanged.AddListener(onChanged);
				_autoButton.gameObject.SetActive(value: true);
				if (isPreventRepeat)
				{
					_autoButton.onValueChanged.RemoveListener(InvokePrevent);
					_autoButton.onValueChanged.AddListener(InvokePrevent);
				}
			}
		}

		/// <summary>
		/// Locks the auto toggle after every change for a number of seconds read as a float from
		/// CommonKeyValue key 20028. The timer emits once, and its completion re-enables the
		/// toggle. AddTo(this) disposes the subscription if this component is destroyed first.
		/// </summary>
		private void InvokePrevent(bool isOn)
		{
			if (!(null == _autoButton))
			{
				float lockSeconds = DB.Instance.CommonKeyValue.FixedValue(20028u).GetFloat();
				_autoButton.interactable = false;
				Observable.Timer(TimeSpan.FromSeconds(lockSeconds)).First().Subscribe(delegate
				{
				}, () =>
				{
					_autoButton.interactable = true;
				})
					.AddTo(this);
			}
		}

		/// <summary>
		/// Same registration pattern as ActivateAuto, without the repeat lock.
		/// </summary>
		public void ActivateGameSpeed(UnityAction<bool> onChanged, bool firstValue)
		{
			if (!(null == _fastButton))
			{
				_fastButton.isOn = firstValue;
				_fastButton.onValueChanged.RemoveListener(onChanged);
				_fastButton.onValueChanged.AddListener(onChanged);
				_fastButton.gameObject.SetActive(value: true);
			}
		}

		/// <summary>
		/// The stop button and the back key both route to MightEnablePause; the back key plays the
		/// button's configured sound.
		/// </summary>
		public void ActivatePause(UnityAction<bool> onChanged, bool firstValue)
		{
			if (!(null == _stopButton))
			{
				_onPauseEvent = onChanged;
				_stopButton.onClick.AddListener(MightEnablePause);
				_stopButton.gameObject.SetActive(value: true);
				ButtonAdapter buttonAdapter = _stopButton.GetComponent<ButtonAdapter>();
				// Falls back to the OK sound (5001) when the stop button has no ButtonAdapter.
				SOUNDSE.Defs se = ((!(null == buttonAdapter)) ? buttonAdapter.soundNumber : SOUNDSE.Defs.OK);
				BackKeyService.Instance.PushEvent(MightEnablePause, se);
			}
		}

		public void ActivateStampParette()
		{
			if (!(null == _stampSpace))
			{
				_stampSpace.gameObject.SetActive(value: true);
			}
		}

		/// <summary>
		/// Notifies the pause before showing the dialog, and marks the Stop condition so
		/// OnDecidePause only retires on Yes.
		/// </summary>
		private void MightEnablePause()
		{
			if (_onPauseEvent != null)
			{
				_onPauseEvent(true);
				_condition = Condition.Stop;
				ShowPauseDialog();
			}
		}

		private void MightDisablePause()
		{
			if (_onPauseEvent != null)
			{
				_onPauseEvent(false);
			}
		}

		/// <summary>
		/// Assigning isOn false raises onValueChanged, so the registered callbacks, and
		/// InvokePrevent if it was added, run as if the player had toggled it.
		/// </summary>
		public void AutoOff()
		{
			if (!(null == _autoButton) && _autoButton.isOn)
			{
				_autoButton.isOn = false;
			}
		}

		/// <summary>
		/// The mode argument is ignored; only the Photon error flag is cleared, so continue dialogs
		/// can be shown again.
		/// </summary>
		public void Initialize(BattleFixUI.Mode mode)
		{
			_isPhotonErrored = false;
		}

		/// <summary>
		/// closingCancel becomes true only when the result is None. This keeps a dialog open until
		/// a real choice or timeout is made. Later handlers may still set it to true.
		/// </summary>
		private void DontClosing(DialogControl dlg)
		{
			dlg.closingCancel = dlg.result == DialogControl.DialogResult.None;
		}

		/// <summary>
		/// ClearCallback first, so showing the dialog again does not stack handlers. A Yes may open
		/// the retire dialog on top, and any real close resumes play through ClosePauseDialog.
		/// </summary>
		private void ShowPauseDialog()
		{
			_pauseDialog.ClearCallback();
			_pauseDialog.AddClosingCallback(DontClosing);
			_pauseDialog.AddClosingCallback(OnDecidePause);
			_pauseDialog.AddCloseCallback(ClosePauseDialog);
			_pauseDialog.ShowDialog(IngameDialogControl.DialogType.CHOOSE_PAUSE);
		}

		/// <summary>
		/// Returns false and leaves the stored callback untouched if the raid result dialog is
		/// already visible.
		/// </summary>
		public bool ShowRaidResultDialog(UnityAction callback)
		{
			if (_raidResultDialog.gameObject.GetActive())
			{
				return false;
			}
			_onRaidResutFinish = callback;
			_raidResultDialog.ClearCallback();
			_raidResultDialog.AddClosingCallback(DontClosing);
			_raidResultDialog.AddClosingCallback(OnRaidResult);
			_raidResultDialog.ShowDialog(IngameDialogControl.DialogType.INFO_RAID_RESULT);
			return true;
		}

		/// <summary>
		/// The player can continue when the cost does not exceed held tokens: cost 3 with 5 tokens
		/// gives a can-continue dialog, and 3 with 2 gives a cannot-continue dialog. Single play
		/// and a multiplayer host use that choice. A guest with a known host waits for the host's
		/// decision. If no branch applies, no dialog is shown, but the condition and retire flag
		/// are still reset.
		/// </summary>
		public void ShowContinueDialog()
		{
			if (_isPhotonErrored)
			{
				return;
			}
			bool flag = Common.Data.Instance.BattleData.ContinueCost <= Common.Data.Instance.player.token.Value;
			_continueDialog.ClearCallback();
			_continueDialog.AddClosingCallback(DontClosing);
			if (GameStatus.IsSingle)
			{
				if (flag)
				{
					_continueDialog.AddClosingCallback(OnDecideContinue);
					_continueDialog.ShowDialog(IngameDialogControl.DialogType.CHOOSE_CAN_CONTINUE);
				}
				else
				{
					_continueDialog.AddClosingCallback(OnForcedRetire);
					_continueDialog.ShowDialog(IngameDialogControl.DialogType.CHOOSE_CANT_CONTINUE);
				}
			}
			else if (PhotonManager.Instance.IsHostConnect)
			{
				if (flag)
				{
					_continueDialog.AddClosingCallback(OnDecideContinue);
					_continueDialog.ShowDialog(IngameDialogControl.DialogType.CHOOSE_MULTI_CONTINUE);
				}
				else
				{
					_continueDialog.AddClosingCallback(OnForcedRetire);
					_continueDialog.ShowDialog(IngameDialogControl.DialogType.CHOOSE_MULTI_CANT_CONTINUE);
				}
			}
			else if (LobbyData.Instance.GetHostPlayerIndex() != -1)
			{
				_continueDialog.AddClosingCallback(OnForcedRetireGuest);
				_continueDialog.ShowDialog(IngameDialogControl.DialogType.INFO_WAIT_HOST_CONTINUE);
				StartCoroutine(MultiGuestWaitRoutine());
			}
			_condition = Condition.Continue;
			_isRetireDecide = false;
		}

		/// <summary>
		/// Polls once per frame until the host's continue arrives, and stops without resetting the
		/// flag if this player retires meanwhile. On success it closes the dialog with Yes and
		/// respawns the player. It waits for the comeback animation, counts the continue, resets
		/// schedule and hate, and returns to WaveLoop.
		/// </summary>
		private IEnumerator MultiGuestWaitRoutine()
		{
			BattleManager manager = BattleManager.Instance;
			while (!manager.NetInfo.ReceiveContinue)
			{
				if (_isRetireDecide)
				{
					yield break;
				}
				yield return null;
			}
			if (manager.NetInfo.ReceiveContinue)
			{
				_continueDialog.Close(DialogControl.DialogResult.Yes);
				GameControl.SetBlockObject();
				manager.RespawnStatusMyself();
				manager.PlayComeBackOnFrontMyself();
				BattleFixUI.Instance.ReleaseExtraSwitch();
				yield return new WaitUntil(() => manager.HasFinishedComeBackMyself());
				ChallangeCount();
				manager.ResetSchedule();
				manager.ResetHate();
				manager.ChangeState(BattleStateID.WaveLoop);
			}
			manager.NetInfo.ResetContinueFlag();
		}

		/// <summary>
		/// Close callback, so it runs however the pause dialog ends; it resumes play.
		/// </summary>
		private void ClosePauseDialog(DialogControl dlg)
		{
			MightDisablePause();
		}

		private void ShowConfirmContinueDialog()
		{
			_continueConfirmDialog.ClearCallback();
			_continueConfirmDialog.AddClosingCallback(DontClosing);
			_continueConfirmDialog.AddClosingCallback(OnDecideConfirmContinue);
			_continueConfirmDialog.ShowDialog((!GameStatus.IsMulti) ? IngameDialogControl.DialogType.CHOOSE_CONTINUE_CONFIRM : IngameDialogControl.DialogType.CHOOSE_MULTI_CONTINUE_CONFIRM);
		}

		/// <summary>
		/// Battle modes other than Multi and PvP keep the default CHOOSE_RETIRE layout.
		/// </summary>
		private void ShowRetireDialog()
		{
			_retireDialog.ClearCallback();
			_retireDialog.AddClosingCallback(DontClosing);
			_retireDialog.AddClosingCallback(OnDecideRetire);
			IngameDialogControl.DialogType type = IngameDialogControl.DialogType.CHOOSE_RETIRE;
			switch (GameStatus.CurrentBattleMode)
			{
			case GameStatus.BattleMode.Multi:
				type = IngameDialogControl.DialogType.CHOOSE_MULTI_RETIRE;
				break;
			case GameStatus.BattleMode.PvP:
				type = IngameDialogControl.DialogType.CHOOSE_PVP_RETIRE;
				break;
			}
			_retireDialog.ShowDialog(type);
		}

		/// <summary>
		/// The flag is set before the event fires, so a running guest wait coroutine exits on its
		/// next frame.
		/// </summary>
		public void DoRetire()
		{
			_isRetireDecide = true;
			_onRetireEvent.Invoke();
		}

		/// <summary>
		/// Runs the continue API coroutine and reads the response from its last yielded value. API
		/// failures show a Continue error dialog, and a nonzero result stops here with the dialogs
		/// left open. On success it closes every dialog and sends RPC 1011 including itself. It
		/// then waits each frame for ReceiveContinue and follows the same respawn sequence as the
		/// guest routine.
		/// </summary>
		private IEnumerator DoContinue(DialogControl dlg)
		{
			IEnumerator api = ApiControl.BattleContinue(delegate
			{
			}, delegate(ApiStageContinue res)
			{
				ShowApiErrorDialog(res.Result, ErrorApiType.Continue);
			});
			yield return api;
			ApiStageContinue result = api.Current as ApiStageContinue;
			if (result.Result != 0)
			{
				yield break;
			}
			CloseAllDialog();
			BattleManager manager = BattleManager.Instance;
			PhotonManager.Instance.Send_RpcCommand(1011, sendToSelf: true, true);
			while (!manager.NetInfo.ReceiveContinue)
			{
				yield return null;
			}
			GameControl.SetBlockObject();
			manager.RespawnStatusMyself();
			manager.PlayComeBackOnFrontMyself();
			BattleFixUI.Instance.ReleaseExtraSwitch();
			yield return new WaitUntil(() => manager.HasFinishedComeBackMyself());
			ChallangeCount();
			manager.ResetSchedule();
			manager.ResetHate();
			manager.ChangeState(BattleStateID.WaveLoop);
			manager.NetInfo.ResetContinueFlag();
		}

		private void ChallangeCount()
		{
			BattleManager.Instance.Challange.CountContinue();
		}

		/// <summary>
		/// Input is blocked first. When a Photon error has already happened, any other type first
		/// shows ERROR_UNKNOWN and then still goes through its own switch. For Continue, Retire and
		/// Raid, code 0 shows nothing. Code 8999 shows the timeout dialog without pausing timers.
		/// Any other code pauses all timers and shows ERROR_UNKNOWN. For Photon, 5013 selects the
		/// host-disconnect dialog.
		/// </summary>
		public void ShowApiErrorDialog(int code, ErrorApiType type)
		{
			GameControl.SetBlockObject();
			if (type != ErrorApiType.Photon && _isPhotonErrored)
			{
				PauseTimerAllDialog();
				ShowErrorDialog(IngameDialogControl.DialogType.ERROR_UNKNOWN, type);
			}
			switch (type)
			{
			case ErrorApiType.Photon:
				PauseTimerAllDialog();
				switch (code)
				{
				case 5013:
					ShowErrorDialog(IngameDialogControl.DialogType.ERROR_HOST_DISCONNECT, type);
					break;
				default:
					ShowErrorDialog(IngameDialogControl.DialogType.ERROR_PHOTON_DISCONECT, type);
					break;
				}
				_isPhotonErrored = true;
				break;
			case ErrorApiType.Continue:
				switch (code)
				{
				case 0:
					break;
				case 8999:
					ShowErrorDialog(IngameDialogControl.DialogType.ERROR_TIMEOUT, type);
					break;
				default:
					PauseTimerAllDialog();
					ShowErrorDialog(IngameDialogControl.DialogType.ERROR_UNKNOWN, type);
					break;
				}
				break;
			case ErrorApiType.Retire:
				switch (code)
				{
				case 0:
					break;
				case 8999:
					ShowErrorDialog(IngameDialogControl.DialogType.ERROR_TIMEOUT, type);
					break;
				default:
					PauseTimerAllDialog();
					ShowErrorDialog(IngameDialogControl.DialogType.ERROR_UNKNOWN, type);
					break;
				}
				break;
			case ErrorApiType.Raid:
				switch (code)
				{
				case 0:
					break;
				case 8999:
					ShowErrorDialog(IngameDialogControl.DialogType.ERROR_TIMEOUT, type);
					break;
				default:
					PauseTimerAllDialog();
					ShowErrorDialog(IngameDialogControl.DialogType.ERROR_UNKNOWN, type);
					break;
				}
				break;
			}
		}

		/// <summary>
		/// Each active dialog has its buttons re-enabled and its callbacks cleared before it closes
		/// with None. Clearing stops DontClosing from vetoing that close and keeps decision
		/// handlers from running. Because that also removes ClosePauseDialog, the pause branch
		/// calls MightDisablePause itself.
		/// </summary>
		public void CloseAllDialog()
		{
			if (_errorDialog.gameObject.GetActive())
			{
				GameControl.SetBlockObject();
				_errorDialog.IsButtonDesable = false;
				_errorDialog.ClearCallback();
				_errorDialog.Close(DialogControl.DialogResult.None);
			}
			if (_photonErrorDialog.gameObject.GetActive())
			{
				GameControl.SetBlockObject();
				_photonErrorDialog.IsButtonDesable = false;
				_photonErrorDialog.ClearCallback();
				_photonErrorDialog.Close(DialogControl.DialogResult.None);
			}
			if (_retireDialog.gameObject.GetActive())
			{
				GameControl.SetBlockObject();
				_retireDialog.IsButtonDesable = false;
				_retireDialog.ClearCallback();
				_retireDialog.Close(DialogControl.DialogResult.None);
			}
			if (_pauseDialog.gameObject.GetActive())
			{
				GameControl.SetBlockObject();
				_pauseDialog.IsButtonDesable = false;
				_pauseDialog.ClearCallback();
				_pauseDialog.Close(DialogControl.DialogResult.None);
				MightDisablePause();
			}
			if (_raidResultDialog.gameObject.GetActive())
			{
				GameControl.SetBlockObject();
				_raidResultDialog.IsButtonDesable = false;
				_raidResultDialog.ClearCallback();
				_raidResultDialog.Close(DialogControl.DialogResult.None);
			}
			if (_continueDialog.gameObject.GetActive())
			{
				GameControl.SetBlockObject();
				_continueDialog.IsButtonDesable = false;
				_continueDialog.ClearCallback();
				_continueDialog.Close(DialogControl.DialogResult.None);
			}
			if (_continueConfirmDialog.gameObject.GetActive())
			{
				GameControl.SetBlockObject();
				_continueConfirmDialog.IsButtonDesable = false;
				_continueConfirmDialog.ClearCallback();
				_continueConfirmDialog.Close(DialogControl.DialogResult.None);
			}
		}

		/// <summary>
		/// The two disconnect types use the Photon dialog, and every other type uses the general
		/// error dialog. When the Photon dialog is up, a general error is moved to the sibling slot
		/// just after it so it draws above: Photon at index 4 puts the error at 5. Timeout gets
		/// OnApiError, and the listed critical types get OnApiCriticalError. Returns false if the
		/// chosen dialog is missing.
		/// </summary>
		private bool ShowErrorDialog(IngameDialogControl.DialogType type, ErrorApiType apiType = ErrorApiType.None)
		{
			bool isPhotonError = false;
			if (type == IngameDialogControl.DialogType.ERROR_PHOTON_DISCONECT || type == IngameDialogControl.DialogType.ERROR_HOST_DISCONNECT)
			{
				isPhotonError = true;
			}
			IngameDialogControl ingameDialogControl = (isPhotonError ? _photonErrorDialog : _errorDialog);
			if (null == ingameDialogControl)
			{
				return false;
			}
			if (!isPhotonError && _photonErrorDialog.gameObject.GetActive())
			{
				if (_errorDialog.IsShowDialog())
				{
					_errorDialog.gameObject.SetActive(value: false);
				}
				int siblingIndex = _photonErrorDialog.transform.GetSiblingIndex();
				_errorDialog.transform.SetSiblingIndex(siblingIndex + 1);
			}
			ingameDialogControl.ClearCallback();
			ingameDialogControl.AddClosingCallback(DontClosing);
			switch (type)
			{
			case IngameDialogControl.DialogType.ERROR_TIMEOUT:
				ingameDialogControl.AddClosingCallback(OnApiError);
				break;
			case IngameDialogControl.DialogType.ERROR_UNKNOWN:
			case IngameDialogControl.DialogType.ERROR_PHOTON_DISCONECT:
			case IngameDialogControl.DialogType.ERROR_HOST_DISCONNECT:
			case IngameDialogControl.DialogType.ERROR_DISCONECT:
			case IngameDialogControl.DialogType.ERROR_OLD_VERSION:
			case IngameDialogControl.DialogType.ERROR_OLD_RESOURCE:
				ingameDialogControl.AddClosingCallback(OnApiCriticalError);
				break;
			}
			return ingameDialogControl.ShowDialog(type);
		}

		private void ForceIngameClose()
		{
			_onForceFinishEvent.Invoke();
		}

		/// <summary>
		/// Freezes countdowns on every visible dialog while an error is pending.
		/// </summary>
		private void PauseTimerAllDialog()
		{
			if (_errorDialog.gameObject.GetActive())
			{
				_errorDialog.TimerPause(isPause: true);
			}
			if (_photonErrorDialog.gameObject.GetActive())
			{
				_photonErrorDialog.TimerPause(isPause: true);
			}
			if (_pauseDialog.gameObject.GetActive())
			{
				_pauseDialog.TimerPause(isPause: true);
			}
			if (_raidResultDialog.gameObject.GetActive())
			{
				_raidResultDialog.TimerPause(isPause: true);
			}
			if (_continueDialog.gameObject.GetActive())
			{
				_continueDialog.TimerPause(isPause: true);
			}
			if (_retireDialog.gameObject.GetActive())
			{
				_retireDialog.TimerPause(isPause: true);
			}
		}

		/// <summary>
		/// Only when the source timer is running: the source is paused and the destination
		/// continues from its remaining time, so switching dialogs does not restart the countdown.
		/// </summary>
		private void TakeOverTimer(IngameDialogControl original, IngameDialogControl destination)
		{
			if (original.GetTimerStatus != 0)
			{
				original.TimerPause(isPause: true);
				destination.TakeOverTimer(original);
			}
		}

		/// <summary>
		/// In the Continue condition any closing result opens the retire dialog; in Stop only Yes
		/// does. The pause dialog stays open underneath, so ClosePauseDialog does not unpause yet.
		/// </summary>
		private void OnDecidePause(DialogControl dlg)
		{
			if (_condition == Condition.Continue || dlg.result == DialogControl.DialogResult.Yes)
			{
				GameControl.SetBlockObject();
				dlg.closingCancel = true;
				ShowRetireDialog();
			}
		}

		/// <summary>
		/// Yes or timeout retires, with the dialog kept open and its timer frozen. Cancel lets it
		/// close and hands the timer back to whichever of the continue and pause dialogs is
		/// visible, re-enabling its buttons.
		/// </summary>
		private void OnDecideRetire(DialogControl dlg)
		{
			switch (dlg.result)
			{
			case DialogControl.DialogResult.Yes:
			case DialogControl.DialogResult.OverTime:
				_retireDialog.TimerPause(isPause: true);
				GameControl.SetBlockObject();
				DoRetire();
				dlg.closingCancel = true;
				break;
			case DialogControl.DialogResult.Cancel:
				if (_continueDialog.gameObject.GetActive())
				{
					TakeOverTimer(_retireDialog, _continueDialog);
					_continueDialog.IsButtonDesable = false;
				}
				if (_pauseDialog.gameObject.GetActive())
				{
					TakeOverTimer(_retireDialog, _pauseDialog);
					_pauseDialog.IsButtonDesable = false;
				}
				break;
			}
		}

		/// <summary>
		/// Used when tokens are short: cancelling or timing out retires and keeps the dialog open.
		/// </summary>
		private void OnForcedRetire(DialogControl dlg)
		{
			switch (dlg.result)
			{
			case DialogControl.DialogResult.Cancel:
			case DialogControl.DialogResult.OverTime:
				DoRetire();
				dlg.closingCancel = true;
				break;
			}
		}

		/// <summary>
		/// A waiting guest who cancels or times out moves to the retire dialog and keeps the
		/// remaining time.
		/// </summary>
		private void OnForcedRetireGuest(DialogControl dlg)
		{
			switch (dlg.result)
			{
			case DialogControl.DialogResult.Cancel:
			case DialogControl.DialogResult.OverTime:
				GameControl.SetBlockObject();
				dlg.closingCancel = true;
				ShowRetireDialog();
				TakeOverTimer(_continueDialog, _retireDialog);
				break;
			}
		}

		/// <summary>
		/// Yes opens the confirmation and Cancel opens the retire dialog, each keeping this dialog
		/// open beneath and passing its timer on. A timeout retires immediately.
		/// </summary>
		private void OnDecideContinue(DialogControl dlg)
		{
			switch (dlg.result)
			{
			case DialogControl.DialogResult.Yes:
				GameControl.SetBlockObject();
				dlg.closingCancel = true;
				ShowConfirmContinueDialog();
				TakeOverTimer(_continueDialog, _continueConfirmDialog);
				break;
			case DialogControl.DialogResult.Cancel:
				GameControl.SetBlockObject();
				dlg.closingCancel = true;
				ShowRetireDialog();
				TakeOverTimer(_continueDialog, _retireDialog);
				break;
			case DialogControl.DialogResult.OverTime:
				DoRetire();
				dlg.closingCancel = true;
				break;
			}
		}

		/// <summary>
		/// Yes keeps the dialog open while DoContinue runs; it is closed by CloseAllDialog on
		/// success. Cancel returns the timer to the continue dialog, and a timeout retires.
		/// </summary>
		private void OnDecideConfirmContinue(DialogControl dlg)
		{
			switch (dlg.result)
			{
			case DialogControl.DialogResult.Yes:
				StartCoroutine(DoContinue(dlg));
				dlg.closingCancel = true;
				break;
			case DialogControl.DialogResult.Cancel:
				if (_continueDialog.gameObject.GetActive())
				{
					TakeOverTimer(_continueConfirmDialog, _continueDialog);
					_continueDialog.IsButtonDesable = false;
				}
				break;
			case DialogControl.DialogResult.OverTime:
				DoRetire();
				dlg.closingCancel = true;
				break;
			}
		}

		/// <summary>
		/// Raises the forced finish before tearing down every dialog.
		/// </summary>
		private void OnApiCriticalError(DialogControl dlg)
		{
			switch (dlg.result)
			{
			case DialogControl.DialogResult.Yes:
			case DialogControl.DialogResult.OverTime:
				ForceIngameClose();
				CloseAllDialog();
				break;
			}
		}

		/// <summary>
		/// Yes runs the stored callback and leaves the dialog open for the callback's owner to
		/// close.
		/// </summary>
		private void OnRaidResult(DialogControl dlg)
		{
			switch (dlg.result)
			{
			case DialogControl.DialogResult.Yes:
				if (_onRaidResutFinish != null)
				{
					_onRaidResutFinish();
				}
				dlg.closingCancel = true;
				break;
			}
		}

		/// <summary>
		/// After a timeout error is acknowledged, the buttons on the continue, retire and pause
		/// dialogs are re-enabled.
		/// </summary>
		private void OnApiError(DialogControl dlg)
		{
			if (dlg.result == DialogControl.DialogResult.Yes)
			{
				_continueDialog.IsButtonDesable = false;
				_retireDialog.IsButtonDesable = false;
				_pauseDialog.IsButtonDesable = false;
			}
		}
	}
}
