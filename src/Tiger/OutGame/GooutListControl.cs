/*
 * Drives a list of outing slots. After requesting the slot list, it binds each child GooutListData
 * row to a travel stage, fills the rows from the player's travel list, and routes the destination
 * selector's callbacks into the row currently held in target. Every button handler goes through
 * CanTuch, which stores the clicked row in target and refuses input while the object is blocked, a
 * flow is running in coroutineBuff or a result animation is playing. Each flow (departure, cancel,
 * forced end, result) runs as a coroutine and ends by releasing coroutineBuff and the block
 * object, and most flows also clear target. Update pushes server time into every row each frame so
 * rows can count down and switch to their result state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class GooutListControl : MonoBehaviour
	{
		public bool itemEfficiencyUp;
		public GooutDialogControl gooutDialogControl;
		public GooutResultControl gooutResult;
		public DestinationSelectControl destinationSelect;
		public DialogControl callDialog;
		public Button callDialogCancelButton;

		public Button callDialogForceEndButton;

		public GameObject controlTargetObj;

		public CompositeAnimator controlTargetIn;

		public CompositeAnimator controlTargetOut;

		private GooutListData[] dataList;

		private Coroutine coroutineBuff;

		private Coroutine setInfoCoroutine;

		private Coroutine toContinueCoroutine;

		private GooutListData target;

		/// <summary>
		/// Returns true when at least one slot has a character known to the character table and an
		/// end time at or before the current server Unix time. A null or empty travel list gives
		/// false.
		/// </summary>
		public static bool ExistEndGoout()
		{
			List<Caltenex.WebNetwork.NwoGooutslot> nwoGooutslots = PlayerStatus.current.travleList;
			if (nwoGooutslots.IsNullOrEmpty())
			{
				return false;
			}
			long nowTime = Caltenex.WebNetwork.Utility.NowServerUnixTime();
			return nwoGooutslots.Exists((Caltenex.WebNetwork.NwoGooutslot a) =>
			{
				return a != null && DBaccessor.DB.Instance.CharacterInfo.HasUIDRecord(a.character_id) && a.endtime_at <= nowTime;
			});
		}


		/// <summary>
		/// Must be run as a coroutine before the list is used. It waits for the list request, sets
		/// up the rows, then waits until the destination selector reports it is set up.
		/// </summary>
		public IEnumerator SetupList()
		{
			yield return base.StartCoroutine(ApiControl.GooutList(null));

			// Rows are taken in hierarchy order under controlTargetObj, and that order pairs row i
			// with stage record i and with slot i of the travel list.
			dataList = controlTargetObj.GetComponentsInChildren<GooutListData>();
			if (dataList.IsNullOrEmpty())
			{
				yield break;
			}

			uint stageNum = DBaccessor.DB.Instance.TravelInfo.GetSize();
			for (int i = 0; i < dataList.Length; i++)
			{
				// Rows beyond the number of stage records stay unconfigured. For example, 5 rows
				// and 3 stage records set up rows 0 to 2 only.
				if (i >= stageNum)
				{
					break;
				}
				if (!(dataList[i] == null))
				{
					dataList[i].Setup(this, DBaccessor.DB.Instance.TravelInfo.GetData(i).uid);
				}
			}
			SetTravleList();
			if (gooutDialogControl != null)
			{
				// Gives the dialog control SetTravleList as a callback, so it can refresh rows by
				// slot id.
				yield return base.StartCoroutine(gooutDialogControl.Setup(SetTravleList));
			}
			if (!(destinationSelect != null))
			{
				yield break;
			}
			destinationSelect.StartSetup();
			// These callbacks write into whichever row is in target, so they only have an effect
			// after CanTuch has stored one.
			destinationSelect.onChangeCharaFunc.Add(SetSelectChara);
			destinationSelect.onChangeStageFunc.Add(SetSelectTime);
			destinationSelect.onChangeUseItemFunc.Add(SetUseItem);
			if (destinationSelect.dialogControl != null)
			{
				// Confirming the selector dialog with Yes starts the departure flow for the stored
				// row.
				destinationSelect.dialogControl.onClose.AddListener(delegate(DialogControl res)
				{
					if (res.result == DialogControl.DialogResult.Yes)
					{
						OnGooutButton();
					}
				});
			}
			do
			{
				yield return null;
			}
			while (!destinationSelect.IsSetup());
		}

		/// <summary>
		/// Copies slot i into row i, up to the shorter of the two lists. A targetId of 0 refreshes
		/// every row; any other value refreshes only the row whose current slotId matches it.
		/// </summary>
		private void SetTravleList(int targetId = 0)
		{
			List<Caltenex.WebNetwork.NwoGooutslot> nwoGooutslots = PlayerStatus.current.travleList;
			if (nwoGooutslots.IsNullOrEmpty<Caltenex.WebNetwork.NwoGooutslot>() || dataList.IsNullOrEmpty<GooutListData>())
			{
				return;
			}
			for (int i = 0; dataList.Length > i && nwoGooutslots.Count > i; i++)
			{
				if ((dataList[i] == null || nwoGooutslots[i] == null) || targetId != 0 && dataList[i].slotId != targetId)
				{
					continue;
				}
				dataList[i].SetData(nwoGooutslots[i]);
			}
		}

		/// <summary>
		/// Stops any running flow and clears target, so CanTuch accepts input again.
		/// </summary>
		private void RemoveSelectCoroutine()
		{
			target = null;
			if (coroutineBuff != null)
			{
				StopCoroutine(coroutineBuff);
				coroutineBuff = null;
			}
		}

		private void Start()
		{
			if (callDialogCancelButton != null)
			{
				callDialogCancelButton.onClick.AddListener(OnCancelButton);
			}

			if (callDialogForceEndButton != null)
			{
				callDialogForceEndButton.onClick.AddListener(OnForceEndButton);
			}
		}

		private void Update()
		{
			if (dataList.IsNullOrEmpty())
			{
				return;
			}
			DateTime now = GetNowTime();
			for (int i = 0; i < dataList.Length; i++)
			{
				if (!(dataList[i] == null))
				{
					dataList[i].UpdateTime(now);
				}
			}
		}

		/// <summary>
		/// Stores the chosen character on the stored row and hands the selector the ids of
		/// characters to exclude. The default of 0 is used to clear the choice when the selector
		/// opens.
		/// </summary>
		private void SetSelectChara(uint charaId = 0u)
		{
			if (!(target == null))
			{
				target.charaId = charaId;
				if (!(destinationSelect == null))
				{
					destinationSelect.SetSelectChara(charaId, GetSelectCharaList(charaId));
				}
			}
		}

		/// <summary>
		/// Collects the characters bound to other rows that are neither Non nor GetReady, skipping
		/// nowSelect. For example, rows holding 4 (Goout), 7 (Result) and 9 (GetReady) with
		/// nowSelect 7 give [4]. With no rows it returns null.
		/// </summary>
		private List<uint> GetSelectCharaList(uint nowSelect = 0u)
		{
			if (dataList.IsNullOrEmpty<GooutListData>())
			{
				return null;
			}
			List<uint> backlist = new List<uint>();
			for (int i = 0; i < dataList.Length; i++)
			{
				if (dataList[i] == null || dataList[i].charaId == 0 || dataList[i].charaId == nowSelect || dataList[i].nowState == GooutListData.State.Non || dataList[i].nowState == GooutListData.State.GetReady)
				{
					continue;
				}
				backlist.Add(dataList[i].charaId);
			}
			return backlist;
		}

		private void SetSelectTime(uint timeId)
		{
			if (!(target == null))
			{
				target.timeId = timeId;
			}
		}

		private void SetUseItem(bool use)
		{
			if (!(target == null))
			{
				target.useItem = use;
			}
		}

		public void OnSetGooutButton(GooutListData setTarget)
		{
			if (CanTuch(setTarget) && !(destinationSelect == null))
			{
				GameControl.SetBlockObject(null);
				SetSelectChara();
				destinationSelect.SetStage(setTarget.stageId);
				destinationSelect.Open(0u, false, 0u);
			}
		}

		/// <summary>
		/// Acts on the row already stored in target, so it depends on an earlier OnSetGooutButton.
		/// </summary>
		public void OnGooutButton()
		{
			if (CanTuch(target))
			{
				coroutineBuff = StartCoroutine(Departure());
			}
		}

		public void OnCallButton(GooutListData setTarget)
		{
			if (!(callDialog == null) && CanTuch(setTarget))
			{
				GameControl.SetBlockObject(null);
				callDialog.Show();
			}
		}

		/// <summary>
		/// Cancel and force-end act on the row that OnCallButton stored when the call dialog
		/// opened.
		/// </summary>
		public void OnCancelButton()
		{
			if (CanTuch(target))
			{
				coroutineBuff = StartCoroutine(Cansel());
			}
		}

		public void OnForceEndButton()
		{
			if (CanTuch(target))
			{
				coroutineBuff = StartCoroutine(ForseEnd());
			}
		}

		public void OnResultButton(GooutListData setTarget)
		{
			if (CanTuch(setTarget))
			{
				coroutineBuff = StartCoroutine(Result());
			}
		}

		/// <summary>
		/// On success this stores setTarget in target as a side effect, and every flow relies on
		/// that.
		/// </summary>
		private bool CanTuch(GooutListData setTarget)
		{
			if (GameControl.IsBlocked(base.gameObject) || setTarget == null || coroutineBuff != null || gooutResult != null && gooutResult.isPlaying)
			{
				return false;
			}
			target = setTarget;
			return true;
		}

		/// <summary>
		/// Called by a row whose countdown ran out. It closes the call dialog only when the dialog
		/// is open for that same row.
		/// </summary>
		public void EndTimeData(GooutListData endData)
		{
			if (target != endData || callDialog == null || !callDialog.isActiveAndEnabled)
			{
				return;
			}
			callDialog.Close(DialogControl.DialogResult.None);
		}

		private IEnumerator Departure()
		{
			if (target == null || gooutDialogControl == null)
			{
				yield break;
			}
			// The choices are captured first so the selector can be reopened with the same values
			// if the trip is not accepted.
			uint charaId = target.charaId;
			uint timeId = target.timeId;
			bool useItem = target.useItem;
			Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1040);
			if (target.useItem)
			{
				yield return base.StartCoroutine(gooutDialogControl.DepartureWithItem(target));
			}
			else
			{
				yield return base.StartCoroutine(gooutDialogControl.Departure(target));
			}
			// Goout here means the server accepted the trip. Otherwise coroutineBuff is released so
			// the list stays usable.
			if (target.nowState == GooutListData.State.Goout)
			{
				yield return StartCoroutine(gooutResult.PlayStart(target));
				InitCoroutine();
			}
			else if (target.useItem && destinationSelect != null)
			{
				// Reopens the selector with the earlier character, item flag and time, so the
				// player can retry.
				destinationSelect.Open(charaId, useItem, timeId);
				coroutineBuff = null;
			}
			else
			{
				GameControl.SetBlockObject(null);
				coroutineBuff = null;
			}
		}

		/// <summary>
		/// The cancel request is sent only for a row in Goout. Afterwards, pushOk decides between a
		/// full reset that closes the call dialog and simply releasing input.
		/// </summary>
		private IEnumerator Cansel()
		{
			if (target != null && target.nowState == GooutListData.State.Goout && gooutDialogControl != null)
			{
				Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1041);
				yield return base.StartCoroutine(gooutDialogControl.Cansel(target));
			}

			if (callDialog != null && gooutDialogControl != null && gooutDialogControl.pushOk)
			{
				InitCoroutine();
				callDialog.Close(DialogControl.DialogResult.None);
			}
			else
			{
				GameControl.SetBlockObject(null);
				coroutineBuff = null;
			}
		}

		/// <summary>
		/// forseEnd becomes true only if the dialog control invokes the callback. Input is released
		/// either way, and the call dialog closes only in that case.
		/// </summary>
		private IEnumerator ForseEnd()
		{
			bool forseEnd = false;
			if (target != null && target.nowState == GooutListData.State.Goout && gooutDialogControl != null)
			{
				yield return base.StartCoroutine(gooutDialogControl.ForseEnd(target, delegate
				{
					forseEnd = true;
				}));
			}

			coroutineBuff = null;
			GameControl.SetBlockObject(null);
			if (callDialog != null && forseEnd)
			{
				callDialog.Close(DialogControl.DialogResult.None);
			}
		}

		/// <summary>
		/// Plays the end animation, refreshes only this row's slot, releases input, then offers to
		/// continue. The continue callback reopens the selector with the same character and item
		/// flag, and with time id 0.
		/// </summary>
		private IEnumerator Result()
		{
			if (target != null && gooutDialogControl != null && gooutResult != null)
			{
				// The row is kept here because InitCoroutine clears target before ToContinue runs
				// its callback.
				GooutListData targetBuff = target;
				uint charaId = target.data.character_id;
				bool useItem = target.useItem;

				yield return base.StartCoroutine(gooutResult.PlayEnd(target));
				SetTravleList(target.slotId);
				InitCoroutine();

				yield return base.StartCoroutine(gooutDialogControl.ToContinue(delegate
				{
					target = targetBuff;
					if (destinationSelect != null)
					{
						destinationSelect.SetStage(target.stageId);
						destinationSelect.Open(charaId, useItem, 0u);
					}
				}));
			}
			else
			{
				InitCoroutine();
			}
		}

		/// <summary>
		/// Rewinds the animator to the start, replays it and yields each frame until it stops. A
		/// null animator yields nothing.
		/// </summary>
		private IEnumerator PlayCompositeAnimator(CompositeAnimator target)
		{
			if (target != null)
			{
				target.Seek = 0f;
				target.Replay();
				while (target.IsPlaying())
				{
					yield return null;
				}
			}
		}

		private void InitCoroutine()
		{
			target = null;
			coroutineBuff = null;
			GameControl.SetBlockObject(null);
		}

		/// <summary>
		/// Returns the slot_id of the first non-null slot in the travel list, or 0 if there is
		/// none.
		/// </summary>
		private int GetUnlockTaget()
		{
			List<Caltenex.WebNetwork.NwoGooutslot> nwoGooutslots = PlayerStatus.current.travleList;
			if (nwoGooutslots.IsNullOrEmpty<Caltenex.WebNetwork.NwoGooutslot>())
			{
				return 0;
			}
			for (int i = 0; i < nwoGooutslots.Count; i++)
			{
				if (nwoGooutslots[i] == null)
				{
					continue;
				}
				return nwoGooutslots[i].slot_id;
			}
			return 0;
		}

		/// <summary>
		/// Looks up a row by slotId, and returns null when there are no rows.
		/// </summary>
		private GooutListData GetData(int slotId)
		{
			if (dataList == null || dataList.Length <= 0)
			{
				return null;
			}
			return dataList.Find((GooutListData a) => a.slotId == slotId);
		}

		/// <summary>
		/// Uses server time, the same clock that SetData compares slot end times against.
		/// </summary>
		private DateTime GetNowTime()
		{
			return Caltenex.WebNetwork.Utility.NowServerDateTime();
		}
	}
}
