/*
 * Shows a skill detail panel when a registered skill button is held down. Buttons register through
 * the static SetSkill, which forwards to the instance whose Start ran most recently. LateUpdate
 * drives a three-state machine (Non, Touch, Display) from the touch count: a new press on a
 * registered button moves to Touch, holding it for pushTime seconds fills in the texts, resizes
 * the panel and moves to Display, and releasing returns to Non. pushData, timeCount and
 * prevTouchCount carry the state between frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Message;
using DBaccessor;
using brivovio;

namespace Tiger.InGame
{
	public class SkillInfo : MonoBehaviour
	{
		/// <summary>
		/// One registered button: checkRect is the RectTransform of the button's own GameObject and
		/// is used for hit testing, and skillId is never 0 because AddData rejects 0.
		/// </summary>
		private class SkillButtonData
		{
			public Button checkButton;
			public RectTransform checkRect;
			public uint skillId;
			public CARDSKILLTITLEDEF.Defs type;
		}

		private enum State
		{
			Non,
			Touch,
			Display,
		}

		[SerializeField] private Text typeText;
		[SerializeField] private Text nameText;
		[SerializeField] private Text detailText;
		[SerializeField] private Image bgImage;

		[Space]
		[SerializeField] private Color activeSkillColor;
		[SerializeField] private Color extraAttackColor;

		/// <summary>
		/// Seconds a press must be held before the panel appears.
		/// </summary>
		[SerializeField] private float pushTime = 1f;

		[SerializeField] private Canvas targetCanvas;

		private List<SkillButtonData> skillButtonList = new List<SkillButtonData>();
		private State nowState;
		private float timeCount;
		/// <summary>
		/// Touch count from the previous LateUpdate, so a press counts as new only when this goes
		/// from 0 to more than 0.
		/// </summary>
		private int prevTouchCount;
		private SkillButtonData pushData;
		private RectTransform myRect;
		private Image myImage;
		private RectTransform textRect;
		/// <summary>
		/// Scratch buffer that IsTouch reuses for the four world corners on each call.
		/// </summary>
		private Vector3[] posArray = new Vector3[4];
		/// <summary>
		/// Set in Start, so SetSkill calls made before any instance starts are dropped.
		/// </summary>
		private static SkillInfo current;

		public static void SetSkill(Button checkButton, uint skillId, CARDSKILLTITLEDEF.Defs setType)
		{
			if (SkillInfo.current == null)
			{
				return;
			}
			SkillInfo.current.AddData(checkButton, skillId, setType);
		}
		private void Start()
		{
			SetDisplay(false);
			current = this;
			nowState = State.Non;
			if (this.detailText != null)
			{
				// Overflow lets preferredHeight measure the whole flavor text, which SetSkill
				// needs for the panel height.
				detailText.verticalOverflow = VerticalWrapMode.Overflow;
			}
		}
		private void LateUpdate()
		{
			int touchCount = TBinput.GetTouchCount();
			switch (nowState)
			{
				case State.Non: StateNonUpdate(touchCount); break;
				case State.Touch: StateTouchUpdate(touchCount); break;
				case State.Display: StateDisplayUpdate(touchCount); break;
				default: break;
			}
			// Stored after the state update, so each handler compares the current count against
			// last frame's count.
			prevTouchCount = touchCount;
		}
		/// <summary>
		/// Setting the state it already has does nothing, so the timer is not reset. Every real
		/// change restarts the timer, and the texts are shown only in Display.
		/// </summary>
		private void SetState(State setState)
		{
			if (nowState == setState)
			{
				return;
			}
			nowState = setState;
			timeCount = 0f;
			SetDisplay(setState == State.Display);
		}
		private void StateNonUpdate(int touchCount)
		{
			// Acts only on the first frame of a touch (count above 0, previous count 0), so a
			// finger that slides onto a button later does not start a hold.
			if (skillButtonList.IsNullOrEmpty() || touchCount <= 0 || prevTouchCount > 0)
			{
				return;
			}
			// The first registered button whose rect contains touch 0 wins. The same button can be
			// registered twice, and only the first entry is found.
			int touchedIndex = 0;
			while (touchedIndex < skillButtonList.Count && !IsTouch(skillButtonList[touchedIndex]))
			{
				touchedIndex++;
			}
			if (touchedIndex >= skillButtonList.Count)
			{
				return;
			}
			SetState(State.Touch);
			pushData = skillButtonList[touchedIndex];
		}
		private void StateTouchUpdate(int touchCount)
		{
			// The hold is cancelled as soon as the touch leaves the rect or the button stops
			// qualifying in IsTouch.
			if (!IsTouch(pushData))
			{
				SetState(State.Non);
				return;
			}
			// With pushTime 1 at 60 fps, Display is reached after about 60 frames of continuous
			// hold.
			timeCount += Time.deltaTime;
			if (timeCount < pushTime)
			{
				return;
			}
			SetSkill(pushData);
			SetState(State.Display);
			if (pushData == null)
			{
				return;
			}
			// Disabling the Button component keeps the release from counting as a click while the
			// panel is shown. Display re-enables it.
			pushData.checkButton.enabled = false;
		}
		private void StateDisplayUpdate(int touchCount)
		{
			if (pushData != null)
			{
				pushData.checkButton.enabled = false;
			}
			// prevTouchCount holds last frame's count, so the panel closes on the frame after the
			// count first reads 0.
			if (prevTouchCount > 0)
			{
				return;
			}
			SetState(State.Non);
			if (pushData == null)
			{
				return;
			}
			pushData.checkButton.enabled = true;
			pushData = null;
		}
		private void AddData(Button setCheckButton, uint setSkillId, CARDSKILLTITLEDEF.Defs setType)
		{
			// Null buttons, skill id 0 and buttons without a RectTransform are ignored silently.
			// Duplicates are not checked.
			if (skillButtonList == null || setCheckButton == null || setSkillId == 0u)
			{
				return;
			}
			RectTransform component = setCheckButton.gameObject.GetComponent<RectTransform>();
			if (component == null)
			{
				return;
			}
			SkillButtonData skillButtonData = new SkillButtonData();
			skillButtonData.checkButton = setCheckButton;
			skillButtonData.checkRect = component;
			skillButtonData.skillId = setSkillId;
			skillButtonData.type = setType;
			skillButtonList.Add(skillButtonData);
		}
		private void SetDisplay(bool setFlag)
		{
			if (this.bgImage != null)
			{
				this.bgImage.enabled = setFlag;
			}
			if (this.typeText != null)
			{
				this.typeText.gameObject.SetActive(setFlag);
			}
			if (this.nameText != null)
			{
				this.nameText.gameObject.SetActive(setFlag);
			}
			if (this.detailText != null)
			{
				this.detailText.gameObject.SetActive(setFlag);
			}
		}
		private void SetSkill(SkillButtonData setSkill)
		{
			if (setSkill == null || this.detailText == null)
			{
				return;
			}
			// Type 0 gets extraAttackColor and every other type gets activeSkillColor.
			SetTextColor(this.typeText, (setSkill.type != 0) ? this.activeSkillColor : this.extraAttackColor);
			SetMessage(this.typeText, DB.Instance.CardSkillTitleDef.get_title((int)setSkill.type));
			SetMessage(this.nameText, DB.Instance.BattleActionParam.get_skill_name(setSkill.skillId));
			SetMessage(this.detailText, DB.Instance.BattleActionParam.get_skill_flavor(setSkill.skillId));
			// Components are looked up once and cached. If any is missing, the texts are still set
			// but the panel keeps its old height.
			if (!this.GetComponent<RectTransform>(base.gameObject, ref this.myRect) || !this.GetComponent<Image>(base.gameObject, ref this.myImage) || !this.GetComponent<RectTransform>(this.detailText.gameObject, ref this.textRect))
			{
				return;
			}
			Sprite sprite = this.myImage.sprite;
			// border.y and border.w are the sprite's bottom and top borders. For example, borders
			// 20 and 30 with preferredHeight 100 and lineSpacing 1 give a height of 151.
			float height = (sprite != null) ? (sprite.border.w + sprite.border.y) : 0f;
			height += (detailText.preferredHeight + detailText.lineSpacing);
			this.myRect.sizeDelta = new Vector2(this.myRect.sizeDelta.x, height);
		}
		/// <summary>
		/// Returns true at once if the buffer is already filled, so a successful lookup is never
		/// repeated.
		/// </summary>
		private bool GetComponent<T>(GameObject target, ref T out_buff)
		{
			if (out_buff != null)
			{
				return true;
			}
			if (target == null)
			{
				return false;
			}
			out_buff = target.GetComponent<T>();
			return out_buff != null;
		}
		private void SetTextColor(Text target, Color setColor)
		{
			if (target == null)
			{
				return;
			}
			target.color = setColor;
		}
		private void SetMessage(Text target, uint id)
		{
			if (target == null)
			{
				return;
			}
			// A message id of 0 hides the text object instead of showing an empty string.
			target.gameObject.SetActive(id != 0u);
			if (id == 0u)
			{
				return;
			}
			target.text = MessageManager.Instance.GetMessage(id);
		}
		private bool IsTouch(SkillButtonData target)
		{
			// A button that is not interactable, not active and enabled, or whose target graphic
			// is hidden never counts as touched.
			if (target == null || target.checkRect == null || target.checkButton == null || !target.checkButton.interactable || !target.checkButton.isActiveAndEnabled || !target.checkButton.gameObject.activeInHierarchy || (target.checkButton.targetGraphic != null && (!target.checkButton.targetGraphic.enabled || !target.checkButton.targetGraphic.gameObject.activeInHierarchy)))
			{
				return false;
			}
			Vector2 position = Vector2.zero;
			TBinput.GetTouch(0, ref position);
			target.checkRect.GetWorldCorners(this.posArray);
			// Corner 0 is bottom-left and corner 2 is top-right. The touch is inside if it lies
			// between them, edges included.
			Vector3 vector = this.posArray[0];
			Vector3 vector2 = this.posArray[2];
			return vector.x <= position.x && position.x <= vector2.x && vector.y <= position.y && position.y <= vector2.y;
		}
	}
}
