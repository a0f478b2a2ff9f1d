/*
 * Club list cell: assigning club, directly or through SetData, fills the labels, mark image, id
 * and master card. Assigning null only clears the field and leaves the old display.
 */
using UnityEngine;
using UnityEngine.UI;
using Message;
using DBaccessor;

namespace Tiger
{
	namespace OutGame
	{
		public class ClubIconControl : MonoBehaviour, IDataHandler<Club>
		{
			public CardIconControl cardIcon;

			public Text clubName;
			public Text masterName;
			public Text policy;
			public Text introduction;
			public Text memberCount;

			public Image clubMark;
		
			public long id;
			public Text clubId;

			public ButtonAdapter joinButton;
			public ButtonAdapter denyButton;

			public Image recommend;

			public Graphic badgeIcon;

			/// <summary>
			/// Static, so one flag drives the recommend mark on every cell.
			/// </summary>
			public static bool isRecommend;

			private Club _club;
			public Club club
			{
				get
				{
					return _club;
				}
				set
				{
					_club = value;
					if (_club != null)
					{
						if(cardIcon != null)
				        {
							cardIcon.card = _club.master.card;
						}
						clubName.text = _club.name;
						masterName.text = _club.master.playerName;
						policy.text = GuildControl.debugPolicyString(_club.policy_type);
						introduction.text = _club.introduction;
						// Message 12989 formatted with the count as a string and the constant 30.
						memberCount.text = Message.MessageManager.Instance.GetMessage(12989, _club.member_count.ToString(), 30);
						ImageCache.SubscribeToImage(clubMark, DBaccessor.DB.Instance.ClubMarkInfo[_club.mark_id].image);
						id = _club.id;
						clubId.text = Message.MessageManager.Instance.GetMessage(12990, _club.id);
						if(recommend != null)
						{
							// Shown only with the static flag set and policy type 1001.
							recommend.enabled = (isRecommend && _club.policy_type == 1001);
						}
					}
				}
			}

			public void SetData(Club club)
			{
				this.club = club;
			}

		}
	}
}
