/*
 * Lists club members so the player can pick one to receive the club master role, then sends the
 * transfer request. Init takes the member list and, through _Init, rebuilds the icons, marks the
 * current master and hides the select button on the player's own entry. Picking an icon stores it
 * in the icon field, shows the confirmation dialog and fills it. A Yes result runs ApiProc, which
 * calls the transfer API for the stored member. Init clears isTransferDone and only the API's
 * success callback sets it; it gates the completion alert and the closing of this object's dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Message;
using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
    public class TransferMasterControl : GenericTableControl<ClubMemberIconControl, ClubMember>
    {
        //====================       serializable field        ====================
        public DialogControl transferMasterConfirmDialog;
        public TransferMasterConfirmControl transferMasterConfirmControl;

        [Space]
        public bool isTransferDone;

        //====================       impliment field        ====================

        [Space]
        public MyClubControl myClubControl;
        public GuildControl guildControl;

        //====================       private field        ====================
        ClubMemberIconControl icon;

        #region - Private Method -

        void Start()
        {
            onSelectWithButton.AddListener(
                (ClubMemberIconControl icon) =>
                {
                    // The selection is kept in a field because ApiProc runs later, from the
                    // dialog's Yes callback, and reads the member from it.
                    this.icon = icon;
                    transferMasterConfirmDialog.Show();
                    transferMasterConfirmControl.Init(icon.clubMember);
                });

            GuildControl.OnResult(transferMasterConfirmDialog, DialogControl.DialogResult.Yes,
                (DialogControl _) =>
                {
                    StartCoroutine(ApiProc());
                });
			return;
        }
        #endregion - Private Method -

        //====================       public, static                    ====================

        public void Init(List<ClubMember> clubMemberList)
        {
            isTransferDone = false;

            // A null or empty list leaves the previous icons untouched and starts no coroutine.
            if( clubMemberList == null || clubMemberList.Count == 0)
            {
                return;
            }
            StartCoroutine(_Init(clubMemberList));
			return;
        }

        IEnumerator _Init(List<ClubMember> clubMemberList)
        {
            yield return StartCoroutine(ResetList(clubMemberList));

            iconList.ForEach(f =>
            {
                var leaderMarkCtrl = f.GetComponentInChildren<LeadermarkControl>();
                if (leaderMarkCtrl)
                {
                    leaderMarkCtrl.leaderMark.enabled = f.clubMember.friend_team.player.friendId == PlayerStatus.current.club.club.master.friendId;
                }

                // Hiding the select button on the player's own entry stops them from choosing
                // themselves.
                f.selectButton.gameObject.SetActive(f.clubMember.friend_team.player.friendId != PlayerStatus.current.playerIdValue);
			});
        }

        //====================       private method        ====================
        IEnumerator ApiProc()
        {
            // クラブ長移譲
            yield return StartCoroutine(
                ApiControl.ClubTransfermaster(icon.clubMember.friend_team.player.friendId,
            (ApiClubTransfermaster res) =>
            {
                isTransferDone = true;
            }));

            // If the callback never ran, the coroutine ends with no alert and the dialog stays
            // open.
            if (isTransferDone)
            {
                HeaderControl.ShowAlertDialog("クラブのマスター権限が譲渡されました。", "マスター移譲完了", "OK");
                yield return StartCoroutine(HeaderControl.WaitOnClose());
                base.gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.None);
            }
        }
    }
}
