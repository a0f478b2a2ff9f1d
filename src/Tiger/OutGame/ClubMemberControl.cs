/*
 * Runs the club member table. It fills member icons from a list, marks the club master's row, and
 * lets the master expel other members. A row button stores its icon in selectIcon and opens the
 * confirm dialog, and Yes starts Expulsion with that member's friend id. The API callback starts
 * _done, which removes the member from the local notification and member lists, resets the member
 * count, refreshes the my-club view, and then shows the done dialog. selectIcon is shared by both
 * handlers and _done, so it must still point at the expelled row when _done ends.
 */
using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Tiger.OutGame
{
  public class ClubMemberControl : GenericTableControl<ClubMemberIconControl, ClubMember>
  {
    [Header ("Explusion Dialog")]
    public DialogControl expulsionDialog;
    public DialogControl expulsionDoneDialog;
    [Space]
    public MyClubControl myClubControl;
    public GuildControl guildControl;
    public Text memberNum;

    /// <summary>
    /// Set only by the row button listener; both the Yes handler and _done read it later.
    /// </summary>
    ClubMemberIconControl selectIcon = null;

    void Start ()
    {
      onSelectWithButton.AddListener ((ClubMemberIconControl icon) =>
      {
        selectIcon = icon;
        expulsionDialog.Show ();
        expulsionDialog.messageText.text = Message.MessageManager.Instance.GetMessage (12992, icon.clubMember.friend_team.player.playerName);
      });

      GuildControl.OnResult (expulsionDialog, DialogControl.DialogResult.Yes, _ =>
      {
        StartCoroutine (Expulsion (selectIcon.clubMember.friend_team.player.friendId));
      });

      //オーナー以外除籍ボタン無効
      template.selectButton.gameObject.SetActive (guildControl.isClubMaster ());
    }

    /// <summary>
    /// Init starts the update and does not wait for it; InitCoroutine lets a caller yield until the
    /// table is built.
    /// </summary>
    public void Init (List<ClubMember> clubMemberList)
    {
      StartCoroutine (UpdateFriendTeam (clubMemberList));
    }

    public IEnumerator InitCoroutine (List<ClubMember> clubMemberList)
    {
      yield return UpdateFriendTeam (clubMemberList);
    }

    /// <summary>
    /// クラブメンバー情報を更新する
    /// </summary>
    /// <param name="clubMemberList">新クラブメンバーリスト</param>
    /// <returns>IEnumerator</returns>
    IEnumerator UpdateFriendTeam (List<ClubMember> clubMemberList)
    {
      // The member count text is written only when the player belongs to a club, because it reads
      // PlayerStatus.current.club.club.
      if (PlayerStatus.current.club.isAssigned) {
        memberNum.text = Message.MessageManager.Instance.GetMessage (12989, PlayerStatus.current.club.club.member_count, 30);
      }

      // ResetList must finish before the loop below, so that iconList holds the rows built for the
      // new list.
      yield return ResetList(clubMemberList);

      iconList.ForEach(
        (ClubMemberIconControl f) =>
        {
          LeadermarkControl lm = f.GetComponentInChildren<LeadermarkControl>();
          if(lm)
          {
            // The leader mark is shown only on the row whose friendId matches the club master's.
            lm.gameObject.SetActive(f.clubMember.friend_team.player.friendId == PlayerStatus.current.club.club.master.friendId);
          }
          //あなた以外の除籍ボタンを有効にしておく
          f.selectButton.gameObject.SetActive(guildControl.isClubMaster() && !(f.clubMember.friend_team.player.friendId == PlayerStatus.current.playerIdValue));
        }
      );

      // The first page is shown only after every row's mark and button have been set.
      yield return SetPage(0);

    }




    /// <summary>
    /// プレイヤーをクラブから除籍する
    /// </summary>
    /// <param name="memberId">除籍するプレイヤーID</param>
    /// <returns></returns>
    IEnumerator Expulsion (long memberId)
    {
      // _done runs in its own coroutine started from the callback, so this coroutine does not wait
      // for the local cleanup or the dialog.
      yield return StartCoroutine (ApiControl.ClubExpulsion (memberId, _ =>
      {
        StartCoroutine (_done (memberId));
      }));
    }

    /// <summary>
    /// Removes every notification from memberId and every matching member, then sets member_count
    /// to the remaining count; for example, 10 members become 9.
    /// </summary>
    IEnumerator _done (long memberId)
    {
      //通知リスト削除
      PlayerStatus.current.club.clubnotificationList.RemoveAll (x => x.from_user_profile_id == memberId);
      //クラブメンバーリストから除名
      guildControl.clubMemberList.RemoveAll(x => x.friend_team.player.friendId == memberId);

      //クラブメンバー数更新
      PlayerStatus.current.club.club.member_count = guildControl.clubMemberList.Count;

      //マイクラブ更新
      yield return myClubControl.Refresh ();

      expulsionDoneDialog.Show ();
      // The name comes from selectIcon, not from memberId, so it relies on selectIcon not having
      // changed since Yes was pressed.
      expulsionDoneDialog.messageText.text = Message.MessageManager.Instance.GetMessage (12993, selectIcon.clubMember.friend_team.player.playerName);
    }
  }
}
