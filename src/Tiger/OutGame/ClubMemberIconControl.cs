/*
 * Shows one ClubMember in a list row. Setting clubMember shows or hides the row and, when the
 * value is not null, fills in the leader card, tank, rank, name, date line, comment, total power,
 * title image, leader mark and notification badge. SetData is how the list passes data in, and it
 * assigns the property so that every update goes through the setter.
 */
using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Tiger.OutGame
{
  public class ClubMemberIconControl : MonoBehaviour, IDataHandler<ClubMember>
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
    public ButtonAdapter approveButton;
    public ButtonAdapter rejectButton;
    /// <summary>
    /// Selects the date line: when true, the approval time is shown as an application date; when
    /// false, the last-login message is shown.
    /// </summary>
    public bool isDispApplicationDate;

    ClubMember _clubMember = null;

    public ClubMember clubMember
    {
      get
      {
        return _clubMember;
      }
      set
      {
        _clubMember = value;

        // A null member hides the row and skips every field update, so the hidden object keeps its
        // old texts.
        gameObject.SetActive(_clubMember != null);
        if (_clubMember != null)
        {

          //アイコンに選択したカードを渡す
          this.cardIcon.card = _clubMember.friend_team.team.Leader;
          this.nameText.text = _clubMember.friend_team.player.playerName;
          this.rankText.text = MessageBuilder.GetMessage(9873, _clubMember.friend_team.player.playerRank); // Lv: x
          // Only tankIcon is checked for null; the other UI references are used directly.
          if (this.tankIcon != null)
          {
            this.tankIcon.tank = _clubMember.friend_team.team.tank;
          }

          if (isDispApplicationDate)
          {
            // approve_time is converted with Utility.ToLocalTime before the fixed Japanese date
            // format is applied.
            this.dateText.text = Utility.ToLocalTime(_clubMember.approve_time).ToString("申請日時：yyyy年M月d日");
          }
          else
          {
            this.dateText.text = MessageBuilder.GetMessage(9874, _clubMember.friend_team.player.lastLoginNow); // 最終ログイン日時
          }

          this.introduction.text = _clubMember.friend_team.player.playerComment;
          // The total power label is built by joining a fixed Japanese prefix with the team's
          // TotalPower.
          this.totalPower.text = "総合力：" + _clubMember.friend_team.team.TotalPower.ToString();

          ImageCache.SubscribeToImage(titleIcon, _clubMember.friend_team.player.titleImage, false);

          var lm = cardIcon.GetComponentInChildren<LeadermarkControl>();
          if (lm != null)
          {
            var img = lm.gameObject.GetComponent<Image>();
            if (img != null)
            {
              // The mark's Image is enabled only for the club master, which needs
              // PlayerStatus.current.club.club to be set.
              img.enabled = _clubMember.friend_team.player.friendId == PlayerStatus.current.club.club.master.friendId;
            }
          }

          //通知バッジ
          badgeIcon.enabled = PlayerStatus.current.club.clubnotificationList.Where(x => x.from_user_profile_id == value.friend_team.player.friendId).Any();
        }
      }
    }

    /// <summary>
    /// データセット用API ControlListから呼び出し
    /// </summary>
    /// <param name="clubMember">セットするクラブメンバデータの参照</param>
    public void SetData(ClubMember clubMember)
    {
      // Goes through the property setter, so the row's visibility and all its fields update.
      this.clubMember = clubMember;
    }

  }
}
