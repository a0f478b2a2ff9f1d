/*
 * Displays one Friend in a list row and passes its button presses on to the row's owner. Assigning
 * friend fills the texts, the title image and the new-markers. Start wires the follow, unfollow
 * and card buttons to three events that hand this icon to their listeners. FriendTableControl
 * subscribes to those events.
 */
using System;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

namespace Tiger.OutGame
{
    public class FriendIconControl : MonoBehaviour, IDataHandler<Friend>
    {
        public CardIconControl card;
        public Graphic badgeIcon;
        public Image titleIcon;
        public Text rankText;
        public Text nameText;
        public Text dateText;
        public Text commentText;
        public ButtonAdapter followButton;
        public ButtonAdapter unfollowButton;
        [SerializeField]
        private Image _newImage;
        public bool disableFollowButton;

        /// <summary>
        /// Each event carries the icon itself, so a listener reads the player from icon.friend.
        /// </summary>
        public GenericTableControl<FriendIconControl, Friend>.TableControlEvent onFollow = new GenericTableControl<FriendIconControl, Friend>.TableControlEvent();
        public GenericTableControl<FriendIconControl, Friend>.TableControlEvent onUnfollow = new GenericTableControl<FriendIconControl, Friend>.TableControlEvent();
        public GenericTableControl<FriendIconControl, Friend>.TableControlEvent onIcon = new GenericTableControl<FriendIconControl, Friend>.TableControlEvent();

        private Friend _friend;

        public Friend friend
        {
            get { return _friend; }
            set
            {
                this._friend = value;
                // A null friend is stored but changes nothing on screen, so the previous contents
                // stay visible.
                if (_friend != null)
                {
                    if (card != null) { card.card = _friend.card; }
                    Debug.Log("friend: " + this._friend);
                    // The badge and the optional new image both follow isNew, which
                    // FriendTableControl clears for followers when the follower panel is disabled.
                    this.badgeIcon.gameObject.SetActive(this._friend.isNew);
                    ImageCache.SubscribeToImage(this.titleIcon, this._friend.titleImage);
                    this.rankText.text = Message.MessageManager.Instance.GetMessage(12883, this._friend.playerRank);
                    this.nameText.text = this._friend.playerName;
                    this.dateText.text = Message.MessageManager.Instance.GetMessage(12884, this._friend.lastLoginNow);
                    this.commentText.text = this._friend.playerComment;
                    // Shows the matching button again for each new friend. A caller that wants a
                    // preview without buttons calls SetFollowButtonEnable(false) afterwards, as
                    // ShowFollowDialog does.
                    SetFollowButtonEnable(true);
                    if (_newImage != null) { _newImage.gameObject.SetActive(this._friend.isNew); }
                }
            }
        }

        /// <summary>
        /// Requires friend to be set, because it reads isFriend. With isOn true exactly one button
        /// shows: follow for a non-friend, unfollow for a friend. With isOn false both are hidden.
        /// When disableFollowButton is set, the buttons keep whatever state they had.
        /// </summary>
        public void SetFollowButtonEnable(bool isOn)
        {
            if (disableFollowButton) { return; }
            if (followButton != null) { followButton.gameObject.SetActive(!_friend.isFriend && isOn); }
            if (unfollowButton != null) { unfollowButton.gameObject.SetActive(_friend.isFriend && isOn); }
        }

        public void SetData(Friend friend)
        {
            this.friend = friend;
        }

        // Use this for initialization
        void Start()
        {
            if (followButton != null) { followButton.onClick.AddListener(OnFollow); }
            if (unfollowButton != null) { unfollowButton.onClick.AddListener(OnUnfollow); }
            // The card's button is optional; without it onIcon never fires.
            if (card != null && card.button != null)
            {
                card.button.onClick.AddListener(OnIcon);
            }
        }

        void OnFollow()
        {
            Debug.Log("OnFollow: " + friend);
            onFollow.Invoke(this);
        }

        void OnUnfollow()
        {
            Debug.Log("OnUnfollow: " + friend);
            onUnfollow.Invoke(this);
        }

        void OnIcon()
        {
            onIcon.Invoke(this);
        }
    }
}
