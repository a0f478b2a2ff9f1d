using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame
{
	/// <summary>
	/// Wraps a uGUI Button with its label, lock mark, selection mark and animation, so screens reach
	/// the click, the state and the text in one place.
	/// </summary>
	public class ButtonAdapter : MonoBehaviour
	{
		public Button targetButton;
		public Text buttonLabel;
		public GameObject lockObject;
		public GameObject selectedObject;
		public Color disabledDisplayColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		public BoolReactiveProperty isSelected = new BoolReactiveProperty();
		// The sound effect played for a press of this button.
		public DBaccessor.SOUNDSE.Defs soundNumber = DBaccessor.SOUNDSE.Defs.OK;

		Color? enabledDisplayColor;
		CompositeAnimatorGroup _animatorGroup;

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
				if (buttonLabel == null) buttonLabel = GetComponentInChildren<Text>();
				return buttonLabel != null ? buttonLabel.text : null;
			}
			set
			{
				if (buttonLabel == null) buttonLabel = GetComponentInChildren<Text>();
				if (buttonLabel != null) buttonLabel.text = value;
			}
		}

		public CompositeAnimatorGroup animatorGroup
		{
			get
			{
				if (_animatorGroup == null) _animatorGroup = GetComponent<CompositeAnimatorGroup>();
				return _animatorGroup;
			}
		}

		// False greys the button out while it stays clickable, so a tap can still tell why it cannot be used.
		public void SetDisabledDisplay(bool enable)
		{
			var graphic = button.targetGraphic;
			if (graphic == null) return;
			if (enabledDisplayColor == null) enabledDisplayColor = graphic.color;
			graphic.color = enable ? enabledDisplayColor.Value : disabledDisplayColor;
		}

		public void SetLocked(bool locked)
		{
			if (lockObject != null) lockObject.SetActive(locked);
		}

		void Awake()
		{
			isSelected.Subscribe(selected =>
			{
				if (selectedObject != null) selectedObject.SetActive(selected);
			}).AddTo(this);
		}
	}
}
