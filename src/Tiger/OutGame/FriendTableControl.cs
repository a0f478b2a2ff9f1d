/*
 * Drives one of two friend panels: the players the user follows or, with follower set, the user's
 * followers. Start wires the sort, search, switch and card-detail controls and starts LoadData.
 * LoadData hands the chosen list to the base table, and OnLayout then rebinds each row's events
 * and applies the sort. Follow, unfollow and search all end in one confirmation dialog whose
 * outcome calls an API and lays the list out again. The sort rule is copied to and from
 * PlayerStatus.current, so each panel keeps its order between visits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Message;
using Caltenex.WebNetwork;
using Tiger.OutGame;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;
using Toggle = UnityEngine.UI.Toggle;
using Random = UnityEngine.Random;
using Graphic = UnityEngine.UI.Graphic;

// 状態記録用クラス
public class FriendSortRule
{
    /// <summary>
    /// OnSort stores fresh copies in PlayerStatus.current and GetSortRule copies them back, so a
    /// panel's edits never change the stored rule object.
    /// </summary>
    public string sortName;
    public bool isDescending;

    public FriendSortRule()
    {
        this.sortName = default(string);
        this.isDescending = default(bool);
    }

    public FriendSortRule(string sortName, bool isDescending)
    {
        this.sortName = sortName;
        this.isDescending = isDescending;
    }
}

namespace Tiger.OutGame
{
    public class FriendTableControl : GenericTableControl<FriendIconControl, Friend>
    {
        /// <summary>
        /// Shared by every FriendTableControl: it is true at start and again after any panel is
        /// destroyed. LoadData refetches both lists only while it is true and then clears it, and
        /// EnableAnime waits for it to clear.
        /// </summary>
        private static bool _needUpdateList = true;

        [Header("Card Detail")]
        [SerializeField]
        SimpleCardDisplay _cardDetail;
        [SerializeField]
        ButtonAdapter _cardDetailBlocker;


        [Header("Switch")]
        [SerializeField]
        private ButtonAdapter switchButton;
        [SerializeField]
        private FriendTableControl otherPanel;
        [SerializeField]
        private CompositeAnimator enableAnimator;
        [SerializeField]
        private CompositeAnimator disableAnimator;


        [Header("Sort")]
        [SerializeField] private ButtonAdapter sortButton;
        [SerializeField] private Toggle sortOrder;
        [SerializeField] private DialogControl sortDialog;
        [SerializeField] private ToggleGroup sortGroup;


        [Header("Follow")]
        [SerializeField] private DialogControl followDialog;
        [SerializeField] private FriendIconControl followFriend;


        [Header("Search")]
        [SerializeField]
        private ButtonAdapter searchButton;
        [SerializeField]
        private DialogControl searchDialog;
        [SerializeField]
        private InputField searchIdInput;
        [SerializeField]
        private Text playerId;

        /// <summary>
        /// Chooses the follower list, follower limit, follower sort and the reject API instead of
        /// the follow ones.
        /// </summary>
        [Space]
        [SerializeField]
        private bool follower;
        [SerializeField]
        private Image followerNewImage;


        /// <summary>
        /// The player the follow dialog acts on; ShowFollowDialog sets it and OnFollowConfirm and
        /// the API calls read it.
        /// </summary>
        private Friend targetFriend;
        private FriendSortRule sortRule;

        void Start()
        {
            this.sortButton.onClick.AddListener(OnSortButton);
            this.sortDialog.onClose.AddListener(OnSortDialog);
            this.sortOrder.onValueChanged.AddListener(OnSortOrder);

            // Search is optional, and all three parts must be assigned for it to be wired.
            if (this.searchButton != null && this.searchDialog != null && this.searchIdInput != null)
            {
                this.searchButton.onClick.AddListener(this.searchDialog.Show);
                this.searchDialog.onClose.AddListener(OnSearch);
                // On the follow panel, the confirm button is enabled only when
                // BasicExtentions.IsNullOrEmpty reports false for the ID text. On the follower
                // panel the Where drops every change, so the button keeps its state.
                this.searchIdInput.OnValueChangedAsObservable().Where(_ => !follower).Select(BasicExtentions.IsNullOrEmpty).Subscribe(isEmpty =>
                {
                    this.searchDialog.confirmButton.interactable = !isEmpty;
                }).AddTo(this);
            }

            this.switchButton.onClick.AddListener(OnSwitch);

            PlayerStatus.current.playerId.SubscribeToText(this.playerId).AddTo(this);

            if ((bool)this.scrollView)
            {
                this.scrollView.gameObject.SetActive(false);
                this.scrollView.gameObject.SetActive(true);
            }

            if (_cardDetailBlocker != null)
            {
                // Clearing first leaves CloseCardDetail as the blocker's only click listener.
                _cardDetailBlocker.onClick.RemoveAllListeners();
                _cardDetailBlocker.onClick.AddListener(CloseCardDetail);
            }

            if (followFriend != null)
            {
                followFriend.onIcon.RemoveAllListeners();
                followFriend.onIcon.AddListener(OnCardIcon);
            }

            // LoadData ends in OnSort, which reads sortRule, so the rule must exist first.
            GetSortRule();

            StartCoroutine(LoadData());
        }

        void OnEnable()
        {
            // Runs on every activation, including the first, which Unity performs before Start.
            StartCoroutine(EnableAnime());
        }

        void OnDisable()
        {
            // Leaving the follower panel clears isNew on every follower, so their new badges are
            // gone the next time the list is drawn.
            if (this.follower)
            {
                PlayerStatus.current.followerList.ForEach(f =>
                {
                    if (f != null)
                    {
                        f.isNew = false;
                    }
                });
            }
        }

        void OnDestroy()
        {
            // Destroying any panel makes the next LoadData, in whichever panel, refetch both
            // lists.
            _needUpdateList = true;
        }
        private IEnumerator EnableAnime()
        {
            // Without an enable animator nothing happens on enable, and that includes the sort
            // below.
            if (this.enableAnimator != null)
            {
                this.enableAnimator.enabled = true;
                this.enableAnimator.Seek = 0;
                this.enableAnimator.Play();
                // Waits until some LoadData has refreshed the lists; on later activations the flag
                // is already clear.
                yield return new WaitUntil(() => { return !_needUpdateList; });
                // Called again because this coroutine starts in OnEnable, which can come before
                // Start, so the rule may not have been restored yet.
                GetSortRule();
                OnSort();
                if (!this.follower && this.followerNewImage != null)
                {
                    // Only the follow panel shows the new-follower marker.
                    this.followerNewImage.gameObject.SetActive(PlayerStatus.current.hasNewFollower);
                }
                while (enableAnimator.IsPlaying()) { yield return null; }
                this.enableAnimator.enabled = true;
                this.enableAnimator.Play();
                this.enableAnimator.Seek = 1;
            }
        }



        // ソートで保持している値を復元
        void GetSortRule()
        {
            // An existing rule is kept, so the panel's own choice wins over PlayerStatus once it
            // has been set.
            if (sortRule == null)
            {
                this.sortRule = follower ? new FriendSortRule(PlayerStatus.current.followerSort.sortName, PlayerStatus.current.followerSort.isDescending) : new FriendSortRule(PlayerStatus.current.followSort.sortName, PlayerStatus.current.followSort.isDescending);
            }
        }


        private IEnumerator LoadData()
        {
            yield return PlayerStatus.current.LoadData();
            // Only a load made while the shared flag is set calls the two list APIs; later loads
            // reuse the lists already in PlayerStatus.current.
            if (_needUpdateList)
            {
                // フォロー・フォロワーリストを再取得
                yield return ApiControl.FriendFollowlist();
                yield return ApiControl.FriendFollowerlist();
                _needUpdateList = false;
            }
            // The panel type picks both the list and its size limit for the base table.
            if (!this.follower)
            {
                this.dataList = PlayerStatus.current.friendList;
                this.maxSize = PlayerStatus.current.currentFriendLimit;
            }
            else
            {
                this.dataList = PlayerStatus.current.followerList;
                this.maxSize = PlayerStatus.current.currentFollowerLimit;
            }
            OnLayout();
        }


        private void OnLayout()
        {
            this.StartCoroutine(this.OnLayoutCoroutine());
        }
        private IEnumerator OnLayoutCoroutine()
        {
            yield return StartCoroutine(SetScroll());

            // Clearing before adding keeps one handler per event when layout runs again after a
            // follow or unfollow.
            for (var i = 0; i < this.iconList.Count; ++i)
            {
                var icon = this.iconList[i];
                icon.onFollow.RemoveAllListeners();
                icon.onUnfollow.RemoveAllListeners();
                icon.onIcon.RemoveAllListeners();
                icon.onFollow.AddListener(OnFollow);
                icon.onUnfollow.AddListener(OnUnfollow);
                icon.onIcon.AddListener(OnCardIcon);
            }
            OnSort();
        }

        // ソートした際に状態を保存
        private void OnSortOrder(bool isDescending)
        {
            // Ignoring an unchanged value stops OnSort, which sets this toggle itself, from
            // sorting twice.
            if (isDescending == this.sortRule.isDescending)
            {
                return;
            }
            this.sortRule.isDescending = isDescending;
            OnSort();
        }


        private void OnSortButton()
        {
            // Pre-selects the toggle named after the current sort, so the dialog opens with it
            // chosen.
            this.sortGroup.NotifyToggleOn(this.sortRule.sortName);
            this.sortDialog.Show();
        }

        private void OnSortDialog(DialogControl dlg)
        {
            if (dlg.result == DialogControl.DialogResult.Yes)
            {
                // The first active toggle's object name becomes the sort name, so it has to match
                // a key Friend.GetComparison knows. With no toggle active the rule stays as it
                // was.
                var sortName = this.sortGroup.ActiveToggleFirst();

                if (sortName == null)
                {
                    return;
                }

                this.sortRule.sortName = sortName.name;

                OnSort();
            }
        }

        /// <summary>
        /// If the toggle disagrees with the rule, it is set to match first; OnSortOrder then sees
        /// no change, so the sort runs once here.
        /// </summary>
        private void OnSort()
        {
            if (this.sortOrder.isOn != this.sortRule.isDescending)
            {
                this.sortOrder.isOn = this.sortRule.isDescending;
            }

            // Once the toggle matches, the button label, the stored PlayerStatus rule and the
            // table sort are all taken from sortRule.
            this.sortButton.text = this.sortGroup.GetToggleText(this.sortRule.sortName);
            if (this.follower)
            {
                PlayerStatus.current.followerSort = new FriendSortRule(this.sortRule.sortName, this.sortRule.isDescending);
            }
            else
            {
                PlayerStatus.current.followSort = new FriendSortRule(this.sortRule.sortName, this.sortRule.isDescending);
            }
            SetSort(this.sortRule);
        }


        private void OnSwitch()
        {
            StartCoroutine(Switch());
        }

        private IEnumerator Switch()
        {
            // Plays the disable animation to its end before switching. Deactivating this panel
            // then runs its OnDisable, and activating the other runs that panel's OnEnable.
            if (this.disableAnimator)
            {
                this.disableAnimator.enabled = true;
                this.disableAnimator.Seek = 0;
                this.disableAnimator.Play();
                while (this.disableAnimator.IsPlaying()) { yield return null; }
            }
            gameObject.SetActive(false);
            this.otherPanel.gameObject.SetActive(true);
        }

        private void OnFollow(FriendIconControl icon)
        {
            // Follow and unfollow lead to the same dialog, whose texts and action depend on the
            // friend's isFriend flag.
            ShowFollowDialog(icon.friend);
        }

        private void OnUnfollow(FriendIconControl icon)
        {
            ShowFollowDialog(icon.friend);
        }

        private void ShowFollowDialog(Friend friend)
        {
            this.targetFriend = friend;

            this.followFriend.friend = friend;
            // The preview shows the friend without its own follow buttons.
            this.followFriend.SetFollowButtonEnable(false);

            // Added each time the dialog is shown and removed in OnFollowConfirm whatever the
            // result, so one handler is attached per showing.
            this.followDialog.onClose.AddListener(OnFollowConfirm);

            // Each of the three texts has one message id for an existing friend and another for a
            // non-friend.
            var dialogText = MessageManager.Instance.GetMessage(friend.isFriend ? 10057u : 10054u);
            var yesButton = MessageManager.Instance.GetMessage(friend.isFriend ? 10058u : 10055u);
            var noButton = MessageManager.Instance.GetMessage(friend.isFriend ? 10059u : 10056u);

            this.followDialog.ShowConfirmDialog(dialogText, yesButton, noButton, "キャンセル");
        }


        private void OnFollowConfirm(DialogControl dlg)
        {
            if (dlg.result == DialogControl.DialogResult.Yes)
            {
                if (this.targetFriend.isFriend)
                {
                    this.OnUnFollower();
                }
                else
                {
                    this.OnFollow();
                }
            }
            this.followDialog.onClose.RemoveListener(OnFollowConfirm);
        }

        private void OnUnFollower()
        {
            // From the follow panel this unfollows the player; from the follower panel it rejects
            // the follower. Either way the list is reloaded from PlayerStatus.current and laid out
            // again.
            if (!this.follower)
            {
                this.StartCoroutine(ApiControl.FriendUnfollow(this.targetFriend.friendId, res =>
                {
                    this.dataList = PlayerStatus.current.friendList;
                    OnLayout();
                }));
            }
            else
            {
                this.StartCoroutine(ApiControl.FriendReject(this.targetFriend.friendId, res =>
                {
                    this.dataList = PlayerStatus.current.followerList;
                    OnLayout();
                }));
            }
        }

        private void OnFollow()
        {
            var friendList = PlayerStatus.current.friendList;
            // The limit is checked before any request: with a limit of 50 and 50 followed players,
            // the alert shows and no API call is made.
            if (friendList.Count < PlayerStatus.current.currentFriendLimit)
            {
                StartCoroutine(ApiControl.FriendFollow(this.targetFriend.friendId, res =>
                {
                    // A non-empty follow_user array in the response counts as success; anything
                    // else shows an alert and leaves the list as it was.
                    if (res.response.insert.follow_user != null && res.response.insert.follow_user.Length > 0)
                    {
                        this.dataList = this.follower ? PlayerStatus.current.followerList : PlayerStatus.current.friendList;
                        OnLayout();
                    }
                    else
                    {
                        string title = MessageManager.Instance.GetMessage(10060);
                        string message = MessageManager.Instance.GetMessage(10061);
                        HeaderControl.ShowAlertDialog(title, message, "OK");
                    }
                }));
            }
            else
            {
                string title = MessageManager.Instance.GetMessage(10062);
                string message = MessageManager.Instance.GetMessage(10063);
                HeaderControl.ShowAlertDialog(title, message, "OK");
            }
        }


        private void OnSearch(DialogControl dlg)
        {
            if (dlg.result == DialogControl.DialogResult.Yes)
            {
                // Surrounding spaces are ignored. Input that does not parse as a long closes the
                // dialog with no message.
                var input = this.searchIdInput.text.Trim();
                long friendId;
                if (long.TryParse(input, out friendId))
                {
                    // The player's own id, and players already found by FindFriend, are turned
                    // away with an alert before any search request.
                    if (friendId == PlayerStatus.current.playerIdValue)
                    {
                        string title = MessageManager.Instance.GetMessage(10064);
                        string message = MessageManager.Instance.GetMessage(10065);
                        HeaderControl.ShowAlertDialog(title, message, "OK");
                        return;
                    }
                    if (PlayerStatus.current.FindFriend(friendId) != null)
                    {
                        string title = MessageManager.Instance.GetMessage(10066);
                        string message = MessageManager.Instance.GetMessage(10067);
                        HeaderControl.ShowAlertDialog(title, message, "OK");
                        return;
                    }
                    this.StartCoroutine(ApiControl.FriendSearch(friendId, res =>
                    {
                        ShowSearchResult(res.friend);
                    }));
                }
            }
        }

        private void ShowSearchResult(Friend friend)
        {
            // targetFriend is cleared first. ShowFollowDialog sets it again when a player was
            // found, and a null result shows a not-found alert.
            this.targetFriend = null;
            if (friend != null)
            {
                ShowFollowDialog(friend);
            }
            else
            {
                string title = MessageManager.Instance.GetMessage(10068);
                string message = MessageManager.Instance.GetMessage(10069);
                HeaderControl.ShowAlertDialog(title, message, "OK");
            }
        }

        private void OnCardIcon(FriendIconControl icon)
        {
            // Does nothing for an icon without a friend or card, when there is no detail view, or
            // while the detail is already open.
            if (icon == null || icon.friend == null || icon.friend.card == null) { return; }
            if (_cardDetail == null || _cardDetail.gameObject.activeInHierarchy) { return; }

            // Registers CloseCardDetail with HeaderControl and makes the blocker clickable;
            // CloseCardDetail undoes both.
            HeaderControl.PushState(CloseCardDetail);
            if (_cardDetailBlocker != null) { _cardDetailBlocker.interactable = true; }
            var card = icon.friend.card;
            _cardDetail.SetCardData(card);
            _cardDetail.SetModel(card.info.CharacterType);
            _cardDetail.Open();
        }
        private void CloseCardDetail()
        {
            HeaderControl.RemoveState(CloseCardDetail);
            if (_cardDetailBlocker != null) { _cardDetailBlocker.interactable = false; }
            // Closes the view only while it is active, so a second call just repeats the state
            // removal and the blocker reset.
            if (_cardDetail != null && _cardDetail.gameObject.activeInHierarchy)
            {
                _cardDetail.Close();
            }
        }
    }
}
