/*
 * Shows one FriendTeam as a friend list row with leader card, tank, name, rank, last login, title
 * image, an optional friend-type icon, an optional status block and leader skill icons. Data
 * arrives through SetData, which routes to the friendTeam setter. That setter hides the object
 * when given null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger
{
	namespace OutGame
	{
		
		public class FriendTeamControl : MonoBehaviour, IDataHandler<FriendTeam>
		{
			public CardIconControl cardIcon;
			public TankIconControl tankIcon;
			public Graphic badgeIcon;
			/// <summary>
			/// Not touched by this class.
			/// </summary>
			public Graphic selectedFrame;
			public Image titleIcon;
			public Text rankText, nameText;
			public Image friendIcon;
			public Text dateText;
			
			public ButtonAdapter selectButton;

			[Header("Status")]
			public RectTransform statusInfo;
			public Image typeIcon;
			public Text typeName;
			public Text HPNumber;
			public Text attackNumber;
			public Text defenseNumber;
			public Text reloadNumber;

			[Header("Skill")]
			public RectTransform skillInfo;
			/// <summary>
			/// One slot per leader skill index; slot i shows Leader.skill[i], so the Leader's skill
			/// array must be at least this long.
			/// </summary>
			public SkillIconControl[] skillIcon;
			
			FriendTeam _friendTeam;
			public FriendTeam friendTeam {
				get {
					return _friendTeam;
				}
				set {
					_friendTeam = value;
					
					// Null hides the row and keeps the old contents; nothing below runs.
					gameObject.SetActive(_friendTeam != null);
					
					if (_friendTeam != null) {
						// cardIcon and tankIcon are used without null checks here, so both must be
						// assigned.
						cardIcon.card = _friendTeam.team.Leader;
						tankIcon.tank = _friendTeam.team.tank;						

						if (statusInfo != null)
						{
							// The attribute name and icon come from the player's card, while HP,
							// attack, defense and reload come from the team.
							typeName.text = _friendTeam.player.card.AttributeName;
							ImageCache.SubscribeToImage(typeIcon, _friendTeam.player.card.AttributeIcon, false);
							HPNumber.text = _friendTeam.team.HP.ToString();
							attackNumber.text = _friendTeam.team.Attack.ToString();
							defenseNumber.text = _friendTeam.team.Defense.ToString();
							reloadNumber.text = _friendTeam.team.Reload.ToString();
						}

						nameText.text = _friendTeam.player.playerName;
						if (friendIcon != null) {
							// Uses FriendTeam.FriendTypeIcon, which indexes the FriendType table
							// by the friend's type.
							ImageCache.SubscribeToImage(friendIcon, _friendTeam.FriendTypeIcon, false);
						}
						rankText.text = MessageBuilder.GetMessage(9873, _friendTeam.player.playerRank);
						dateText.text = MessageBuilder.GetMessage(9874, _friendTeam.player.lastLoginNow);
						ImageCache.SubscribeToImage (titleIcon, _friendTeam.player.titleImage, false);
						for (int i = 0; i < skillIcon.Length; i++) {
							// A slot is cleared to null when there is no leader or that skill is
							// neither active nor extra, so an old skill never stays on screen.
							skillIcon [i].skill = _friendTeam.team.Leader != null && _friendTeam.team.Leader.skill [i].isActiveOrExtraSkill ? _friendTeam.team.Leader.skill [i] : null;
						}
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
