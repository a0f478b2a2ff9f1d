using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Tiger.OutGame
{
	/// <summary>
	/// A full-size image laid just behind its object that catches the touches meant for what lies
	/// under it, such as the screen behind a dialog.
	/// </summary>
	public class BlockerControl : MonoBehaviour
	{
		// While set, a tap on any blocker does nothing. Loading a scene clears it.
		public static bool isDisableBlocker = false;

		public Color blockerColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		public Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();

		GameObject blocker;
		UnityAction onShowClick;

		public void SetColor(Color color)
		{
			blockerColor = color;
			if (blocker != null)
			{
				blocker.GetComponent<Image>().color = color;
			}
		}

		public void Show(UnityAction action = null)
		{
			onShowClick = action;
			if (blocker == null)
			{
				blocker = new GameObject(name + "Blocker", typeof(RectTransform));
				blocker.transform.SetParent(transform.parent, false);
				blocker.transform.SetSiblingIndex(transform.GetSiblingIndex());
				blocker.AddComponent<Image>();
				blocker.AddComponent<Button>().onClick.AddListener(OnClick);
			}
			blocker.GetComponent<Image>().color = blockerColor;
			blocker.SetActive(true);
		}

		public void Hide()
		{
			if (blocker != null)
			{
				blocker.SetActive(false);
			}
		}

		public void Remove()
		{
			if (blocker != null)
			{
				Destroy(blocker);
				blocker = null;
			}
		}

		void OnClick()
		{
			if (isDisableBlocker) return;
			onClick.Invoke();
			// A listener that closed the dialog has hidden the blocker; the tap goes no further.
			if (onShowClick != null && blocker.activeSelf)
			{
				onShowClick();
			}
		}

		void OnDestroy()
		{
			Remove();
		}
	}
}
