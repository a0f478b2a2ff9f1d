/*
 * Binds a Friend to the club-screen icon: assigning friend fills the card, name, rank, login time,
 * optional comment and title image. It also takes a block mark and a notification badge from
 * PlayerStatus.current. A null friend hides the icon's GameObject.
 */
using System;
using System.Linq;
using Caltenex.WebNetwork;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

namespace Tiger.OutGame
{
    public class FriendIconClubControl : MonoBehaviour, IDataHandler<Friend>
    {
        public CardIconControl cardIcon;
        public Graphic badgeIcon;
        public Image titleIcon;
        public Image blockMark;
        public Text rankText;
        public Text nameText;
        public Text dateText;
        public Text introduction;
        public ButtonAdapter followButton;
        public ButtonAdapter approveButton;
        public ButtonAdapter rejectButton;

        private Friend _friend;


        public Friend friend
        {
            get { return _friend; }
            set
            {
                this._friend = value;
                // Visibility follows whether a friend is set. The texts are refilled only for a
                // non-null friend, so a hidden icon keeps its previous contents.
                gameObject.SetActive(_friend != null);
                if (_friend != null)
                {
                    this.cardIcon.card = this._friend.card;
                    this.nameText.text = this._friend.playerName;
                    this.rankText.text = MessageBuilder.GetMessage(9873, this._friend.playerRank);
                    this.dateText.text = MessageBuilder.GetMessage(9874, this._friend.lastLoginNow);
                    if (introduction != null) { this.introduction.text = this._friend.playerComment; }
                    ImageCache.SubscribeToImage(this.titleIcon, this._friend.titleImage);
                    if (blockMark != null)
                    {
                        // Shows the optional mark when this friend's id appears in the player's
                        // block list.
                        blockMark.enabled = PlayerStatus.current.blockListFriend.Select(a => a.friendId).ToList().Contains(_friend.friendId);
                    }
                    // The badge shows when the club notification list holds a type 1 notification
                    // sent by this friend.
                    badgeIcon.enabled = PlayerStatus.current.club.clubnotificationList.Where(x => x.notification_type == 1 && x.from_user_profile_id == value.friendId).Any();
                }
            }
        }

        public void SetData(Friend friendTeam)
        {
            this.friend = friendTeam;
        }

    }
}
