/*
 * Runs the club invitation list, whose rows are the FriendTeams passed to Init minus the current
 * club members. A row button either invites that player or withdraws a pending invitation.
 * Selecting a row records the icon and the action and opens a confirmation dialog. Confirming
 * checks a minimum rank and then starts the matching API call. Each successful call updates
 * PlayerStatus.current.club.invitedList, and iconListRefresh redraws the buttons from it, which
 * needs the clubMemberList set by Init.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.UI;
using Message;

namespace Tiger.OutGame
{
    /// <summary>
    /// クラブフレンド招待ダイアログ.
    /// </summary>
    public class FriendInviteControl : GenericTableControl<FriendTeamIconClubControl, FriendTeam>
    {
        [Header("Invite Dialog")] public DialogControl inviteDialog;
        public DialogControl inviteDoneDialog;


        [Space] public Text existDataText;

        private FriendTeamIconClubControl selectIcon;
        private List<FriendTeam> clubMemberList;

        /// <summary>
        /// Set on each row selection and read later by Invite, once the dialog has been confirmed.
        /// </summary>
        private bool isInviteButton;

        // Use this for initialization
        void Start()
        {
            this.onSelectWithButton.AddListener(icon =>
             {
                 this.selectIcon = icon;
                 // The pressed button's GameObject name decides the action: only a button named
                 // InvitationButton invites, and any other button cancels.
                 this.isInviteButton = (this.selectedButton.gameObject.name == "InvitationButton");
                 this.inviteDialog.Show();
                 this.inviteDialog.GetComponentInChildren<FriendTeamClubControl>().friendTeam = icon.friendTeam;
                 this.inviteDialog.messageText.text = isInviteButton ? "このフォローをクラブに招待します。よろしいですか？" : "このフォローの招待を取り消します。よろしいですか？";
             });
            GuildControl.OnResult(inviteDialog, DialogControl.DialogResult.Yes, _ =>
            {
                // A player below the rank stored under CommonKeyValue key 22005 gets an alert and
                // no request is sent; the check also applies to cancellations.
                if (selectIcon.friendTeam.player.playerRank < DBaccessor.DB.Instance.CommonKeyValue.IntValue(22005))
                {
                    HeaderControl.ShowAlertDialog(string.Format("{0}さんは\nRank{1}未満なので招待できませんでした。", selectIcon.friendTeam.player.playerName, DBaccessor.DB.Instance.CommonKeyValue.IntValue(22005)), "招待不可", "OK");
                    return;
                }
                StartCoroutine(Invite(selectIcon.friendTeam.player.friendId));
            });
        }
        private IEnumerator Invite(long memberId)
        {
            if (isInviteButton)
            {
                yield return ApiControl.ClubInvitation(memberId, (res) =>
                {
                    inviteDoneDialog.Show();
                    inviteDoneDialog.messageText.text = MessageManager.Instance.GetMessage(13037, selectIcon.friendTeam.player.playerName);
                    // The invited list may not exist yet, so it is created before the id is added.
                    if (PlayerStatus.current.club.invitedList == null) PlayerStatus.current.club.invitedList = new List<long>();
                    PlayerStatus.current.club.invitedList.Add(memberId);
                    iconListRefresh();
                });
            }
            else
            {
                yield return ApiControl.ClubCancelinvite(memberId, (res) =>
                {
                    inviteDoneDialog.Show();
                    inviteDoneDialog.messageText.text = selectIcon.friendTeam.player.playerName + "さんへの招待を取り消しました。";
                    PlayerStatus.current.club.invitedList.Remove(memberId);
                    iconListRefresh();
                });
            }
        }


        public void Init(List<FriendTeam> friendList, List<FriendTeam> _clubMemberList)
        {
            StartCoroutine(InitCoroutine(friendList, _clubMemberList));
        }

        public IEnumerator InitCoroutine(List<FriendTeam> friendList, List<FriendTeam> _clubMemberList)
        {
            clubMemberList = _clubMemberList;
            List<long> clubMemberIdList = _clubMemberList.Select(a => a.player.friendId).ToList();
            // Removes current members from the list passed in, so the caller's list changes too.
            // For example, friends with ids 1, 2 and 3 and member 2 leave rows 1 and 3.
            friendList.RemoveAll(a => clubMemberIdList.Contains(a.player.friendId)); // member削除
            yield return ResetList(friendList);
            // The text is enabled when at least one row remains.
            existDataText.enabled = friendList.Count == 0 ? false : true;
            iconListRefresh();
        }

        // クラブメンバーの状態を更新する
        private void iconListRefresh()
        {
            List<long> invitedList = PlayerStatus.current.club.invitedList;
            iconList.ForEach(i =>
            {
                // True when the row's player is absent from clubMemberList; a player found there
                // gets neither button.
                bool isMemberJoined = clubMemberList.Find(a => a.player.friendId == i.friendTeam.player.friendId) == null;
                // 招待中プレイヤー
                bool isInvited = invitedList != null ? invitedList.Contains(i.friendTeam.player.friendId) : false;
                if (!isMemberJoined)
                {
                    i.followButton.gameObject.SetActive(false);
                    i.rejectButton.gameObject.SetActive(false);
                }
                else
                {
                    // A non-member shows exactly one button: follow when no invitation is pending,
                    // reject when the id is in invitedList. A null list counts as nothing invited.
                    i.followButton.gameObject.SetActive(!isInvited);
                    i.rejectButton.gameObject.SetActive(isInvited);
                }
            });
        }
    }
}
