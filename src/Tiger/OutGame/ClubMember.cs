/*
 * Wraps a network club member record as a sortable model that holds the member's team data and
 * approval time. GetSorter picks one of three static comparisons by name (rank, total power or
 * last login) and, for descending order, swaps the arguments. An empty or unknown name gives null.
 */
using Caltenex.WebNetwork;
using System;
using System.Collections.Generic;

namespace Tiger.OutGame
{
  public class ClubMember : SortHandler<ClubMember>
  {
    public FriendTeam friend_team;
    public long approve_time;   ///< 承認時間


    /// <summary>
    /// コンストラクタ: NwoClubmember -> ClubMember
    /// </summary>
    /// <param name="club_member"></param>
    public ClubMember (NwoClubMember club_member)
    {
      // The network team data is converted into a FriendTeam here, and the sort comparisons read
      // rank, power and login time from that object.
      friend_team = new FriendTeam(club_member.friend_team);
      approve_time = club_member.approve_time;
    }


    /// <summary>
    /// 文字列化処理
    /// </summary>
    /// <returns>変換後の文字列</returns>
    public override string ToString ()
    {
      return String.Format ("ClubMember[friendTeam={0}, approve_time={1}]",
                            friend_team, approve_time);
    }

    /// <summary>
    /// Subtracting ranks sorts ascending: for ranks 5 and 12 this returns -7, so the rank 5 member
    /// comes first.
    /// </summary>
    public static int SortByRank(ClubMember a, ClubMember b)
    {
      return a.friend_team.player.playerRank - b.friend_team.player.playerRank;
    }

    public static int SortByTotalPower(ClubMember a, ClubMember b)
    {
      return a.friend_team.TotalPower - b.friend_team.TotalPower;
    }

    public static int SortByLoginTime(ClubMember a, ClubMember b)
    {
      // DateTime.Compare gives a negative value when a logged in earlier, so ascending order puts
      // the oldest login first.
      return DateTime.Compare(a.friend_team.player.lastLogin, b.friend_team.player.lastLogin);
    }

    private static Dictionary<string, Comparison<ClubMember>> comparisons = new Dictionary<string, Comparison<ClubMember>>
    {
      {"Rank", SortByRank},
      {"TotalPower", SortByTotalPower},
      {"LoginTime", SortByLoginTime}
    };

    /// <summary>
    /// ソート関数を取得する
    /// </summary>
    /// <param name="sortName">ソート名</param>
    /// <returns>ソート関数</returns>
    public override Comparison<ClubMember> GetSorter(string sortName, bool isDescending)
    {
      if(!String.IsNullOrEmpty(sortName) && comparisons.ContainsKey(sortName))
      {
        var comp = comparisons[sortName];
        // In descending order, comp is wrapped so that it runs as comp(b, a). With ranks 5 and 12,
        // SortByRank(12, 5) returns 7, so the rank 12 member comes first.
        return isDescending
          ? (a, b) => comp(b, a)
          : comp;
      }
      // Any name not in comparisons returns null, so callers must handle the case where no sorter
      // is found.
      return null;
    }

  }
}
