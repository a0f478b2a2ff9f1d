/*
 * Shows the player's pending club application and lets them cancel it. Init shows the panel only
 * when an application exists. The cancel button opens a confirmation, and Yes sends the cancel
 * request. Closing the done dialog clears the stored application and refreshes the guild screen.
 */
using System.Collections;

using UnityEngine;

using Caltenex.WebNetwork;

using Message;

namespace Tiger.OutGame
{
	/// <summary>
	/// マイギルドについての、申請中ダイアログに関するスクリプト
	/// </summary>
	public class ApplyingDialogControl : MonoBehaviour
	{
		[SerializeField]
		public ButtonAdapter cancelButton;
		[SerializeField]
		public DialogControl cancelDialog;
		[SerializeField]
		public DialogControl cancelDoneDialog;

		[SerializeField]
		public GuildControl guildControl;

		// Use this for initialization
		void Start()
		{
			cancelButton.onClick.AddListener(() =>
			{
				cancelDialog.Show();
				cancelDialog.messageText.text = guildControl.clubApplicationCancelMessage(PlayerStatus.current.club.clubApplying, false);
			});

			GuildControl.OnResult(cancelDialog, DialogControl.DialogResult.Yes, (_) =>
			{
				StartCoroutine(CancelclubApplying());
			});

			GuildControl.OnClose(cancelDoneDialog, (_) =>
			{
				PlayerStatus.current.club.clubApplying = null;

				guildControl.Refresh();
			});
		}

		public void Init()
		{
			if (PlayerStatus.current.club.clubApplying != null)
			{
				// The done-dialog text is prepared here while clubApplying is still set, because
				// closing that dialog clears it.
				cancelDoneDialog.messageText.text = guildControl.clubApplicationCancelMessage(PlayerStatus.current.club.clubApplying, true);
				this.GetComponentInChildren<ClubIconControl>().club = PlayerStatus.current.club.clubApplying;
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		IEnumerator CancelclubApplying()
		{

			yield return ApiControl.ClubCancelRequest((ApiClubCancelrequest res) =>
			{
				cancelDoneDialog.Show();
			});
		}
	}
}
