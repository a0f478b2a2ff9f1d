using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame
{
	/// <summary>
	/// Shows the pages that explain a feature the first time the player opens it. The pages sit in the
	/// TutorialDialog scene; tutorials asked for together are shown one after another, and each shown one
	/// is reported to the server so it is not shown again.
	/// </summary>
	public class FeatureTutorialControl : MonoBehaviour
	{
		public enum FEATURE_ID : uint
		{
			ID_700 = 700,
		}

		static readonly Queue<FeatureTutorial> queue = new Queue<FeatureTutorial>();
		static FeatureTutorialControl current;

		public DialogControl dialog;
		public Text titleText;
		public Text captionText;
		public Image captionImage;
		public ButtonAdapter prevButton;
		public ButtonAdapter nextButton;

		FeatureTutorial tutorial;
		int page;

		public static IEnumerator PlayTutorial(FEATURE_ID id, GameObject owner, System.Action onEnd = null)
		{
			return PlayTutorial((uint)id, owner, onEnd);
		}

		public static IEnumerator PlayTutorial(uint id, GameObject owner, System.Action onEnd = null)
		{
			if (!PlayerStatus.current.featuresTutorial.Contains(id))
			{
				var tutorial = new FeatureTutorial(id);
				if (tutorial.IsValid && tutorial.PageCount > 0)
				{
					queue.Enqueue(tutorial);
					// One at a time; ClearQueue or the owner going away drops the wait.
					while (queue.Count > 0 && queue.Peek() != tutorial)
					{
						if (owner == null || !queue.Contains(tutorial)) yield break;
						yield return null;
					}
					if (queue.Count == 0 || owner == null) yield break;
					if (current == null)
					{
						GameControl.AddScene("TutorialDialog");
						yield return null;
						yield return new WaitWhile(GameControl.IsLoading);
					}
					if (current != null)
					{
						yield return current.Play(tutorial);
						PlayerStatus.current.featuresTutorial.Add(id);
						yield return ApiControl.FeatureTutorialFinish(id);
					}
					else
					{
						Debug.LogWarningFormat("FeatureTutorialControl: no tutorial dialog for {0}", id);
					}
					if (queue.Count > 0 && queue.Peek() == tutorial) queue.Dequeue();
				}
			}
			if (onEnd != null) onEnd();
		}

		public static void ClearQueue()
		{
			queue.Clear();
		}

		void Awake()
		{
			current = this;
			if (prevButton != null) prevButton.onClick.AddListener(() => ShowPage(page - 1));
			if (nextButton != null) nextButton.onClick.AddListener(() => ShowPage(page + 1));
		}

		void OnDestroy()
		{
			if (current == this) current = null;
		}

		IEnumerator Play(FeatureTutorial tutorial)
		{
			this.tutorial = tutorial;
			ShowPage(1);
			var wait = dialog.WaitOnClose();
			dialog.Show();
			yield return wait;
		}

		void ShowPage(int number)
		{
			var content = tutorial.GetContent(number);
			if (content == null) return;
			page = number;
			if (titleText != null) titleText.text = content.Title;
			if (captionText != null) captionText.text = content.IsImageContent ? string.Empty : content.CaptionText;
			if (captionImage != null && content.IsImageContent) ImageCache.SubscribeToImage(captionImage, content.ImageResUid).AddTo(this);
			if (prevButton != null) prevButton.interactable = page > 1;
			if (nextButton != null) nextButton.interactable = page < tutorial.PageCount;
		}
	}
}
