/*
 * Dialog for choosing how to link an account. Each of the three link buttons records its
 * LinkageType and closes dialogControl with Yes, so the caller should read linkageType after the
 * dialog closes. The about button opens the description dialog without closing this one. If no
 * button is pressed, linkageType keeps its previous value, which starts at None.
 */
using UnityEngine;

namespace Tiger.OutGame
{
	public class LinkageSelectControl : MonoBehaviour {
		[Header("Buttons")]
		public ButtonAdapter	buttonTwitter;
		public ButtonAdapter	buttonFacebook;
		public ButtonAdapter	buttonIdRegistration;

		public ButtonAdapter	buttonAbout;

		public DialogControl	descriptionDialog;


		public DialogControl	dialogControl;
		public enum LinkageType{
			None,
			Twitter,
			Facebook,
			ID,
		}

		public LinkageType	linkageType;

		void Awake(){
			buttonTwitter.onClick.AddListener(()=>{
				linkageType = LinkageType.Twitter;
				dialogControl.Close(DialogControl.DialogResult.Yes);
			});
			buttonFacebook.onClick.AddListener(()=>{
				linkageType = LinkageType.Facebook;
				dialogControl.Close(DialogControl.DialogResult.Yes);
			});
			buttonIdRegistration.onClick.AddListener(()=>{
				linkageType = LinkageType.ID;
				dialogControl.Close(DialogControl.DialogResult.Yes);
			});
			buttonAbout.onClick.AddListener(()=>{
				descriptionDialog.Show();
			});
		}
	}
}
