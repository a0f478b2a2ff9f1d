/*
 * Drives a collapsible event banner made of a title bar and stage banners cloned as children of
 * the same transform. Clicking the title flips Open, and FixedUpdate moves timeCount between 0 and
 * animationTime, restacking the children, resizing this rect and refreshing the parent layout and
 * fitter. The NwoMultievent overload of SetEvent builds the stage banners and sets existStage,
 * which gates both the animation and TimeUpdata. The uint overload only sets the id, callback and
 * small title image. TimeUpdata fills the remaining-time text from the end time stored by
 * SetEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
	public class MultiMainBanner : MonoBehaviour
	{
		/// <summary>
		/// The rect is the title bar itself: SetChildrenActive never hides it, and AdjustRect uses
		/// its height as the banner's minimum height.
		/// </summary>
		[Serializable]
		private class TitleBanner
		{
			public RectTransform	rect;
			[Header("Display Setting")]
			public Image			titleImage;
			public Image			frameImage;
			public GameObject[]		disableDisplayObj;
			public GameObject		newObj;
			public ButtonAdapter	titleButton;
			public Text				timeText;
			public float			updateTime = 0.5f;
		}

		[SerializeField]
		private TitleBanner		titleBanner;
		
		[SerializeField]
		private float			spacing = 8f;

		[Space]
		[SerializeField]
		private Image			bgImage;
		[SerializeField]
		private GameObject		selectFlame;

		[SerializeField]
		private float			animationTime = 0.2f;

		[Header("Stage Banner Display Setting")]
		[SerializeField]
		private MultiMainStageBanner stageBannerBase;

		[SerializeField]
		private ContentSizeFitter sizeFitter;			// コンテンツサイズフィッター

		private VerticalLayoutGroup	parentLayoutGroup;
		private RectTransform		myRect;
		/// <summary>
		/// Set once any stage banner has been cloned; while false, neither the open/close animation
		/// nor the time text runs.
		/// </summary>
		private bool				existStage;
		private float				nowRate;
		/// <summary>
		/// Animation progress in seconds, clamped to 0..animationTime; divided by animationTime it
		/// gives the open rate used in AdjustRect.
		/// </summary>
		private float				timeCount;

		private float				minSpacing;

		private NwoMultievent		eventData;
		private bool				existNew;

		private DateTime			endTime;

		private MultiMainControl.PushEvent pushEventAction;

		public uint eventId { get; protected set; }

		public bool Open { get; protected set; }

		private void Start()
		{
			// The parent may have no vertical layout group, in which case UpdateLayoutGroup does
			// nothing.
			this.parentLayoutGroup = transform.parent != null ? transform.parent.GetComponent<VerticalLayoutGroup>() : null;

			this.myRect = GetComponent<RectTransform>();

			if (titleBanner.titleButton != null)
			{
				// The background is loaded before Open flips, and the owner is notified with this
				// banner's eventId.
				titleBanner.titleButton.onClick.AddListener(() =>
				{
					this.SetBG();
					this.Open = !this.Open;
					if (pushEventAction != null)
					{
						pushEventAction(this.eventId);
					}
				});
			}

			if(titleBanner.newObj != null)
			{
				// SetEvent may already have set existNew before Start runs, so the mark is applied
				// here as well.
				titleBanner.newObj.SetActive(existNew);
			}
			if(stageBannerBase != null)
			{
				// The template stays hidden; its clones are created inactive and shown only by the
				// animation.
				stageBannerBase.gameObject.SetActive(false);
			}

			if (titleBanner.timeText != null)
			{
				titleBanner.timeText.text = null;
			}
		}

		private void FixedUpdate()
		{
			AdjustChildrenUpdate(Time.deltaTime);
		}

		public void SetBG()
		{
			if (!DBaccessor.DB.Instance.EventMultiInfo.HasUIDRecord(eventId))
			{
				return;
			}

			uint imageId = DBaccessor.DB.Instance.EventMultiInfo.get_bgImage(eventId);
			if (DBaccessor.DB.Instance.ResourceFiles.HasUIDRecord(imageId))
			{
				ImageCache.SubscribeToImage(bgImage, imageId, true);
			}
		}

		public void SetEvent(NwoMultievent setEvent, MultiMainControl.PushEvent setPushBubberAction, MultiMainControl.PushStage setPushStageAction)
		{
			if (setEvent == null)
			{
				return;
			}

			eventData = setEvent;

			eventId = setEvent.multi_event_id;

			// With no stages or no template, only eventData and eventId are set; title, callback
			// and size are left as they were.
			if (setEvent.stage_list.IsNullOrEmpty<NwoStage>() || stageBannerBase == null)
			{
				return;
			}
			
			var stages = setEvent.stage_list;
			existNew = false;
			for (int ii = 0; ii < stages.Count; ++ii)
			{
				// A null stage ends the setup early, so the new mark, end time, title and callback
				// are not set.
				if (stages[ii] == null)
				{
					return;
				}
				var buttonCls = Instantiate(stageBannerBase, transform);
				buttonCls.gameObject.SetActive(false);
				// Each clone moves before the earlier ones, so the last stage ends up as the first
				// child.
				buttonCls.gameObject.transform.SetAsFirstSibling();
				
				buttonCls.SetStage(setEvent.multi_event_id, stages[ii], setPushStageAction);

				if (stages[ii].is_new)
				{
					existNew = true;
				}
				existStage = true;
			}

			if (titleBanner.newObj != null)
			{
				titleBanner.newObj.SetActive(existNew);
			}

			endTime = ((long)setEvent.end_date).ToLocalTime();

			SetTitle(setEvent.multi_event_id);
			SetSelectFlameActive(false);

			pushEventAction = setPushBubberAction;

			AdjustRect();
		}

		private void SetTitle(uint id, bool smallImage = false)
		{
			if (id == 0)
			{
				return;
			}

			var imageRsId = smallImage
				? DBaccessor.DB.Instance.EventMultiInfo.get_smallImage(id)
				: DBaccessor.DB.Instance.EventMultiInfo.get_titleImage(id);

			if (DBaccessor.DB.Instance.ResourceFiles.HasUIDRecord(imageRsId))
			{
				ImageCache.SubscribeToImage(titleBanner.titleImage, imageRsId, false);
			}

			var flameId = DBaccessor.DB.Instance.EventMultiInfo.get_frameImage(id);
			if (DBaccessor.DB.Instance.ResourceFiles.HasUIDRecord(flameId))
			{
				ImageCache.SubscribeToImage(titleBanner.frameImage, flameId, false);
			}
		}

		public bool TimeUpdata(DateTime nowTime)
		{
			// Returns false, leaving the text as it is, when there is nothing to count down or the
			// event has already ended.
			if (!existStage||titleBanner.timeText==null)
			{
				return false;
			}

			if (nowTime > endTime)
			{
				return false;
			}

			TimeSpan timeSpan = endTime - nowTime;
			string   timeStr  = Message.MessageManager.Instance.GetMessage(10380u, string.Empty, string.Empty);

			//年単位で日時を取るとすごい数になるので
			if ((int)(timeSpan.Days / 365.2425) > 0)
			{
				timeStr = string.Empty;
			}
			else if (timeSpan.TotalDays > 1)
			{
				// 1.5 days gives Days 1 and the text prefix + "01" + the day unit; only the
				// largest unit is shown.
				timeStr += timeSpan.Days.ToString("D2") + GetMessage(10382u);
			}
			else if (timeSpan.TotalHours > 1)
			{
				timeStr += timeSpan.Hours.ToString("D2") + GetMessage(10383u);
			}
			else if (timeSpan.TotalMinutes > 1)
			{
				timeStr += timeSpan.Minutes.ToString("D2") + GetMessage(10384u);
			}
			else
			{
				timeStr += timeSpan.Seconds.ToString("D2") + GetMessage(10385u);
			}

			titleBanner.timeText.text = timeStr;

			return true;
		}

		private string GetMessage(uint id)
		{
			if (id == 0)
			{
				return null;
			}

			return Message.MessageManager.Instance.GetMessage(id);
		}

		public void SetEvent(uint setEventId, MultiMainControl.PushEvent setPushStageAction)
		{
			if (setEventId == 0)
			{
				return;
			}

			eventId = setEventId;

			this.pushEventAction = setPushStageAction;

			SetTitle(setEventId, true);

			SetSelectFlameActive(false);
		}

		public void SetSelectFlameActive(bool setActive)
		{
			if (selectFlame != null)
			{
				selectFlame.SetActive(setActive);
			}
		}

		private void AdjustChildrenUpdate(float deltaTime)
		{
			if (!this.existStage)
			{
				return;
			}

			float oldTime = timeCount;
			// With animationTime 0.2 and a step of 0.02, opening takes 10 fixed steps; closing
			// counts back down to 0.
			timeCount += deltaTime * (Open ? 1 : -1);
			timeCount = timeCount < 0f ? 0f : timeCount;
			timeCount = timeCount > animationTime ? animationTime: timeCount;

			if (oldTime != timeCount)
			{
				AdjustRect();
				UpdateLayoutGroup();
				UpdateSizeFitter();

				// Stage banners are hidden when fully closed and shown as soon as opening leaves
				// 0.
				if (timeCount == 0)
				{
					SetChildrenActive(false);
				}
				else if (oldTime == 0)
				{
					SetChildrenActive(true);
				}
			}
		}

		private void AdjustRect()
		{
			float height = 0f;
			float view = 0f;
			float rate = timeCount / animationTime;

			// Children are walked from the last sibling to the first, so the last child sits at
			// the top and each earlier one is stacked below it.
			for (int child = transform.childCount - 1; child >= 0; --child)
			{
				var obj = transform.GetChild(child);

				var setRect = obj != null ? obj.GetComponent<RectTransform>() : null;

				if (setRect == null)
				{
					continue;
				}

				Vector3 pos = setRect.anchoredPosition;
				// At rate 0.5, with 108 units already stacked, a child 60 tall with pivot 0.5 gets
				// y = -54 - 30 = -84; at rate 0 every child sits at the top.
				pos.y = (-height * rate) - (setRect.sizeDelta.y * setRect.pivot.y);

				setRect.anchoredPosition = pos;

				height += setRect.sizeDelta.y + spacing;

				// After the loop, view holds the full stacked height scaled by the open rate.
				view = height * rate;
			}

			if (titleBanner.rect != null)
			{
				float titleHeight = titleBanner.rect.sizeDelta.y + spacing;
				// The title height plus spacing is the floor, so a closed banner still shows its
				// title.
				if (titleHeight > view)
				{
					view = titleHeight;
				}
			}

			//ここでRectを変更しているため子が間詰でまとめられても行ける
			if (myRect != null)
			{
				myRect.sizeDelta = new Vector2(myRect.sizeDelta.x, view);
			}
		}

		private void UpdateLayoutGroup()
		{
			if (parentLayoutGroup == null)
			{
				return;
			}

			// Re-runs the parent's vertical layout so sibling banners follow the new height.
			parentLayoutGroup.SetLayoutVertical();
		}

		private void UpdateSizeFitter()
		{
			if (sizeFitter == null)
			{
				return;
			}
			
			// Turning the fitter off and on again makes it recalculate with the new sizes.
			sizeFitter.enabled =  false;
			sizeFitter.enabled =  true;
		}

		private void SetChildrenActive(bool setActive)
		{
			for (int ii = 0; ii < transform.childCount; ++ii)
			{
				var obj = transform.GetChild(ii);
				// Skips the title bar so it stays visible while the stage banners are hidden.
				if (obj == null || (titleBanner.rect != null && obj == titleBanner.rect.transform))
				{
					continue;
				}

				obj.gameObject.SetActive(setActive);
			}
		}
	}
}
