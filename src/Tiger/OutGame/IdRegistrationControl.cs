/*
 * Keeps an ID field and a password field limited to ASCII letters, digits and a small set of
 * symbols, and strips other characters as they are typed. The OK button is enabled or disabled
 * every frame from the current text. The copy button puts the ID on the clipboard and shows a
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System.Linq;

namespace Tiger.OutGame {
	public class IdRegistrationControl : MonoBehaviour {
		public bool isSender;
		public DialogControl idRegistrationDialog;
		public InputField inputId;
		public InputField inputPassword;
		public ButtonAdapter copyButton;
		public Button okButton;
		public DialogControl copyDialog;
		public DialogControl successDialog;
		public DialogControl failDialog;

		/// <summary>
		/// These are the last filtered texts. Update filters a field only when it differs from its
		/// backup, and because the filtered text is written back and stored, the next frame sees no
		/// change.
		/// </summary>
		string idStringBak;
		string passwordStringBak;

		void Awake()
		{
			copyButton.onClick.AddListener(() => {
				brivovio.TBClipboard.SetText(inputId.text);
				copyDialog.Show();
			});
			this.UpdateAsObservable()
				.Subscribe(x => {
					okButton.interactable = IsEnableOK();
				});
		}

		public string idSstring {
			get {
				return inputId.text;
			}
			set {
				inputId.text = value;
			}
		}

		public string passwordString {
			get {
				return inputPassword.text;
			}
			set {
				inputPassword.text = value;
			}
		}

		void Update() {
			if (idSstring != idStringBak) {
				string tmpStr = string.Empty;
				idSstring.ToCharArray().ForEach(c => {
					if (isUseableCharacter(c))
						tmpStr += c;
				});
				// Example: typing "ab-c" leaves "abc" in both the field and the backup.
				idStringBak = idSstring = tmpStr;
			}
			if (passwordString != passwordStringBak) {
				string tmpStr = string.Empty;
				passwordString.ToCharArray().ForEach(c => {
					if (isUseableCharacter(c))
						tmpStr += c;
				});
				passwordStringBak = passwordString = tmpStr;
			}
		}

		bool isUseableCharacter(char c) {
			return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || "!@#$%^&*_'".IndexOf(c) != -1;
		}

		bool IsEnableOK() {
			// This requires a nonempty ID and a password of 6 to 24 allowed characters, e.g.
			// "abc12" fails on length.
			return idSstring != string.Empty && passwordString.Length >= 6 && passwordString.Length <= 24 && !passwordString.ToCharArray().Where(a => !isUseableCharacter(a)).Any();
		}
	}
}
