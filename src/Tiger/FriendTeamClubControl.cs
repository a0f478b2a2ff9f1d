/*
 * Shows one FriendTeam as a club list row: leader card, optional tank, name, rank, last login,
 * optional total power and comment, and title image. A list hands it data through SetData, which
 * routes to the friendTeam setter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger
{
	namespace OutGame
	{
		
		public class FriendTeamClubControl : MonoBehaviour, IDataHandler<FriendTeam>
		{
			public CardIconControl cardIcon;
			public TankIconControl tankIcon;
			public Graphic badgeIcon;
			public Image titleIcon;
			public Text rankText;
			public Text nameText;
			public Text dateText;
			public Text totalPower;
			public Text introduction;
			
			public ButtonAdapter selectButton;
			
			FriendTeam _friendTeam;
			public FriendTeam friendTeam {
				get {
					return _friendTeam;
				}
				set {
					_friendTeam = value;
					
					// A null team hides the row and leaves the previous texts in place; a non-null
					// team shows it before filling.
					gameObject.SetActive(_friendTeam != null);
					
					if (_friendTeam != null) {
						// cardIcon, nameText, rankText, dateText and titleIcon must be assigned;
						// tankIcon, totalPower and introduction are optional and skipped when
						// null.
						cardIcon.card = _friendTeam.team.Leader;
						if (tankIcon != null)
						{
							tankIcon.tank = _friendTeam.team.tank;
						}
						nameText.text = _friendTeam.player.playerName;
						rankText.text = MessageBuilder.GetMessage(9873, _friendTeam.player.playerRank);
						dateText.text = MessageBuilder.GetMessage(9874, _friendTeam.player.lastLoginNow);
						if (totalPower != null) {
							// Reads team.TotalPower directly rather than the FriendTeam's cached
							// value.
							totalPower.text = "総合力：" + _friendTeam.team.TotalPower.ToString();
						}
						if (introduction != null) {
							introduction.text = _friendTeam.player.playerComment;
						}
						ImageCache.SubscribeToImage (titleIcon, _friendTeam.player.titleImage, false);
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
