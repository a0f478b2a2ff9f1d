/*
 * Drives an IngameDialogControl by acting as its configuration. Show stores the title, body,
 * button flag and close callback, then ShowDialog reads them back through the getters and the
 * OnShowBefore and OnShowAfter hooks. The closing hook cancels any close that has no result, so
 * the dialog only closes once a result such as the one Close supplies is set. OnClosed clears
 * isOpen and fires the stored callback once.
 */
using UnityEngine;
using Tiger.OutGame;
using UnityEngine.Events;

namespace Tiger.InGame.Tutorial
{
	public class ScriptDialogControl : MonoBehaviour, ICustomIngameDialogConfiguration
	{
		[SerializeField]
		[Tooltip("操作するダイアログ")]
		private IngameDialogControl controlTo;

		[SerializeField]
		[Tooltip("ボタングループ")]
		private GameObject buttonGroup;

		private UnityAction onClosed;
		private bool hasButton = true;
		private bool isDisableBlocker = true;
		private string title = "タイトル";
		private string message = "本文";
		private bool isOpen = false;
		private BlockerControl blocker;


		public bool IsOpen
		{
			get
			{
				return isOpen;
			}
		}

		private void OnDestroy()
		{
			controlTo = null;
		}

		public void Show(bool hasButton, bool isDisableBlocker, string title, string message, UnityAction onClosed)
		{
			isOpen = true;
			this.hasButton = hasButton;
			this.isDisableBlocker = isDisableBlocker;
			this.title = title;
			this.message = message;
			this.onClosed = onClosed;
			controlTo.ShowDialog(this);
			// The button group is toggled after ShowDialog so that it matches the hasButton flag
			// just stored.
			buttonGroup.SetActive(this.hasButton);
		}

		public void Close()
		{
			// Close does nothing once the dialog already has a result, so calling it from inside a
			// close callback has no effect.
			if (controlTo.result != DialogControl.DialogResult.None)
			{
				return;
			}
			controlTo.Close(DialogControl.DialogResult.Yes);
		}

		public string GetTitle()
		{
			return title;
		}

		public string GetMessage()
		{
			return message;
		}

		public IngameDialogControl.ButtonDispType GetButtonType()
		{
			return hasButton ? IngameDialogControl.ButtonDispType.YES_NO : IngameDialogControl.ButtonDispType.NONE;
		}

		public void OnShowBefore(IngameDialogControl control)
		{
			control.AddClosingCallback(DontClosing);
			control.AddCloseCallback(OnClosed);
		}

		public void OnShowAfter(IngameDialogControl control)
		{
			if (null == blocker)
			{
				// The blocker is looked up once on the dialog object and then reused.
				blocker = control.GetComponent<BlockerControl>();
			}
			if (null != blocker && isDisableBlocker)
			{
				blocker.Hide();
			}
		}

		private void DontClosing(DialogControl control)
		{
			control.closingCancel = DialogControl.DialogResult.None == control.result;
		}

		private void OnClosed(DialogControl control)
		{
			isOpen = false;
			if (null == onClosed)
			{
				return;
			}
			// The callback is cleared before it runs, so a Show made from inside it keeps its new
			// callback and a later close does not fire the old one again.
			UnityAction callback = onClosed;
			onClosed = null;
			callback.Invoke();
		}
	}
}
