/*
 * Displays one row of a scrolling friend-team list. Assigning friendTeam, directly or through
 * SetData, shows or hides the row and fills the leader card, tank, player name, icons, rank and
 * skill slots. SetSelect is called separately with the current sort rule; it sets the highlight
 * and toggle and chooses what the date text shows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	using Message = global::Message.MessageManager;
	/// <summary>
	/// スクロールタイプ：デッキの一行分を管理
	/// </summary>
	public class DeckFriendTeamControl : MonoBehaviour, IDataHandler<FriendTeam>
	{
		/// <summary>
		/// 所持カード情報
		/// </summary>
		public CardIconControl cardIcon ;

		/// <summary>
		/// 所持チャンク情報
		/// </summary>
		public TankIconControl tankIcon;

		/// <summary>
		/// 【選択枠】：選択状態にあるかを色つきの枠で表現する
		/// </summary>
		public Graphic selectedFrame;

		/// <summary>
		/// 表示切替：称号アイコンを表示
		/// </summary>
		public Image titleIcon;
		public Text rankText;
		public Text nameText;
		/// <summary>[UI] 表示切替：フレンド種別アイコンを表示</summary>
		public Image friendIcon;
		public Text dateText;

		/// <summary>
		/// 選択ボタン
		/// </summary>
		public ButtonAdapter selectButton;

		/// <summary>
		/// カード長押し：長押しでカード情報を出す
		/// </summary>
		public ButtonAdapter cardButton;

		//////////
		/// <summary>
		/// 表示切替：ステータス情報
		/// </summary>
		[Header("Status")]
		public RectTransform statusInfo;

		//////////
		/// <summary>
		/// 表示切替：スキル情報
		/// </summary>
		[Header("Skill")]
		public RectTransform skillInfo;

		/// <summary>
		/// スキルアイコン
		/// </summary>
		public SkillIconControl[] skillIcon;

		//////////////////////////////////////////////
		//////////////////////////////////////////////

		// 表示プレイヤー情報
		private FriendTeam _friendTeam = null;
		public FriendTeam friendTeam
		{
			get { return _friendTeam; }
			set
			{
				_friendTeam = value;
				// A null value hides the row and leaves the previous contents in place.
				gameObject.SetActive( _friendTeam != null );

				if (_friendTeam != null)
				{
					cardIcon.card = _friendTeam.team.Leader;
					tankIcon.tank = _friendTeam.team.tank;
					nameText.text = _friendTeam.player.playerName;

					ImageCache.SubscribeToImage(friendIcon, _friendTeam.FriendTypeIcon, false);
                    friendIcon.gameObject.SetActive(true);

					rankText.text = MessageBuilder.GetMessage(9873, _friendTeam.player.playerRank);

					//ココに所有勲章を入れる
					ImageCache.SubscribeToImage(titleIcon, _friendTeam.player.titleImage, false);

					//スキルを代入する
					for (int skillSlot = 0; skillSlot < skillIcon.Length; ++skillSlot)
					{
						// A slot shows the leader's skill only when the leader exists and that
						// skill's isActiveOrExtraSkill is true; otherwise the slot is cleared.
						skillIcon[skillSlot].skill = (_friendTeam.team.Leader != null && _friendTeam.team.Leader.skill[skillSlot].isActiveOrExtraSkill)
							? _friendTeam.team.Leader.skill[skillSlot]
							: null;
					}
				}
			}
		}

		public void SetData(FriendTeam friendTeam)
		{
			this.friendTeam = friendTeam;
		}

		//選択状態かどうか
		public void SetSelect(FriendTeamSortRule sortRule, bool isOn)
		{
			// The frame object is always activated, and its visibility is driven by enabled
			// instead.
			selectedFrame.gameObject.SetActive(true);
			selectedFrame.enabled = isOn;
			selectButton.GetComponent<Toggle>().isOn = isOn;

			if (_friendTeam != null && dateText != null)
			{
				// The LoginTime sort shows the last login and any other sort shows the team's
				// total power. Nothing is written when there is no team or no date text.
				dateText.text = (sortRule.sortName == "LoginTime") ?
					MessageBuilder.GetMessage(9874, _friendTeam.player.lastLoginNow) :
					MessageBuilder.GetMessage(13042, MessageBuilder.GetMessage(13043), _friendTeam.TotalPower.ToString());
			}
		}
	}
}
