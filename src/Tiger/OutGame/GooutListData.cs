/*
 * Represents one row of the outing list: it holds one slot's server data and the pending choices
 * (character, time, item), and shows one UI group per state. SetData maps a slot to GetReady (no
 * data or no end time), Goout (end time still ahead) or Result (end time passed or forced end).
 * UpdateTime, called each frame by the list control, renders the countdown and moves Goout to
 * Result when it runs out, notifying the list control. Setup must run first so the stage default
 * and the button callbacks exist.
 */
namespace Tiger.OutGame
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using Caltenex.WebNetwork;

	public class GooutListData : MonoBehaviour
	{
		/// <summary>
		/// Non is the state after Init and shows none of the state groups. The character display
		/// shows only for Goout and Result.
		/// </summary>
		public enum State : int
		{
			Non = 0,

			GetReady = 1,

			Goout = 2,

			Result = 3,
		}

		[SerializeField]
		private Image bgImage;

		[SerializeField]
		private Text nameText;

		[SerializeField]
		private GameObject amulet;

		[SerializeField]
		private Text remainingTimeText;

		[SerializeField]
		private Button getReadyButton;

		[SerializeField]
		private Button callButton;

		[SerializeField]
		private Button resultButton;

		[SerializeField]
		private GameObject[] getReadyObj;

		[SerializeField]
		private GameObject[] gooutObj;

		[SerializeField]
		private GameObject[] resultObj;

		[SerializeField]
		private GameObject[] charaDisplayObj;

		[SerializeField]
		private Image charaImage;

		[SerializeField]
		private Text charaNameText;

		[SerializeField]
		private Text charaLevelText;

		[SerializeField]
		private Text charaStateText;

		public uint charaId;

		public uint timeId;

		public bool useItem;

		/// <summary>
		/// The stage from Setup, used when a slot carries stage_id 0.
		/// </summary>
		private uint setupStageId;

		private GooutListControl listControl;

		/// <summary>
		/// Holds the slot's endtime_at converted with ToLocalTime; UpdateTime counts down to it.
		/// </summary>
		private DateTime departuredAt;

		public NwoGooutslot data { get; protected set; }

		public int slotId
		{
			get
			{
				return (data == null) ? 0 : data.slot_id;
			}
		}


		public State nowState { get; protected set; }

		public TimeSpan remainingTime { get; protected set; }

		public uint stageId { get; protected set; }

		/// <summary>
		/// For example, endtime_at 0 gives GetReady with the amulet hidden. An end time already
		/// past, or force_end, gives Result. A future end time gives Goout.
		/// </summary>
		public void SetData(NwoGooutslot setData)
		{
			data = setData;
			if (data == null || data.endtime_at <= 0L)
			{
				SetState(State.GetReady);
				if (amulet != null)
				{
					amulet.SetActive(false);
				}
			}
			else
			{
				SetStage((setData.stage_id == 0) ? setupStageId : setData.stage_id);
				departuredAt = Utility.ToLocalTime(data.endtime_at);
				SetChara(data.character_id);
				useItem = data.use_item;
				if (amulet != null)
				{
					amulet.SetActive(useItem);
				}
				if (data.endtime_at < Utility.NowServerUnixTime() || data.force_end)
				{
					SetState(State.Result);
				}
				else
				{
					SetState(State.Goout);
				}
			}
		}

		/// <summary>
		/// Each bound button passes this row to its handler, so one set of list control handlers
		/// serves every row.
		/// </summary>
		public void Setup(GooutListControl setListControl, uint setStageId)
		{
			setupStageId = setStageId;
			SetStage(setStageId);
			if (!(setListControl == null))
			{
				listControl = setListControl;
				SetButtonAction(getReadyButton, listControl.OnSetGooutButton);
				SetButtonAction(callButton, listControl.OnCallButton);
				SetButtonAction(resultButton, listControl.OnResultButton);
			}
		}

		public void Init()
		{
			data = null;
			SetState(State.Non);
			if (amulet != null)
			{
				amulet.SetActive(false);
			}
		}

		private void SetButtonAction(Button target, Action<GooutListData> setAction)
		{
			if (!(target == null) && setAction != null)
			{
				target.onClick.AddListener(delegate
				{
					setAction(this);
				});
			}
		}

		/// <summary>
		/// Builds the text as prefix 12586, then hours, minutes and seconds as two digits each,
		/// separated by message 10027. The seconds component truncates toward zero, so -0.5s reads
		/// 0 and the switch to Result happens once the remaining time reaches -1s.
		/// </summary>
		public void UpdateTime(DateTime nowTime)
		{
			if (nowState != State.Goout || remainingTimeText == null)
			{
				return;
			}
			remainingTime = departuredAt - nowTime;
			string timeMessage = GetMessage(10027u);
			remainingTimeText.text = GetMessage(12586u);
			remainingTimeText.text += remainingTime.Hours.ToString("D2");
			remainingTimeText.text += timeMessage;
			remainingTimeText.text += remainingTime.Minutes.ToString("D2");
			remainingTimeText.text += timeMessage;
			remainingTimeText.text += remainingTime.Seconds.ToString("D2");
			if (remainingTime.Seconds < 0f)
			{
				SetState(State.Result);
				if (listControl != null)
				{
					listControl.EndTimeData(this);
				}
			}
		}

		/// <summary>
		/// Returns early when the state is unchanged, so the UI toggles and the tutorial call run
		/// once per transition.
		/// </summary>
		private void SetState(State setState)
		{
			if (nowState == setState)
			{
				return;
			}
			nowState = setState;
			SetArrayActive(getReadyObj, State.GetReady == nowState);
			SetArrayActive(gooutObj, State.Goout == nowState);
			SetArrayActive(resultObj, State.Result == nowState);
			SetArrayActive(charaDisplayObj, nowState != State.GetReady && State.Non != nowState);
			if (remainingTimeText != null)
			{
				remainingTimeText.gameObject.SetActive(State.Goout == nowState);
			}
			if (getReadyButton != null)
			{
				getReadyButton.enabled = (State.GetReady == nowState);
			}
			if (charaStateText != null)
			{
				// Message 12584 is shown for Goout and 12585 for every other state.
				charaStateText.text = GetMessage((uint)((nowState != State.Goout) ? 12585 : 12584));
				if (nowState == State.Result)
				{
					// Uses listControl.gameObject, so it relies on Setup having been given a list
					// control.
					StartCoroutine(FeatureTutorialControl.PlayTutorial(101u, listControl.gameObject, null));
				}
			}
		}

		/// <summary>
		/// An id of 0 only stores 0 and leaves the image and texts as they were. The level comes
		/// from the rank of the player's matching character, through message 10021.
		/// </summary>
		private void SetChara(uint setCharaId)
		{
			charaId = setCharaId;
			if (setCharaId != 0)
			{
				SetImage(charaImage, DBaccessor.DB.Instance.CharacterInfo.get_icon(charaId));
				SetMessage(charaNameText, DBaccessor.DB.Instance.CharacterInfo.get_name(charaId));
				if (charaLevelText != null)
				{
					Character findData = PlayerStatus.current.characterList.Find((Character chara) => chara.info.uid == charaId);
					if (findData != null)
					{
						charaLevelText.text = Message.MessageManager.Instance.GetMessage(10021u, findData.Rank);
					}
				}
			}
		}

		/// <summary>
		/// Skips 0 and the current stage, so the image is not resubscribed for a stage already
		/// shown.
		/// </summary>
		private void SetStage(uint setStageId)
		{
			if (setStageId != 0 && stageId != setStageId)
			{
				stageId = setStageId;
				SetImage(bgImage, DBaccessor.DB.Instance.TravelInfo.get_listImage(setStageId));
				SetMessage(nameText, DBaccessor.DB.Instance.TravelInfo.get_name(setStageId));
			}
		}

		/// <summary>
		/// Null targets and resource id 0 are ignored.
		/// </summary>
		private void SetImage(Image target, uint resId)
		{
			if (!(target == null) && resId != 0)
			{
				ImageCache.SubscribeToImage(target, resId, false);
			}
		}

		private void SetMessage(Text target, uint messageId)
		{
			if (!(target == null) && messageId != 0)
			{
				target.text = GetMessage(messageId);
			}
		}

		/// <summary>
		/// Id 0 yields null instead of a message lookup.
		/// </summary>
		private string GetMessage(uint messageId)
		{
			if (messageId == 0)
			{
				return null;
			}
			return Message.MessageManager.Instance.GetMessage(messageId);
		}

		/// <summary>
		/// Null arrays and null entries are skipped.
		/// </summary>
		private void SetArrayActive(GameObject[] target, bool active)
		{
			if (target != null && target.Length > 0)
			{
				for (int i = 0; i < target.Length; i++)
				{
					if (!(target[i] == null))
					{
						target[i].SetActive(active);
					}
				}
			}
		}
	}
}
