/*
 * Lists club members who applied to join and lets the club master approve or reject each one.
 * Pressing a row button stores that icon and an approve/reject flag, then opens a confirmation
 * dialog. Its Yes result starts ApiProc, whose API callback runs _done. _done drops the member
 * from the guild's pending list, refreshes the club view, clears that member's notifications and
 * shows a result dialog. Closing the result dialog reloads club info only after an approval. The
 * icon and isApproved fields carry the latest selection across these asynchronous steps.
 */
using Message;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
	public class ApplicationListControl : GenericTableControl<ClubMemberIconControl, ClubMember>
	{

		[SerializeField]
		public DialogControl approvalDialog;
		[SerializeField]
		public ClubMemberIconControl approvalClubMemberIconControl;
		[SerializeField]
		public DialogControl doneDialog;
		[SerializeField]
		public Text existDataText;
		[SerializeField]
		[Space(10)]

		public MyClubControl myClubControl;

		[SerializeField]
		public GuildControl guildControl;


		ClubMemberIconControl icon;

		bool isApproved;

		// Use this for initialization
		void Start()
		{
			onSelectWithButton.AddListener((icon) =>
			{
				this.icon = icon;
				// Any button whose GameObject is not named exactly "ApproveButton" counts as a
				// rejection.
				isApproved = selectedButton.gameObject.name == "ApproveButton";
				approvalDialog.Show();
				var approve = isApproved ? Message.MessageManager.Instance.GetMessage(12985) : Message.MessageManager.Instance.GetMessage(12986);
				approvalDialog.titleText.text = Message.MessageManager.Instance.GetMessage(12983) + approve;
				approvalDialog.messageText.text = Message.MessageManager.Instance.GetMessage(12984, approve);
				approvalClubMemberIconControl.clubMember = icon.clubMember;
			});

			GuildControl.OnResult(approvalDialog, DialogControl.DialogResult.Yes, (_) =>
			{
				StartCoroutine(ApiProc());
			});

			GuildControl.OnClose(doneDialog, (_) =>
			{
				if (isApproved)
				{
					guildControl.ReloadClubInfo();
				}
			});
		}

		/// <summary>
		/// Starts the refresh without waiting; InitCoroutine is the form a caller can yield on.
		/// </summary>
		public void Init(List<ClubMember> clubMemberList)
		{
			StartCoroutine(UpdateFriendList(clubMemberList));
		}

		public IEnumerator InitCoroutine(List<ClubMember> clubMemberList)
		{
			yield return UpdateFriendList(clubMemberList);
		}

		IEnumerator UpdateFriendList(List<ClubMember> clubMemberList)
		{


			clubMemberList.ForEach(f =>
			{

				// A member is flagged new when the current club holds a notification of type 1
				// sent from that member's friendId.
				f.friend_team.player.isNew = (PlayerStatus.current.club.clubnotificationList.Where(x => x.notification_type == 1 && x.from_user_profile_id == f.friend_team.player.friendId)).Any();
			});
			yield return base.ResetList(clubMemberList);

			this.iconList.ForEach(i =>
			{
				// Row action buttons are shown only to the club master; other players see the list
				// without actions.
				if (i.selectButton) { i.selectButton.gameObject.SetActive(guildControl.isClubMaster()); }

				i.rejectButton.gameObject.SetActive(guildControl.isClubMaster());
			});

			// existDataText is shown only when the list has at least one member.
			existDataText.enabled = clubMemberList.Count == 0 ? false : true;

		}

		IEnumerator ApiProc()
		{
			// Set here and cleared in _done after the API response has arrived.
			BlockerControl.isDisableBlocker = true;
			yield return ApiControl.ClubApproveresult(icon.clubMember.friend_team.player.friendId, isApproved, (ApiClubApproveresult res) =>
			{
				StartCoroutine(_done());
			});
		}

		IEnumerator _done()
		{
			guildControl.approveList.RemoveAll(x => x.friend_team.player.friendId == icon.clubMember.friend_team.player.friendId);

			BlockerControl.isDisableBlocker = false;

			yield return myClubControl.Refresh();


			// Gathers the ids of the same type-1 notifications that drove the isNew flag, so they
			// are removed once the decision is made.
			var ids = PlayerStatus.current.club.clubnotificationList.Where(a => a.from_user_profile_id == icon.clubMember.friend_team.player.friendId && a.notification_type == 1).Select(a => a.id).ToList();
			guildControl.RemoveClubNotificationRequest(ids);

			doneDialog.Show();
			doneDialog.messageText.text = isApproved ? Message.MessageManager.Instance.GetMessage(12987, icon.clubMember.friend_team.player.playerName) : Message.MessageManager.Instance.GetMessage(12988, icon.clubMember.friend_team.player.playerName);
		}
	}
}
