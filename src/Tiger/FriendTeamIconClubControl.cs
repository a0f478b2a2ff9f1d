/*
 * Shows one FriendTeam in a club member row using the player's own card, not the team leader. It
 * also sets a badge when the club has a pending notification from that player. Data arrives
 * through SetData, which routes to the friendTeam setter. Every display field is used without a
 * null check, so each must be assigned.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

namespace Tiger
{
	namespace OutGame
	{
		
		public class FriendTeamIconClubControl : MonoBehaviour, IDataHandler<FriendTeam>
		{
			public CardIconControl cardIcon;
			public Graphic badgeIcon;
			public Image titleIcon;
			public Text rankText, nameText;
			public Text dateText;
			public Text totalPower;
			public Text introduction;

			/// <summary>
			/// These buttons are not touched by this class.
			/// </summary>
			public ButtonAdapter followButton;
			public ButtonAdapter approveButton;
			public ButtonAdapter rejectButton;
			
			FriendTeam _friendTeam;
			public FriendTeam friendTeam {
				get {
					return _friendTeam;
				}
				set {
					_friendTeam = value;
					
					// Null hides the row and leaves previous contents as they were.
					gameObject.SetActive(_friendTeam != null);
					
					if (_friendTeam != null) {
						cardIcon.card = _friendTeam.player.card;
						nameText.text = _friendTeam.player.playerName;
						rankText.text = MessageBuilder.GetMessage(9873, _friendTeam.player.playerRank);
						dateText.text = MessageBuilder.GetMessage(9874, _friendTeam.player.lastLoginNow);
						introduction.text = _friendTeam.player.playerComment;
						// Uses the FriendTeam's cached total power.
						totalPower.text = "総合力：" + _friendTeam.TotalPower.ToString();
						ImageCache.SubscribeToImage(titleIcon, _friendTeam.player.titleImage, false);
						// The badge shows when any notification in the current club list has type
						// 1 and came from this player's friendId; with no match, it is hidden.
						badgeIcon.enabled = PlayerStatus.current.club.clubnotificationList.Where(x=>x.notification_type==1 && x.from_user_profile_id==value.player.friendId).Any();
					}
				}
			}
			
			
			public void SetData(FriendTeam friendTeam)
			{
				this.friendTeam = friendTeam;
			}
		}
		
	}
}
