/*
 * Lists clubs that have invited the player and handles joining one, denying one or denying all. A
 * selection made with the button named Join or Deny asks for confirmation, then runs the guild
 * control's InviteResult. Its callback drops the club from this list and from the guild control's
 * invitation list. Joining closes the dialog. Denying closes it only when no invitations remain,
 * and otherwise rebuilds the rows.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

namespace Tiger.OutGame {
public class InvitationInfoControl : GenericTableControl<ClubIconControl, Club>
{
	public ButtonAdapter deleteAllButton;
	public GuildControl guildControl;
	private ClubIconControl selectClubIcon;

	void Start(){
		onSelectWithButton.AddListener((ClubIconControl icon) => {
			selectClubIcon = icon;
			// Any other button name does nothing.
			if (this.selectedButton.name == "Join")
			{
				var txt = guildControl.clubJoinMessage(PlayerStatus.current.club.club, icon.club, false);
				guildControl.ConfirmDialog(Message.MessageManager.Instance.GetMessage(18181), txt, () => {
					StartCoroutine(guildControl.InviteResult(selectClubIcon.club, true, () => {
						this.dataList.RemoveAll(x => x.id == selectClubIcon.club.id);
						guildControl.inviberList.RemoveAll(x => x.id == selectClubIcon.club.id);
						this.gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.None);
						guildControl.isReqClubReload = true;
					}));
				});
			}
			else if (this.selectedButton.name == "Deny")
			{
				var txt = Message.MessageManager.Instance.GetMessage(13030, icon.club.name);
				guildControl.ConfirmDialog(Message.MessageManager.Instance.GetMessage(18181), txt, () => {
					StartCoroutine(guildControl.InviteResult(selectClubIcon.club, false, () => {
						this.dataList.RemoveAll(x => x.id == selectClubIcon.club.id);
						guildControl.inviberList.RemoveAll(x => x.id == selectClubIcon.club.id);
						// Example: denying the only invitation closes the dialog, while denying
						// one of three rebuilds the remaining two rows.
						if (this.dataList.Count == 0)
							this.gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.None);
						else
							StartCoroutine(ResetList(this.dataList));
					}));
				});
			}
		});

		this.deleteAllButton.onClick.AddListener(() => {
			HeaderControl.ShowConfirmDialog(
				Message.MessageManager.Instance.GetMessage(18179),
				Message.MessageManager.Instance.GetMessage(18180),
				"OK", "キャンセル",
				() => {
					StartCoroutine(DenyAllClub());
				}, null, false);
		});
	}

	public void Init(List<Club> clubList)
	{
		StartCoroutine(UpdateClubList (clubList));
	}

	private IEnumerator UpdateClubList(List<Club> clubList)
	{
		if (clubList == null)
			yield break;

		yield return StartCoroutine(ResetList(clubList));
		clubList = null;

		// After the rows are rebuilt, each icon's badge shows only if the player has a club
		// notification of type 2 from that club.
		iconList.ForEach(i => i.badgeIcon.enabled = PlayerStatus.current.club.clubnotificationList.Where(x => x.notification_type == 2 && x.club_id == i.club.id).Any());
	}

	private IEnumerator DenyAllClub() {
		// Every listed id goes in one request, and the lists are cleared only inside its callback.
		yield return ApiControl.ClubRefuseinvite(this.dataList.Select(a => a.id).ToList(), _res => {
			StartCoroutine(_DenyAllClub());
		});
	}

	private IEnumerator _DenyAllClub() {
		this.dataList.Clear();
		yield return StartCoroutine(ResetList(this.dataList));
		guildControl.inviberList.Clear();

		var title = Message.MessageManager.Instance.GetMessage(18178);
		var txt = Message.MessageManager.Instance.GetMessage(18177);
		guildControl.MessageDialog(title, txt, null, null, null, () => {
			this.gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.None);
			guildControl.isReqNoInvitationDialog = true;
		});
	}
}
}
