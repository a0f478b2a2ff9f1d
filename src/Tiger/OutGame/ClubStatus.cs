/*
 * Holds the player's club state in one object: the current club, lists of clubs and invitations,
 * members, approval requests, notifications, result codes and flags. Apart from isAssigned it has
 * no logic, and its lists start as null.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
  public class ClubStatus
  {
    /// <summary>
    /// True when club is not null; ClubMemberControl checks this before reading the member count.
    /// </summary>
    public bool isAssigned { get { return (club != null); } }

    /// <summary>
    /// クラブ情報
    /// </summary>
    public Club                     club = null;

    /// <summary>
    /// クラブ情報リスト
    /// </summary>
    public List<Club>               clubList = null;

    /// <summary>
    /// 招待クラブリスト
    /// </summary>
    public List<Club>               clubInvitedList = null;

    /// <summary>
    /// 招待希望クラブリスト
    /// </summary>
    public List<Club>               clubInviterList = null;
    public long                     clubId;     ///< クラブID

    /// <summary>
    /// プレイヤーの比較情報
    /// </summary>
    public FriendTeam               friendTeam = null;
    /// <summary>
    /// Starts as null, like the other lists here, so readers must check it before use.
    /// </summary>
    public List<ClubMember>         clubMember = null;
    public bool isClubMaster = false;       ///< クラブマスターかどうか
    public bool isRestrictingToRegisteClub = false; //新規クラブ登録制限状態



    public int inviteResultCode;
    public int approveResultCode;

    public List<ClubMember>         clubApproveList = null;

    public Clubnotification       clubnotification = null;  ///< クラブからの通知
    /// <summary>
    /// Member rows show a badge for each entry whose from_user_profile_id matches the member's
    /// friendId, and expelling a member removes that member's entries.
    /// </summary>
    public List<Clubnotification> clubnotificationList = null;  ///< クラブからの通知一覧

    /// <summary>
    /// 招待されたクラブIDリスト
    /// </summary>
    public List<long>               invitedList = null;

    public int clubPoint = 0;       ///クラブポイント
    public Club clubApplying = null; //申請中のクラブ情報
  }
}
