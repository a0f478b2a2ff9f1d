/*
 * Runs a deck-editing screen as a per-frame state machine. Start fills a table that maps each
 * State to a method, and Update calls the method for the current state once per frame, so each
 * step ends by calling ChangeState to pick the next one. Decks come from PlayerStatus into two
 * fields: _beforeDeck is the saved baseline and _arrangedDeck is the working copy, which ApplyData
 * pushes into the TeamDataControl panels. Button and header callbacks only queue a delegate in
 * _buttonAction while the state is WaitUserInput, and Main runs it on a later frame. Dialogs share
 * one path: a Show step stores the dialog and the state to enter on Yes, and WaitCloseDialog
 * routes on the result.
 */
using Message;
using System;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using Tiger.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// A MonoBehaviour, so Unity calls Start once before the first Update. All behaviour after
	/// Start happens in state methods that Update calls.
	/// </summary>
	public class UnitWindowControl : MonoBehaviour
	{
		/// <summary>
		/// Builds the state table only while it is still null. Wires each button assigned in the
		/// inspector, registers the arrow animations, sets every non-null team panel to UnitEdit
		/// mode with OnEdit as its click handler, and hands OnBack and OnHome to HeaderControl. The
		/// first state is entered last, after all wiring, so the first Update finds a full table.
		/// </summary>
		private void Start()
		{
			if (this._stateMethodTable == null)
			{
				// ChangeState reads this table without a null check, so it must exist before any
				// state change.
				this._stateMethodTable = new Dictionary<UnitWindowControl.State, Action>();
				this.RegisterRunMethod(UnitWindowControl.State.FadeOut, new Action(this.FadeOut));
				this.RegisterRunMethod(UnitWindowControl.State.WaitFinishFadeOut, new Action(this.WaitFinishFadeOut));
				this.RegisterRunMethod(UnitWindowControl.State.Load, new Action(this.Load));
				this.RegisterRunMethod(UnitWindowControl.State.WaitLoading, new Action(this.WaitLoading));
				this.RegisterRunMethod(UnitWindowControl.State.ApplyData, new Action(this.ApplyData));
				this.RegisterRunMethod(UnitWindowControl.State.WaitFinishApplyData, new Action(this.WaitFinishApplyData));
				this.RegisterRunMethod(UnitWindowControl.State.FadeIn, new Action(this.FadeIn));
				this.RegisterRunMethod(UnitWindowControl.State.WaitFinishFadeIn, new Action(this.WaitFinishFadeIn));
				this.RegisterRunMethod(UnitWindowControl.State.WaitUserInput, new Action(this.Main));
				this.RegisterRunMethod(UnitWindowControl.State.MovePrevDeck, new Action(this.MovePrevDeck));
				this.RegisterRunMethod(UnitWindowControl.State.MoveNextDeck, new Action(this.MoveNextDeck));
				this.RegisterRunMethod(UnitWindowControl.State.ShowAutoDeckConditionDialog, new Action(this.ShowAutoDeckConditionDialog));
				this.RegisterRunMethod(UnitWindowControl.State.SetAutoDeck, new Action(this.SetAutoDeck));
				this.RegisterRunMethod(UnitWindowControl.State.ShowDissolutionConfirmDialog, new Action(this.ShowDissolutionConfirmDialog));
				this.RegisterRunMethod(UnitWindowControl.State.DissolutionDeck, new Action(this.DissolutionDeck));
				this.RegisterRunMethod(UnitWindowControl.State.ShowArrangeDialog, new Action(this.ShowArrangeDialog));
				this.RegisterRunMethod(UnitWindowControl.State.WaitCloseArrangeDialog, new Action(this.UpdateArrangeDialog));
				this.RegisterRunMethod(UnitWindowControl.State.CheckDeck, new Action(this.CheckDeck));
				this.RegisterRunMethod(UnitWindowControl.State.ShowDuplicatedCardAlertDialog, new Action(this.ShowDuplicatedCardAlertDialog));
				this.RegisterRunMethod(UnitWindowControl.State.ExceptDuplicatedCard, new Action(this.ExceptDuplicatedCard));
				this.RegisterRunMethod(UnitWindowControl.State.DetermineDeck, new Action(this.DetermineDeck));
				this.RegisterRunMethod(UnitWindowControl.State.WaitResponseTeamSet, new Action(this.WaitResponseTeamSet));
				this.RegisterRunMethod(UnitWindowControl.State.ShowSuccessDetermineDeck, new Action(this.ShowSuccessDetermineDeck));
				this.RegisterRunMethod(UnitWindowControl.State.WaitCloseDialog, new Action(this.WaitCloseDialog));
				this.RegisterRunMethod(UnitWindowControl.State.GoNextScene, new Action(this.GoNextScene));
				this.RegisterRunMethod(UnitWindowControl.State.Finish, new Action(this.Finish));
			}
			if (this._arrangeButton != null)
			{
				this._arrangeButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnArrange));
			}
			if (this._switchImageButton != null)
			{
				this._switchImageButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnSwitch));
			}
			if (this._autoButton != null)
			{
				this._autoButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnAuto));
			}
			if (this._dissolutionButton != null)
			{
				this._dissolutionButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnDissolution));
			}
			if (this._confirmButton != null)
			{
				this._confirmButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnConfirm));
			}
			if (this._leftArrowButton != null)
			{
				this._leftArrowButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnLeftArrow));
			}
			if (this._rightArrowButton != null)
			{
				this._rightArrowButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnRightArrow));
			}
			if (this._arrowClickAnimationGroup == null)
			{
				this._arrowClickAnimationGroup = new Dictionary<UnitWindowControl.ArrowDirection, UnitWindowControl.ArrowAnimatorGroupName>();
				// The Left arrow is paired with the _toRight names and the Right arrow with the
				// _toLeft names. A pair with an empty name is not registered.
				this.RegisterArrowClickAnimator(UnitWindowControl.ArrowDirection.Left, this._toRight_animatorGroupName);
				this.RegisterArrowClickAnimator(UnitWindowControl.ArrowDirection.Right, this._toLeft_animatorGroupName);
			}
			if (this._teamData != null)
			{
				for (int i = 0; i < this._teamData.Length; i++)
				{
					if (this._teamData[i] != null)
					{
						this._teamData[i].Initialize(TeamDataControl.Mode.UnitEdit);
						this._teamData[i].SetButtonEvent(new TeamDataControl.OnClickEvent(this.OnEdit));
					}
				}
			}
			if (this._deckArrangeDialog != null)
			{
				this._deckArrangeDialog.Initialize();
			}
			if (HeaderControl.IsAlive())
			{
				HeaderControl.PushState(new Action(this.OnBack));
				HeaderControl.PushHome(new Action(this.OnHome));
			}
			// The Load branch fills _beforeDeck and _arrangedDeck from PlayerStatus. The FadeOut
			// branch leads to ApplyData, which does nothing until both decks are set.
			if (this._needFadeAnimator)
			{
				this.SetArrowDirection(UnitWindowControl.ArrowDirection.Left);
				this.ChangeState(UnitWindowControl.State.FadeOut);
			}
			else
			{
				this.ChangeState(UnitWindowControl.State.Load);
			}
		}

		/// <summary>
		/// Runs one state step per frame. A ChangeState inside that step only swaps _stateMethod,
		/// so the new step runs on the next frame. After Finish, _stateMethod is null and nothing
		/// runs.
		/// </summary>
		private void Update()
		{
			if (this._stateMethod != null)
			{
				this._stateMethod();
			}
		}

		/// <summary>
		/// With direction None it returns without changing state. If the direction has a registered
		/// name pair, it plays that fade-out group and waits for it to end. Otherwise it goes
		/// straight to ApplyData with no animation.
		/// </summary>
		private void FadeOut()
		{
			if (this._arrowDirection == UnitWindowControl.ArrowDirection.None)
			{
				return;
			}
			if (this._needFadeAnimator)
			{
				UnitWindowControl.ArrowAnimatorGroupName arrowAnimatorGroupName;
				if (this._arrowClickAnimationGroup.TryGetValue(this._arrowDirection, out arrowAnimatorGroupName))
				{
					this._animatorGroup.fadeOutGroup = arrowAnimatorGroupName.FadeOut;
					this._animatorGroup.FadeOut();
					this.ChangeState(UnitWindowControl.State.WaitFinishFadeOut);
					return;
				}
			}
			this.ChangeState(UnitWindowControl.State.ApplyData);
		}

		/// <summary>
		/// Polls the animator every frame and moves on once isPlaying is false.
		/// </summary>
		private void WaitFinishFadeOut()
		{
			if (!this._animatorGroup.isPlaying.Value)
			{
				this.ChangeState(UnitWindowControl.State.ApplyData);
			}
		}

		/// <summary>
		/// Starts the load coroutine and leaves at once. WaitLoading polls isLoadData to learn when
		/// the coroutine has finished.
		/// </summary>
		private void Load()
		{
			base.StartCoroutine(PlayerStatus.current.LoadData());
			this.ChangeState(UnitWindowControl.State.WaitLoading);
		}

		private void WaitLoading()
		{
			if (PlayerStatus.current.isLoadData)
			{
				// Takes both decks from PlayerStatus. It also records whether the home button is
				// active, which the back handlers pushed in OnEdit pass on to OnBackUnitEdit.
				this._beforeDeck = PlayerStatus.current.currentDeck;
				this._arrangedDeck = PlayerStatus.current.arrangedDeck;
				this._isActiveHomeButton = HeaderControl.IsActiveHomeButton();
				this.ChangeState(UnitWindowControl.State.ApplyData);
			}
		}

		/// <summary>
		/// Returns without changing state while either deck is null, so it retries every frame. The
		/// unit label is message 0x2716 formatted with the deck number.
		/// </summary>
		private void ApplyData()
		{
			if (this._beforeDeck == null || this._arrangedDeck == null)
			{
				return;
			}
			if (this._unitNumberText != null)
			{
				string message = this.GetMessage(0x2716, new object[]
				{
					this._arrangedDeck.number
				});
				this._unitNumberText.text = message;
			}
			if (this._totalPowerNumberText != null)
			{
				this._totalPowerNumberText.text = this._arrangedDeck.TotalPower.ToString();
			}
			// Team entries are indexed by panel index, so team must have at least as many entries
			// as _teamData. A null team leaves its panel showing whatever it showed before.
			Team[] team = this._arrangedDeck.team;
			if (this._teamData != null)
			{
				for (int i = 0; i < this._teamData.Length; i++)
				{
					if (!(this._teamData[i] == null))
					{
						if (team[i] != null)
						{
							this._teamData[i].SetTeamData(team[i]);
						}
					}
				}
			}
			this.ChangeState(UnitWindowControl.State.WaitFinishApplyData);
		}

		/// <summary>
		/// Waits until every non-null panel reports its data applied. A single unfinished panel
		/// returns early, and the check runs again next frame.
		/// </summary>
		private void WaitFinishApplyData()
		{
			for (int i = 0; i < this._teamData.Length; i++)
			{
				if (this._teamData[i] == null)
				{
					continue;
				}
				if (!this._teamData[i].IsFinishApplyData())
				{
					return;
				}
			}
			// Passes null to SetBlockObject, the opposite of GoNextScene and OnBackUnitEdit, which
			// pass GameControl.current.gameObject. OnBack and OnHome ignore presses while
			// IsBlocked reports that object.
			GameControl.SetBlockObject(null);
			if (this._confirmButton != null)
			{
				// Enabled when the content differs from the baseline or when the shown deck is not
				// the player's current one. Deck numbers are 1-based and currentDeckIndex is
				// 0-based. An unchanged deck 3 with currentDeckIndex 2 gives 3-1 == 2, so the
				// button is disabled; with currentDeckIndex 0 it is enabled.
				this._confirmButton.interactable = (DeckUtility.HasBeenChangedDeck(this._beforeDeck, this._arrangedDeck) || PlayerStatus.current.currentDeckIndex != this._arrangedDeck.number - 1);
			}
			// _needFadeAnimator is false after any SetArrowDirection(None), so edits, auto-set,
			// dissolution and saves skip the fade-in.
			if (this._needFadeAnimator)
			{
				this.ChangeState(UnitWindowControl.State.FadeIn);
			}
			else
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
			}
		}

		/// <summary>
		/// Mirrors FadeOut using the fade-in group of the same direction, so a deck switch fades
		/// out and back in with one name pair.
		/// </summary>
		private void FadeIn()
		{
			if (this._arrowDirection == UnitWindowControl.ArrowDirection.None)
			{
				return;
			}
			if (this._needFadeAnimator)
			{
				UnitWindowControl.ArrowAnimatorGroupName arrowAnimatorGroupName;
				if (this._arrowClickAnimationGroup.TryGetValue(this._arrowDirection, out arrowAnimatorGroupName))
				{
					this._animatorGroup.fadeInGroup = arrowAnimatorGroupName.FadeIn;
					this._animatorGroup.FadeIn(false);
					this.ChangeState(UnitWindowControl.State.WaitFinishFadeIn);
					return;
				}
			}
			this.ChangeState(UnitWindowControl.State.WaitUserInput);
		}

		private void WaitFinishFadeIn()
		{
			if (!this._animatorGroup.isPlaying.Value)
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
			}
		}

		/// <summary>
		/// Per-frame step of WaitUserInput. It runs a queued button action at most once.
		/// </summary>
		private void Main()
		{
			this.InvokeActionOnce(ref this._buttonAction);
		}

		/// <summary>
		/// The action is taken by ref, so this clears the caller's own field. The field is cleared
		/// after the call, so anything the action stores into that same field is dropped.
		/// </summary>
		private void InvokeActionOnce(ref Action action)
		{
			if (action != null)
			{
				action();
				action = null;
			}
		}

		/// <summary>
		/// The close callback is set before Open, so the dialog's result is always routed. While
		/// the dialog is open, UpdateArrangeDialog drives it, and only the callback moves the state
		/// on.
		/// </summary>
		private void ShowArrangeDialog()
		{
			if (this._deckArrangeDialog != null)
			{
				this._deckArrangeDialog.SetCloseAction(delegate(DeckArrangeDialog.ButtonState state)
				{
					// Only the OK result with a non-null arranged deck applies the
					// rearrangement. Any other result returns to input without changes.
					if (state == DeckArrangeDialog.ButtonState.OK)
					{
						Deck arrangedDeck = this._deckArrangeDialog.ArrangedDeck;
						if (arrangedDeck != null)
						{
							this._arrangedDeck = arrangedDeck;
							// Direction None also clears _needFadeAnimator, so after ApplyData the
							// screen goes straight to WaitUserInput.
							this.SetArrowDirection(UnitWindowControl.ArrowDirection.None);
							this.ChangeState(UnitWindowControl.State.ApplyData);
							return;
						}
					}
					this.ChangeState(UnitWindowControl.State.WaitUserInput);
				});
				this._deckArrangeDialog.Open(this._arrangedDeck);
				this.ChangeState(UnitWindowControl.State.WaitCloseArrangeDialog);
				return;
			}
			this.ChangeState(UnitWindowControl.State.WaitUserInput);
		}

		/// <summary>
		/// Forwards the frame tick to the arrange dialog. This state never changes state itself.
		/// </summary>
		private void UpdateArrangeDialog()
		{
			if (this._deckArrangeDialog != null)
			{
				this._deckArrangeDialog.Update();
			}
		}

		/// <summary>
		/// A missing dialog returns to input. The condition is reset to Default before showing. OK
		/// stores the dialog's condition and leads to SetAutoDeck; any other result returns to
		/// input.
		/// </summary>
		private void ShowAutoDeckConditionDialog()
		{
			if (this._autoDeckConditionDialog == null)
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
				return;
			}
			this._autoDeckConditionDialog.SetCloseAction(delegate(AutoDeckConditionDialog.ButtonState state)
			{
				if (state != AutoDeckConditionDialog.ButtonState.OK)
				{
					this.ChangeState(UnitWindowControl.State.WaitUserInput);
				}
				else
				{
					this._autoDeckCondition = this._autoDeckConditionDialog.GetCondition();
					this.ChangeState(UnitWindowControl.State.SetAutoDeck);
				}
			});
			this._autoDeckCondition = AutoDeckDirector.AutoDeckCondition.Default;
			this._autoDeckConditionDialog.Show();
			this.ChangeState(UnitWindowControl.State.WaitCloseDialog);
		}

		private void WaitCloseDialog()
		{
			if (this._dialog == null)
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
				return;
			}
			if (this._dialog.gameObject.activeSelf)
			{
				return;
			}
			// The confirm action runs before the state change. For example, OnBack's action
			// discards the arrangement and calls HeaderControl.OnBack, and then the recorded state
			// Finish is entered.
			if (this._dialog.result == DialogControl.DialogResult.Yes)
			{
				this.InvokeActionOnce(ref this._confirmDialogAction);
				this.ChangeState(this._nextStateWhenDialogIsConfirm);
			}
			else
			{
				this.InvokeActionOnce(ref this._cancelDialogAction);
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
			}
			// Resets every shared dialog field, including dontCloseBlocker and the stored result,
			// so the next Show step starts from a blank slate.
			this._confirmDialogAction = null;
			this._cancelDialogAction = null;
			this._nextStateWhenDialogIsConfirm = UnitWindowControl.State.None;
			this._dialog.result = DialogControl.DialogResult.None;
			this._dialog.dontCloseBlocker = false;
			this._dialog = null;
		}

		/// <summary>
		/// AutoDeckDirector edits the working deck through ref. The baseline is untouched, so the
		/// change counts as unsaved until confirmed.
		/// </summary>
		private void SetAutoDeck()
		{
			AutoDeckDirector.SetAuto(ref this._arrangedDeck, this._autoDeckCondition);
			this.SetArrowDirection(UnitWindowControl.ArrowDirection.None);
			this.ChangeState(UnitWindowControl.State.ApplyData);
		}

		/// <summary>
		/// Does nothing but return to input when there is no header. The Yes button is labelled
		/// with the same text as the caption, and Yes leads to DissolutionDeck.
		/// </summary>
		private void ShowDissolutionConfirmDialog()
		{
			if (!HeaderControl.IsAlive())
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
				return;
			}
			string text = this.GetMessage(0x2719, new object[0]);
			string caption = this.GetMessage(0x271A, new object[0]);
			this._dialog = HeaderControl.ShowConfirmDialog(text, caption, caption, "キャンセル", null, null, false);
			this._nextStateWhenDialogIsConfirm = UnitWindowControl.State.DissolutionDeck;
			this.ChangeState(UnitWindowControl.State.WaitCloseDialog);
		}

		/// <summary>
		/// Only the working copy is dissolved. Nothing reaches the server until the confirm path
		/// runs.
		/// </summary>
		private void DissolutionDeck()
		{
			DeckUtility.DissolutionDeck(ref this._arrangedDeck);
			this.SetArrowDirection(UnitWindowControl.ArrowDirection.None);
			this.ChangeState(UnitWindowControl.State.ApplyData);
		}

		/// <summary>
		/// Routing after a valid deck: in the tutorial or with no change it shows success without a
		/// request. A changed deck with a repeated card in one team goes to the duplicate alert;
		/// otherwise it goes to DetermineDeck.
		/// </summary>
		private void CheckDeck()
		{
			if (this._beforeDeck == null || this._arrangedDeck == null)
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
				return;
			}
			if (!this.IsValidDeck())
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
				return;
			}
			bool isTutorial = LocalSaveData.Instance.IsTutorial();
			bool isChanged = DeckUtility.HasBeenChangedDeck(this._beforeDeck, this._arrangedDeck);
			if (isTutorial || !isChanged)
			{
				this.ChangeState(UnitWindowControl.State.ShowSuccessDetermineDeck);
			}
			else if (!DeckUtility.IsNotDuplicatedCardInfoUidInTheSameTeam(this._arrangedDeck))
			{
				this.ChangeState(UnitWindowControl.State.ShowDuplicatedCardAlertDialog);
			}
			else
			{
				this.ChangeState(UnitWindowControl.State.DetermineDeck);
			}
		}

		/// <summary>
		/// Checks run in order: the leader-and-tank rule, the set-or-not rule, then capacity. The
		/// first failure returns false. The first two failures show an alert and record
		/// WaitUserInput as the Yes target; the capacity failure shows nothing.
		/// </summary>
		private bool IsValidDeck()
		{
			if (!DeckUtility.IsSetBothLeaderAndTankToDeckLeader(this._arrangedDeck))
			{
				string caption = this.GetMessage(0x464D, new object[0]);
				string text = this.GetMessage(0x271C, new object[0]);
				this._dialog = HeaderControl.ShowAlertDialog(text, caption, "OK", null, false);
				this._nextStateWhenDialogIsConfirm = UnitWindowControl.State.WaitUserInput;
				this.ChangeState(UnitWindowControl.State.WaitCloseDialog);
				return false;
			}
			if (!DeckUtility.IsSetOrNotBothLeaderAndTank(this._arrangedDeck))
			{
				string text = this.GetMessage(0x271D, new object[0]);
				this._dialog = HeaderControl.ShowAlertDialog(text, null, "OK", null, false);
				this._nextStateWhenDialogIsConfirm = UnitWindowControl.State.WaitUserInput;
				this.ChangeState(UnitWindowControl.State.WaitCloseDialog);
				return false;
			}
			if (!DeckUtility.DoesNotHaveCapacityOver(this._arrangedDeck))
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
				return false;
			}
			return true;
		}

		/// <summary>
		/// This alert sets dontCloseBlocker, which WaitCloseDialog resets afterwards. Yes leads to
		/// ExceptDuplicatedCard; any other result returns to input with nothing saved.
		/// </summary>
		private void ShowDuplicatedCardAlertDialog()
		{
			if (!HeaderControl.IsAlive())
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
				return;
			}
			string caption = this.GetMessage(0x422C, new object[0]);
			string text = this.GetMessage(0x3FF5, new object[0]);
			this._dialog = HeaderControl.ShowAlertDialog(text, caption, "OK", null, false);
			this._dialog.dontCloseBlocker = true;
			this._nextStateWhenDialogIsConfirm = UnitWindowControl.State.ExceptDuplicatedCard;
			this.ChangeState(UnitWindowControl.State.WaitCloseDialog);
		}

		/// <summary>
		/// Removes the duplicates from the working deck, then sends it without running CheckDeck
		/// again.
		/// </summary>
		private void ExceptDuplicatedCard()
		{
			DeckUtility.ExceptDuplicatedCard(ref this._arrangedDeck);
			this.ChangeState(UnitWindowControl.State.DetermineDeck);
		}

		/// <summary>
		/// The response is cleared before the request starts, so a reply from an earlier save
		/// cannot satisfy WaitResponseTeamSet.
		/// </summary>
		private void DetermineDeck()
		{
			this._teamSetResponse = null;
			base.StartCoroutine(ApiControl.TeamSet(this._arrangedDeck, delegate(ApiTeamSet res)
			{
				this._teamSetResponse = res.response;
			}));
			this.ChangeState(UnitWindowControl.State.WaitResponseTeamSet);
		}

		/// <summary>
		/// Polls every frame. If the callback never stores a response, the state stays here. After
		/// a reply, the baseline and PlayerStatus both take clones of the sent deck, so
		/// HasBeenChangedDeck sees no change.
		/// </summary>
		private void WaitResponseTeamSet()
		{
			if (this._teamSetResponse != null)
			{
				this._beforeDeck = Deck.Clone(this._arrangedDeck);
				PlayerStatus.current.currentDeck = Deck.Clone(this._arrangedDeck);
				this.ChangeState(UnitWindowControl.State.ShowSuccessDetermineDeck);
			}
		}

		/// <summary>
		/// The success dialog is not stored in _dialog, so no state waits for it to close. Setting
		/// currentDeckIndex to number-1 (deck 2 gives index 1) makes the confirm button disabled
		/// after ApplyData.
		/// </summary>
		private void ShowSuccessDetermineDeck()
		{
			if (!HeaderControl.IsAlive())
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
				return;
			}
			string caption = this.GetMessage(0x422B, new object[0]);
			string text = this.GetMessage(0x2ED2, new object[0]);
			HeaderControl.ShowAlertDialog(text, caption, "OK", null, false);
			PlayerStatus.current.currentDeckIndex = this._arrangedDeck.number - 1;
			this.SetArrowDirection(UnitWindowControl.ArrowDirection.None);
			this.ChangeState(UnitWindowControl.State.ApplyData);
		}

		/// <summary>
		/// Switches to the previous deck with direction Left, so the path is FadeOut, ApplyData and
		/// FadeIn before returning to input.
		/// </summary>
		private void MovePrevDeck()
		{
			this.SetNextDeck(false);
			this.SetArrowDirection(UnitWindowControl.ArrowDirection.Left);
			this.ChangeState(UnitWindowControl.State.FadeOut);
		}

		/// <summary>
		/// Same path as MovePrevDeck, forward through the list with direction Right.
		/// </summary>
		private void MoveNextDeck()
		{
			this.SetNextDeck(true);
			this.SetArrowDirection(UnitWindowControl.ArrowDirection.Right);
			this.ChangeState(UnitWindowControl.State.FadeOut);
		}

		private void SetNextDeck(bool isNext)
		{
			int count = PlayerStatus.current.deckList.Count;
			int index = this._arrangedDeck.number - 1;
			// Wraps around the list. Deck numbers are 1-based, so index is 0-based. With 5 decks
			// at index 0, Prev gives (0-1+5)%5 = 4 and Next from index 4 gives 0. An empty
			// deckList would divide by zero.
			int nextIndex = (!isNext) ? ((index - 1 + count) % count) : ((index + 1) % count);
			Deck deck = PlayerStatus.current.deckList[nextIndex];
			// Both fields take clones of the list entry, so unsaved edits to the old deck are
			// dropped and the new deck starts unchanged.
			this._beforeDeck = Deck.Clone(deck);
			this._arrangedDeck = Deck.Clone(deck);
		}

		/// <summary>
		/// Shared discard-changes confirmation. Callers set _confirmDialogAction and
		/// _cancelDialogAction before calling, and Yes enters nextState. Without a header it
		/// returns to input and no action runs.
		/// </summary>
		private void ShowConfirmResetDeckDialog(UnitWindowControl.State nextState)
		{
			if (!HeaderControl.IsAlive())
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
				return;
			}
			GameControl.SetBlockObject(null);
			string caption = this.GetMessage(0x422D, new object[0]);
			string text = this.GetMessage(0x271B, new object[0]);
			this._dialog = HeaderControl.ShowConfirmDialog(text, caption, "OK", "キャンセル", null, null, false);
			this._nextStateWhenDialogIsConfirm = nextState;
			this.ChangeState(UnitWindowControl.State.WaitCloseDialog);
		}

		/// <summary>
		/// An empty scene name returns to input. The screen blocks first, then loads the scene.
		/// Home gets its own flag set and title uid 0, while other scenes use the uid stored by
		/// OnEdit. Both fields are cleared afterwards, so the next call with no new name returns to
		/// input.
		/// </summary>
		private void GoNextScene()
		{
			if (this._nextSceneName.IsNullOrEmpty())
			{
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
				return;
			}
			GameControl.SetBlockObject(GameControl.current.gameObject);
			if (this._nextSceneName == "Home")
			{
				GameControl.GotoScene(this._nextSceneName, true, false, false, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
			}
			else
			{
				GameControl.GotoScene(this._nextSceneName, true, true, true, HeaderControl.StaminaType.Stamina, 1u, this._nextHeaderTitleUid, true, 15f, 100f, null);
			}
			this._nextSceneName = string.Empty;
			this._nextHeaderTitleUid = 0u;
			this.ChangeState(UnitWindowControl.State.Finish);
		}

		/// <summary>
		/// Removes the header handlers and empties the table. ChangeState(None) then finds no entry
		/// and leaves _stateMethod null. Start rebuilds the table only when it is null, not when it
		/// is empty.
		/// </summary>
		private void Finish()
		{
			if (HeaderControl.IsAlive())
			{
				HeaderControl.RemoveState(new Action(this.OnBack));
				HeaderControl.RemoveHome(new Action(this.OnHome));
			}
			this.ClearRunMethodTable();
			this._stateMethod = null;
			this.ChangeState(UnitWindowControl.State.None);
		}

		/// <summary>
		/// Returns an empty string while the OutGameText group is not ready, so labels show blank
		/// text instead of failing.
		/// </summary>
		private string GetMessage(int msgId, params object[] args)
		{
			if (!Message.MessageManager.Instance.IsReadyGroup(DBaccessor.MESSAGEGROUP.Defs.OutGameText))
			{
				return string.Empty;
			}
			return Message.MessageManager.Instance.GetMessage((uint)msgId, args);
		}

		/// <summary>
		/// The handlers below share one pattern. Each does nothing unless its button is assigned
		/// and the state is WaitUserInput, and it only queues a delegate for Main. A second press
		/// before the next frame replaces the queued action.
		/// </summary>
		private void OnArrange()
		{
			if (this._arrangeButton == null)
			{
				return;
			}
			if (this._currentState != UnitWindowControl.State.WaitUserInput)
			{
				return;
			}
			this._buttonAction = delegate()
			{
				if (this._deckArrangeDialog != null)
				{
					this.ChangeState(UnitWindowControl.State.ShowArrangeDialog);
				}
				else
				{
					this.ChangeState(UnitWindowControl.State.WaitUserInput);
				}
			};
		}

		/// <summary>
		/// Toggles the leader display on every non-null panel and stays in WaitUserInput. The deck
		/// is not changed.
		/// </summary>
		private void OnSwitch()
		{
			if (this._switchImageButton == null)
			{
				return;
			}
			if (this._currentState != UnitWindowControl.State.WaitUserInput)
			{
				return;
			}
			this._buttonAction = delegate()
			{
				for (int i = 0; i < this._teamData.Length; i++)
				{
					if (!(this._teamData[i] == null))
					{
						this._teamData[i].ChangeLeaderState();
					}
				}
				this.ChangeState(UnitWindowControl.State.WaitUserInput);
			};
		}

		private void OnAuto()
		{
			if (this._autoButton == null)
			{
				return;
			}
			if (this._currentState != UnitWindowControl.State.WaitUserInput)
			{
				return;
			}
			this._buttonAction = delegate()
			{
				this.ChangeState(UnitWindowControl.State.ShowAutoDeckConditionDialog);
			};
		}

		private void OnDissolution()
		{
			if (this._dissolutionButton == null)
			{
				return;
			}
			if (this._currentState != UnitWindowControl.State.WaitUserInput)
			{
				return;
			}
			this._buttonAction = delegate()
			{
				this.ChangeState(UnitWindowControl.State.ShowDissolutionConfirmDialog);
			};
		}

		/// <summary>
		/// Queues the save path that starts at CheckDeck.
		/// </summary>
		private void OnConfirm()
		{
			if (this._confirmButton == null)
			{
				return;
			}
			if (this._currentState != UnitWindowControl.State.WaitUserInput)
			{
				return;
			}
			this._buttonAction = delegate()
			{
				this.ChangeState(UnitWindowControl.State.CheckDeck);
			};
		}

		/// <summary>
		/// With unsaved changes it asks first. Yes discards the PlayerStatus arrangement and moves
		/// to the previous deck, and any other result stays on this deck. Without changes it moves
		/// at once.
		/// </summary>
		private void OnLeftArrow()
		{
			if (this._leftArrowButton == null)
			{
				return;
			}
			if (this._currentState != UnitWindowControl.State.WaitUserInput)
			{
				return;
			}
			this._buttonAction = delegate()
			{
				if (DeckUtility.HasBeenChangedDeck(this._beforeDeck, this._arrangedDeck))
				{
					this._confirmDialogAction = delegate()
					{
						PlayerStatus.current.DiscardDeckAndTeamArrange();
					};
					this.ShowConfirmResetDeckDialog(UnitWindowControl.State.MovePrevDeck);
				}
				else
				{
					this.ChangeState(UnitWindowControl.State.MovePrevDeck);
				}
			};
		}

		/// <summary>
		/// Mirror of OnLeftArrow that moves forward through the list.
		/// </summary>
		private void OnRightArrow()
		{
			if (this._rightArrowButton == null)
			{
				return;
			}
			if (this._currentState != UnitWindowControl.State.WaitUserInput)
			{
				return;
			}
			this._buttonAction = delegate()
			{
				if (DeckUtility.HasBeenChangedDeck(this._beforeDeck, this._arrangedDeck))
				{
					this._confirmDialogAction = delegate()
					{
						PlayerStatus.current.DiscardDeckAndTeamArrange();
					};
					this.ShowConfirmResetDeckDialog(UnitWindowControl.State.MoveNextDeck);
				}
				else
				{
					this.ChangeState(UnitWindowControl.State.MoveNextDeck);
				}
			};
		}

		/// <summary>
		/// Ignores a None button, a null team, or a press outside WaitUserInput.
		/// </summary>
		private void OnEdit(TeamDataControl.ButtonState button, Team team)
		{
			if (button == TeamDataControl.ButtonState.None)
			{
				return;
			}
			if (team == null)
			{
				return;
			}
			if (this._currentState != UnitWindowControl.State.WaitUserInput)
			{
				return;
			}
			this._buttonAction = delegate()
			{
				// Removes this screen's handlers and writes both decks into PlayerStatus as
				// clones. WaitLoading reads currentDeck and arrangedDeck back when UnitEdit is
				// loaded again. The swap fields are cleared so OnBackUnitEdit sees only the choice
				// made in the next scene.
				HeaderControl.RemoveState(new Action(this.OnBack));
				HeaderControl.RemoveHome(new Action(this.OnHome));
				PlayerStatus.current.currentDeck = Deck.Clone(this._beforeDeck);
				PlayerStatus.current.arrangedDeck = Deck.Clone(this._arrangedDeck);
				PlayerStatus.current.currentTeam = team;
				PlayerStatus.current.switchedCard = null;
				PlayerStatus.current.targetCard = null;
				PlayerStatus.current.switchedTank = null;
				PlayerStatus.current.targetTank = null;
				// Each case pushes a back handler that returns to UnitEdit, then sets a scene name
				// and title uid for GoNextScene. Any other button value sets neither field and
				// leaves the state unchanged.
				switch (button)
				{
				case TeamDataControl.ButtonState.LeaderEdit:
					PlayerStatus.current.switchedCard = team.Leader;
					PlayerStatus.current.targetCard = team.Leader;
					LocalSaveData.Instance.listMode = ListControl.ListMode.CardTeamEdit;
					PlayerStatus.current.targetPos = Team.EditPosision.Leader;
					HeaderControl.PushState(delegate()
					{
						UnitWindowControl.OnBackUnitEdit(this._isActiveHomeButton);
					});
					this._nextSceneName = "CardAndTankList";
					this._nextHeaderTitleUid = 10123u;
					this.ChangeState(UnitWindowControl.State.GoNextScene);
					break;
				case TeamDataControl.ButtonState.LeaderDetail:
					PlayerStatus.current.switchedCard = team.Leader;
					PlayerStatus.current.targetCard = team.Leader;
					HeaderControl.PushState(delegate()
					{
						UnitWindowControl.OnBackUnitEdit(this._isActiveHomeButton);
					});
					this._nextSceneName = "CardDetail_002";
					this._nextHeaderTitleUid = 10116u;
					this.ChangeState(UnitWindowControl.State.GoNextScene);
					break;
				case TeamDataControl.ButtonState.TankEdit:
					PlayerStatus.current.switchedTank = team.tank;
					PlayerStatus.current.targetTank = team.tank;
					LocalSaveData.Instance.listMode = ListControl.ListMode.TankTeamEdit;
					PlayerStatus.current.targetPos = Team.EditPosision.Tank;
					HeaderControl.PushState(delegate()
					{
						UnitWindowControl.OnBackUnitEdit(this._isActiveHomeButton);
					});
					this._nextSceneName = "CardAndTankList";
					this._nextHeaderTitleUid = 10123u;
					this.ChangeState(UnitWindowControl.State.GoNextScene);
					break;
				case TeamDataControl.ButtonState.TeamEdit:
					PlayerStatus.current.currentTeam = team;
					PlayerStatus.current.arrangedTeam = Team.Clone(team);
					HeaderControl.PushState(delegate()
					{
						UnitWindowControl.OnBackUnitEdit(this._isActiveHomeButton);
					});
					this._nextSceneName = "TeamEdit_002";
					this._nextHeaderTitleUid = 15032u;
					this.ChangeState(UnitWindowControl.State.GoNextScene);
					break;
				}
			};
		}

		/// <summary>
		/// Static and driven only by PlayerStatus.current, so it runs from other scenes. It returns
		/// while blocked. A differing card pair or tank pair is applied to arrangedDeck at the
		/// team's IndexOfDeck, then all swap fields are cleared before UnitEdit is reloaded.
		/// </summary>
		private static void OnBackUnitEdit(bool needHome)
		{
			if (GameControl.IsBlocked(GameControl.current.gameObject))
			{
				return;
			}
			if (PlayerStatus.current.switchedCard != PlayerStatus.current.targetCard)
			{
				DeckUtility.SetCard(ref PlayerStatus.current.arrangedDeck, PlayerStatus.current.currentTeam.IndexOfDeck, PlayerStatus.current.targetPos, PlayerStatus.current.switchedCard, PlayerStatus.current.targetCard);
			}
			if (PlayerStatus.current.switchedTank != PlayerStatus.current.targetTank)
			{
				DeckUtility.SetTank(ref PlayerStatus.current.arrangedDeck, PlayerStatus.current.currentTeam.IndexOfDeck, PlayerStatus.current.switchedTank, PlayerStatus.current.targetTank);
			}
			PlayerStatus.current.switchedCard = null;
			PlayerStatus.current.targetCard = null;
			PlayerStatus.current.switchedTank = null;
			PlayerStatus.current.targetTank = null;
			GameControl.SetBlockObject(GameControl.current.gameObject);
			GameControl.GotoScene("UnitEdit", true, true, needHome, HeaderControl.StaminaType.Stamina, 1u, 10123u, true, 15f, 100f, null);
		}

		/// <summary>
		/// Outside WaitUserInput it pushes itself back to HeaderControl and does nothing more;
		/// while blocked it does nothing. Unsaved changes outside the tutorial ask first. Yes
		/// discards the arrangement, goes back and ends in Finish, and cancel pushes OnBack again.
		/// With no changes it removes both handlers, goes back and finishes.
		/// </summary>
		private void OnBack()
		{
			if (this._currentState != UnitWindowControl.State.WaitUserInput)
			{
				HeaderControl.PushState(new Action(this.OnBack));
				return;
			}
			if (GameControl.IsBlocked(GameControl.current.gameObject))
			{
				return;
			}
			this._buttonAction = delegate()
			{
				bool isTutorial = LocalSaveData.Instance.IsTutorial();
				bool isChanged = DeckUtility.HasBeenChangedDeck(this._beforeDeck, this._arrangedDeck);
				if (!isTutorial && isChanged)
				{
					this._confirmDialogAction = delegate()
					{
						GameControl.SetBlockObject(null);
						PlayerStatus.current.DiscardDeckAndTeamArrange();
						HeaderControl.OnBack();
					};
					this._cancelDialogAction = delegate()
					{
						HeaderControl.PushState(new Action(this.OnBack));
					};
					this.ShowConfirmResetDeckDialog(UnitWindowControl.State.Finish);
				}
				else
				{
					GameControl.SetBlockObject(null);
					HeaderControl.RemoveState(new Action(this.OnBack));
					HeaderControl.RemoveHome(new Action(this.OnHome));
					HeaderControl.OnBack();
					this.ChangeState(UnitWindowControl.State.Finish);
				}
			};
		}

		/// <summary>
		/// Same flow as OnBack, with two differences: unsaved changes ask even in the tutorial, and
		/// only the home handler is removed.
		/// </summary>
		private void OnHome()
		{
			if (this._currentState != UnitWindowControl.State.WaitUserInput)
			{
				HeaderControl.PushHome(new Action(this.OnHome));
				return;
			}
			if (GameControl.IsBlocked(GameControl.current.gameObject))
			{
				return;
			}
			this._buttonAction = delegate()
			{
				if (DeckUtility.HasBeenChangedDeck(this._beforeDeck, this._arrangedDeck))
				{
					this._confirmDialogAction = delegate()
					{
						GameControl.SetBlockObject(null);
						PlayerStatus.current.DiscardDeckAndTeamArrange();
						HeaderControl.OnHome();
					};
					this._cancelDialogAction = delegate()
					{
						HeaderControl.PushHome(new Action(this.OnHome));
					};
					this.ShowConfirmResetDeckDialog(UnitWindowControl.State.Finish);
				}
				else
				{
					GameControl.SetBlockObject(null);
					HeaderControl.RemoveHome(new Action(this.OnHome));
					HeaderControl.OnHome();
					this.ChangeState(UnitWindowControl.State.Finish);
				}
			};
		}

		private void ClearRunMethodTable()
		{
			if (this._stateMethodTable != null)
			{
				this._stateMethodTable.Clear();
			}
		}

		/// <summary>
		/// The first registration for a state wins, and later duplicates are ignored.
		/// </summary>
		private void RegisterRunMethod(UnitWindowControl.State state, Action action)
		{
			if (!this._stateMethodTable.ContainsKey(state))
			{
				this._stateMethodTable.Add(state, action);
			}
		}

		/// <summary>
		/// A state with no entry, such as None or any state after Finish, sets _stateMethod to
		/// null, so Update idles.
		/// </summary>
		private void ChangeState(UnitWindowControl.State state)
		{
			this._currentState = state;
			this._stateMethodTable.TryGetValue(this._currentState, out this._stateMethod);
		}

		/// <summary>
		/// Each valid direction is added once and marked right away. This runs only from Start.
		/// </summary>
		private void RegisterArrowClickAnimator(UnitWindowControl.ArrowDirection direction, UnitWindowControl.ArrowAnimatorGroupName animatorGroupName)
		{
			// A direction whose fade-in or fade-out name is empty is never registered. FadeOut then
			// skips the animation and goes to ApplyData, and FadeIn goes straight to WaitUserInput.
			if (animatorGroupName.FadeIn.IsNullOrEmpty() || animatorGroupName.FadeOut.IsNullOrEmpty())
			{
				return;
			}
			if (!this._arrowClickAnimationGroup.ContainsKey(direction))
			{
				this._arrowClickAnimationGroup.Add(direction, animatorGroupName);
				this.MarkAnimatorGroup(direction);
			}
		}

		/// <summary>
		/// Leaves the last marked names on _animatorGroup. FadeOut and FadeIn set their own group
		/// name before playing.
		/// </summary>
		private void MarkAnimatorGroup(UnitWindowControl.ArrowDirection direction)
		{
			if (this._arrowClickAnimationGroup.ContainsKey(direction))
			{
				UnitWindowControl.ArrowAnimatorGroupName arrowAnimatorGroupName = this._arrowClickAnimationGroup[direction];
				this._animatorGroup.fadeInGroup = arrowAnimatorGroupName.FadeIn;
				this._animatorGroup.fadeOutGroup = arrowAnimatorGroupName.FadeOut;
				this._animatorGroup.Mark();
			}
		}

		/// <summary>
		/// None turns fading off. Left and Right turn it on.
		/// </summary>
		private void SetArrowDirection(UnitWindowControl.ArrowDirection direction)
		{
			this._arrowDirection = direction;
			this._needFadeAnimator = (direction != UnitWindowControl.ArrowDirection.None);
		}

		/// <summary>
		/// Serialized so the current step can be inspected in the editor. Every input handler
		/// checks this against WaitUserInput.
		/// </summary>
		[SerializeField]
		private UnitWindowControl.State _currentState;

		/// <summary>
		/// Maps each State to its per-frame method. It is built in Start and emptied in Finish.
		/// </summary>
		private Dictionary<UnitWindowControl.State, Action> _stateMethodTable;

		/// <summary>
		/// The method Update calls. It is null before the first ChangeState and after Finish.
		/// </summary>
		private Action _stateMethod;

		/// <summary>
		/// Pending input, consumed by Main through InvokeActionOnce.
		/// </summary>
		private Action _buttonAction;

		[SerializeField]
		private UnitWindowControl.ArrowDirection _arrowDirection;

		private Dictionary<UnitWindowControl.ArrowDirection, UnitWindowControl.ArrowAnimatorGroupName> _arrowClickAnimationGroup;

		/// <summary>
		/// Only SetArrowDirection changes this after Start. It decides whether WaitFinishApplyData
		/// fades in.
		/// </summary>
		private bool _needFadeAnimator;

		[Space]
		[SerializeField]
		private CompositeAnimatorGroup _animatorGroup;

		[SerializeField]
		private ButtonAdapter _leftArrowButton;

		[SerializeField]
		private ButtonAdapter _rightArrowButton;

		/// <summary>
		/// A default pair has null names and is therefore never registered.
		/// </summary>
		[SerializeField]
		private UnitWindowControl.ArrowAnimatorGroupName _toLeft_animatorGroupName = default(UnitWindowControl.ArrowAnimatorGroupName);

		[SerializeField]
		private UnitWindowControl.ArrowAnimatorGroupName _toRight_animatorGroupName = default(UnitWindowControl.ArrowAnimatorGroupName);

		[Space]
		[SerializeField]
		private ButtonAdapter _arrangeButton;

		[SerializeField]
		private ButtonAdapter _switchImageButton;

		[SerializeField]
		private ButtonAdapter _autoButton;

		[SerializeField]
		private ButtonAdapter _dissolutionButton;

		[SerializeField]
		private ButtonAdapter _confirmButton;

		[SerializeField]
		private Text _unitNumberText;

		[SerializeField]
		private Text _totalPowerNumberText;

		/// <summary>
		/// Panel i shows team i of the arranged deck.
		/// </summary>
		[SerializeField]
		[NamedArray(new string[]
		{
			"Team1",
			"Team2",
			"Team3",
			"Team4",
			"Team5"
		})]
		private TeamDataControl[] _teamData;

		[SerializeField]
		private AutoDeckConditionDialog _autoDeckConditionDialog;

		/// <summary>
		/// Set to Default before the auto dialog opens and read by SetAutoDeck.
		/// </summary>
		private AutoDeckDirector.AutoDeckCondition _autoDeckCondition;

		[SerializeField]
		private DeckArrangeDialog _deckArrangeDialog;

		/// <summary>
		/// The dialog WaitCloseDialog watches. It is nulled after every close.
		/// </summary>
		private DialogControl _dialog;

		/// <summary>
		/// The state WaitCloseDialog enters on Yes. It is reset to None after each close.
		/// </summary>
		private UnitWindowControl.State _nextStateWhenDialogIsConfirm;

		private Action _confirmDialogAction;

		private Action _cancelDialogAction;

		/// <summary>
		/// Baseline for HasBeenChangedDeck. It is replaced on load, deck switch and a successful
		/// save.
		/// </summary>
		private Deck _beforeDeck;

		/// <summary>
		/// Working copy that all edits change and that TeamSet sends.
		/// </summary>
		private Deck _arrangedDeck;

		/// <summary>
		/// Scene name and title uid prepared by OnEdit for GoNextScene, and cleared there.
		/// </summary>
		private string _nextSceneName;

		private uint _nextHeaderTitleUid;

		/// <summary>
		/// Null until the TeamSet callback fires; WaitResponseTeamSet watches for it.
		/// </summary>
		private ApiTeamSet.Response _teamSetResponse;

		private bool _isActiveHomeButton;

		/// <summary>
		/// Fade-in and fade-out group names for one arrow direction. Both must be non-empty for the
		/// pair to be used.
		/// </summary>
		[Serializable]
		private struct ArrowAnimatorGroupName
		{
			public ArrowAnimatorGroupName(string fadeIn = null, string fadeOut = null)
			{
				this.FadeIn = fadeIn;
				this.FadeOut = fadeOut;
			}

			public string FadeIn;

			public string FadeOut;
		}

		/// <summary>
		/// None means no fade animation: FadeOut and FadeIn do not advance with it.
		/// </summary>
		private enum ArrowDirection
		{
			None,
			Left,
			Right
		}

		/// <summary>
		/// Steps of the machine. Each value except None is registered in Start.
		/// </summary>
		private enum State
		{
			None,
			FadeOut,
			WaitFinishFadeOut,
			Load,
			WaitLoading,
			ApplyData,
			WaitFinishApplyData,
			FadeIn,
			WaitFinishFadeIn,
			WaitUserInput,
			MovePrevDeck,
			MoveNextDeck,
			ShowAutoDeckConditionDialog,
			SetAutoDeck,
			ShowDissolutionConfirmDialog,
			DissolutionDeck,
			ShowArrangeDialog,
			WaitCloseArrangeDialog,
			CheckDeck,
			ShowDuplicatedCardAlertDialog,
			ExceptDuplicatedCard,
			DetermineDeck,
			WaitResponseTeamSet,
			ShowSuccessDetermineDeck,
			WaitCloseDialog,
			GoNextScene,
			Finish
		}
	}
}
