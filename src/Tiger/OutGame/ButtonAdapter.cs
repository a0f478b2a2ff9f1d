using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// Wraps a uGUI Button with its label, so screens reach the click, the state and the text in one place.
	/// </summary>
	public class ButtonAdapter : MonoBehaviour
	{
		public Button targetButton;
		public Text label;
		public Color disabledDisplayColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

		Color? enabledDisplayColor;

		Button button
		{
			get
			{
				if (targetButton == null)
				{
					targetButton = GetComponent<Button>();
					if (targetButton == null)
					{
						targetButton = gameObject.AddComponent<Button>();
					}
				}
				return targetButton;
			}
		}

		public Button.ButtonClickedEvent onClick
		{
			get { return button.onClick; }
		}

		public bool interactable
		{
			get { return button.interactable; }
			set { button.interactable = value; }
		}

		public string text
		{
			get
			{
				if (label == null) label = GetComponentInChildren<Text>();
				return label != null ? label.text : null;
			}
			set
			{
				if (label == null) label = GetComponentInChildren<Text>();
				if (label != null) label.text = value;
			}
		}

		// Greys the button out while it stays clickable, so a tap can still tell why it is locked.
		public void SetDisabledDisplay(bool disabled)
		{
			var graphic = button.targetGraphic;
			if (graphic == null) return;
			if (enabledDisplayColor == null) enabledDisplayColor = graphic.color;
			graphic.color = disabled ? disabledDisplayColor : enabledDisplayColor.Value;
		}
	}
}
