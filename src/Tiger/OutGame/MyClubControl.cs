/*
 * Runs the club screen: tab toggles, editing of the introduction and club details, master
 * transfer, dissolution, leaving, the block list and new-item badges. Start wires the listeners.
 * Init then loads the member, application and friend lists, fills the child views and shows
 * master-only or member-only objects by role, and the Refresh methods redraw from new or stored
 * lists. Detail edits update PlayerStatus.current.club.club first and are then sent by EditClub.
 * The introduction is saved by a per-frame watcher that compares the field with a backup string.
 * Dissolution and leaving both end in dissolutionDialog, whose close shuts this screen and clears
 * the club.
 */
using Message;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class MyClubControl : MonoBehaviour
	{
        [Header("Toggle")]
        public Toggle managementToggle;
        public Toggle memberToggle;
        public Toggle requestToggle;
        public Toggle friendToggle;
        public Toggle dissolutionToggle;

        [Header("Toggle Text")]
        public Text requestToggleText;
        public Text friendToggleText;

        [Header("Content")]
        public ButtonAdapter introEditButton;
        public InputField introInputField;
        public ButtonAdapter policyEditButton;

        [Space]
        public ClubMemberControl clubMemberControl;
        [Space]
        public ApplicationListControl applicationListControl;
        [Space]
        public FriendInviteControl friendInviteControl;

        [Header("Buttons")]
        public ButtonAdapter transferMasterButton;
        public ButtonAdapter dissolutionButton;
        public ButtonAdapter leaveButton;
        public ButtonAdapter invitationInfoButton;
        public ButtonAdapter searchClubButton;
        public ButtonAdapter blockListButton;

        [Space]
        public Text dissolutionText;
        public Text dissolutionTabText;
        public Text dissolutionTabOffText;

        [Header("Dialog")]
        public DialogControl approvalDialog;
        public DialogControl dissolutionDialog;
        public DialogControl clubDetailEditDialog;
        public ClubDetailEditControl clubDetailEditControl;
        public DialogControl transferMasterDialog;
        public TransferMasterControl transferMasterControl;
        public DialogControl blockListDialog;
        public BlockListControl blockListControl;

        [Header("Tab Control")]
        public ClubManagementControl clubManagementControl;

        [Header("New Badge")]
        public Image newBadgeClubMember;
        public Image newBadgeApprovalRequest;
        public Image newBadgeInvitationRequest;
        public Image newBadgeInvitationRequestButton;

        [Header("Club Master Enable")]
        public GameObject[] clubMasterObject;
        public GameObject[] clubMemberObject;

        [Space]
        public GuildControl guildControl;

        public List<FriendTeam> friendTeam;
        public List<ClubMember> clubMemberList;
        public List<ClubMember> applicationList;
        public List<FriendTeam> friendList;

        /// <summary>
        /// Last introduction text that was loaded or sent; the watcher in Start saves only when the
        /// field text differs from it.
        /// </summary>
        string introInputFieldBak;

        private void Start()
        {
            Tiger.OutGame.CardIconControl.SetStatusType("LevelSort");

            // クラブ紹介
            introEditButton.onClick.AddListener(() =>
            {
                // Forwards a synthetic pointer click to the input field, so the edit button starts
                // editing as if the field itself were tapped.
                introInputField.OnPointerClick(new PointerEventData(EventSystem.current));
            });

            // クラブ情報編集
            policyEditButton.onClick.AddListener(() =>
            {
                clubDetailEditDialog.Show();
                clubDetailEditControl.Init();
            });
            clubDetailEditDialog.confirmButton.onClick.AddListener(() =>
            {
                // MakeResult must run first so markId, policyType and approvalType hold the edited
                // values. They are copied into the local club data before the views refresh and
                // before EditClub, which reads these same fields to build its request.
                clubDetailEditControl.MakeResult();

                PlayerStatus.current.club.club.mark_id = clubDetailEditControl.markId;
                PlayerStatus.current.club.club.policy_type = clubDetailEditControl.policyType;
                PlayerStatus.current.club.club.approval_type = clubDetailEditControl.approvalType;

                guildControl.Refresh();
                clubManagementControl.Init(PlayerStatus.current.club.club);

                StartCoroutine(EditClub());
            });

            // マスター指定
            transferMasterButton.onClick.AddListener(() =>
            {
                transferMasterDialog.Show();
                transferMasterControl.Init(clubMemberList);
            });
            transferMasterDialog.onClose.AddListener((dlg) =>
            {
                // Only a completed transfer closes this screen's own dialog and flags the club for
                // reload, since the player's role has changed; closing without a transfer leaves
                // the screen open.
                if (transferMasterControl.isTransferDone)
                { 
                    gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.None);
                    guildControl.isReqClubReload = true;
                }
            });

            // 解体
            dissolutionButton.onClick.AddListener(() =>
            {
                // Only the OK callback starts the dissolution coroutine; cancel passes null and
                // does nothing.
                HeaderControl.ShowConfirmDialog(MessageManager.Instance.GetMessage(18175), MessageManager.Instance.GetMessage(18176), "OK", "キャンセル",
                    () =>
                    {
                        StartCoroutine(_OnDissolution());
                    }, null, false);
            });
            // 脱退
            leaveButton.onClick.AddListener(() =>
            {
                HeaderControl.ShowConfirmDialog(MessageManager.Instance.GetMessage(18173), MessageManager.Instance.GetMessage(18174), "OK", "キャンセル",
                    () =>
                    {
                        StartCoroutine(_OnLeave());
                    }, null, false);
            });

            // 招待 / 申請を見る
            invitationInfoButton.onClick.AddListener(() =>
            {
                guildControl.OnInviteClub();
            });

            // クラブを探す
            searchClubButton.onClick.AddListener(() =>
            {
                guildControl.OnSearchClub();
            });

            // ブロックリスト
            blockListButton.onClick.AddListener(() =>
            {
                OnBlockList();
            });

            // Both _OnDissolution and _OnLeave show this dialog, so after either of them succeeds,
            // closing it shuts the club screen and clears the club from guildControl.
            dissolutionDialog.onClose.AddListener((dlg) =>
            {
                gameObject.GetComponent<DialogControl>().Close(DialogControl.DialogResult.None);
                guildControl.clubClear();
            });

            managementToggle.onValueChanged.AddListener((isOn) =>
            {
                // The sound plays only for the tab being turned on, because the tab turned off
                // fires the same event with false.
                if (isOn)
                    Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1063);
            });
            memberToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                    Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1063);
            });
            requestToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                    Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1063);
                // Runs on every change, on or off, and removes type 1 notifications, the same type
                // that drives newBadgeApprovalRequest.
                guildControl.RemoveClubNotificationRequestType(1);
            });
            friendToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                    Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1063);
            });
            dissolutionToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                    Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1063);
            });

            introInputField.onValidateInput += ValidateInputText.Validation;
            // Checks every frame, so a save is sent only after the field loses focus with changed
            // text. The backup is updated before the coroutine starts, so the next frame does not
            // send the same text again.
            this.UpdateAsObservable()
               .Subscribe(x =>
               {
                   if (!introInputField.isFocused && introInputField.text != introInputFieldBak)
                   {
                       introInputFieldBak = introInputField.text;
                       StartCoroutine(EditClub());
                   }

               });

        }

        IEnumerator EditClub()
        {
            // Nothing is sent unless the player is assigned to a club. The callback only logs, and
            // the local data was already changed by the caller.
            if (PlayerStatus.current.club.isAssigned)
            {
                // クラブの編集
                yield return ApiControl.ClubEdit(PlayerStatus.current.club.club.mark_id, introInputField.text, PlayerStatus.current.club.club.policy_type, PlayerStatus.current.club.club.approval_type, (res) =>
                {
                    Debug.Log("クラブを編集しました。");
                });
            }
        }

        public void Refresh(List<ClubMember> clubMemberList, List<ClubMember> applicationList, List<FriendTeam> friendList)
        {
            clubManagementControl.Init(PlayerStatus.current.club.club);
            // Each assignment stores the new list in its field and passes the same list on, so the
            // coroutine Refresh and the transfer dialog later use these lists.
            clubMemberControl.Init(this.clubMemberList = clubMemberList);
            applicationListControl.Init(this.applicationList = applicationList);
            friendInviteControl.Init(this.friendList = friendList, clubMemberList.Select(a => a.friend_team).ToList());
        }

        public void RefreshToggle()
        {
            // リクエストタブ
            bool isEnabled = guildControl.isClubMaster() && PlayerStatus.current.club.club.approval_type == 1;
            requestToggle.interactable = isEnabled;
            requestToggleText.color = isEnabled ? new Color(1, 1, 1, 1) : new Color(0.5f, 0.5f, 0.5f, 1f);

            // 新規加入者タブ
            isEnabled = guildControl.isClubMaster();
            friendToggle.interactable = isEnabled;
            friendToggleText.color = isEnabled ? new Color(1, 1, 1, 1) : new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        public void RefreshBadgeIcon()
        {
            // Badges follow notification types 1 and 2; the invitation badge and the button badge
            // share one value.
            newBadgeApprovalRequest.enabled = PlayerStatus.current.club.clubnotificationList.Where(a => a.notification_type == 1).Any();
            newBadgeInvitationRequest.enabled = newBadgeInvitationRequestButton.enabled =　PlayerStatus.current.club.clubnotificationList.Where(a => a.notification_type == 2).Any();
        }

        /// <summary>
        /// Uses the stored lists, so Init or Refresh with lists must run first, because
        /// clubMemberList is read with Select. The child views load one after another, then the
        /// badges update.
        /// </summary>
        public IEnumerator Refresh()
        {
            yield return clubMemberControl.InitCoroutine(clubMemberList);
            yield return applicationListControl.InitCoroutine(applicationList);
            yield return friendInviteControl.InitCoroutine(friendList, clubMemberList.Select(a => a.friend_team).ToList());
            RefreshBadgeIcon();
        }

        public void Init(
            List<ClubMember> _clubMemberList,
            List<ClubMember> _applicationList,
            List<FriendTeam> _friendList)
        {
            // Every open starts on the management tab, with the other tabs off.
            managementToggle.isOn = true;
            memberToggle.isOn = false;
            requestToggle.isOn = false;
            friendToggle.isOn = false;
            dissolutionToggle.isOn = false;

            clubMemberList = _clubMemberList;
            applicationList = _applicationList;
            friendList = _friendList;

            clubMemberControl.Init(clubMemberList);
            applicationListControl.Init(applicationList);
            friendInviteControl.Init(friendList, clubMemberList.Select(a => a.friend_team).ToList());

            introInputField.text = PlayerStatus.current.club.club.introduction;
            // The backup matches the loaded text, so the watcher in Start does not send the loaded
            // introduction back as an edit.
            introInputFieldBak = introInputField.text;

            clubManagementControl.Init(PlayerStatus.current.club.club);

            RefreshBadgeIcon();

            policyEditButton.gameObject.SetActive(guildControl.isClubMaster());
            introEditButton.gameObject.SetActive(guildControl.isClubMaster());

            // Master objects show only for the master and member objects only for everyone else,
            // so exactly one group is visible.
            foreach (var obj in clubMasterObject)
            {
                obj.SetActive(guildControl.isClubMaster());
            }
            foreach (var obj in clubMemberObject)
            {
                obj.SetActive(!guildControl.isClubMaster());
            }

        }

        IEnumerator _OnDissolution()
        {

            yield return ApiControl.ClubBreakup((int)PlayerStatus.current.club.clubId,
                (res) =>
                {
                    // The stored value is divided by 86400 using integer division; for example,
                    // 259200 shows as 3. The registration restriction flag is set only when the
                    // breakup call succeeds.
                    dissolutionDialog.messageText.text = MessageManager.Instance.GetMessage(13002, PlayerStatus.current.club.club.name, DBaccessor.DB.Instance.CommonKeyValue.get_value_int(39008u)/86400);
                    dissolutionDialog.Show();
                    PlayerStatus.current.club.isRestrictingToRegisteClub = true;
                });
        }

        IEnumerator _OnLeave()
        {

            yield return ApiControl.ClubLeave((int)PlayerStatus.current.club.clubId,
                (res) =>
                {
                    // Leaving uses the same dialog with message 13003, so closing it clears the
                    // club just as dissolution does.
                    dissolutionDialog.messageText.text = MessageManager.Instance.GetMessage(13003, PlayerStatus.current.club.club.name);
                    dissolutionDialog.Show();
                });
        }

        void OnBlockList()
        {
            // Shows the dialog before filling the list.
            blockListDialog.Show();
            blockListControl.InitList();
        }
    }
}
