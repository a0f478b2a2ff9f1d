/*
 * Profile model for a club member, copied from a network object and sortable by user id. SortById
 * passes CompareId through MultiSort. GetComparison looks up a name, defaults to descending order
 * and swaps the arguments for it, and GetSorter forwards to GetComparison.
 */
using System;
using Caltenex.WebNetwork;
using System.Collections.Generic;

namespace Tiger.OutGame
{
  // クラブメンバーのプロフィールクラス
  public class Clubmemberprofile : SortHandler<Clubmemberprofile>
  {
    public long user_id = 0;             ///< ユーザID
    public string user_name = string.Empty;   ///< ユーザ名
    public int rank = 0;                ///< ユーザランク
    public uint fav_card_uid = 0;            ///< Favorite Cards UID
    public int fav_card_level = 0;           ///< Favorite Cards Level
    public int fav_card_luck_level = 0;      ///< Favorite Cards Luck Level
    public int tank_id = 0;             ///< Favorite Tank UID
    public string comment = string.Empty; ///< コメント
    /// <summary>
    /// Not set by the constructor, so this and the four skill names keep their string.Empty
    /// defaults.
    /// </summary>
    public string battle_status = string.Empty;  ///< 戦闘状態（アイドル（なし）or戦闘（攻守何れ）or状態異常（気絶中など））
    public string skill_name_1 = string.Empty;  ///< スキル名1
    public string skill_name_2 = string.Empty;  ///< スキル名2
    public string skill_name_3 = string.Empty;  ///< スキル名3
    public string skill_name_4 = string.Empty;  ///< スキル名4
    public long last_login_at = 0;     ///< 最終ログイン日時




    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="nwo">情報</param>
    public Clubmemberprofile(NwoClubmemberprofile nwo)
    {
      user_id = nwo.user_id;
      user_name = nwo.user_name;
      rank = nwo.rank;
      fav_card_uid = nwo.fav_card_uid;
      fav_card_level = nwo.fav_card_level;
      fav_card_luck_level = nwo.fav_card_luck_level;
      tank_id = nwo.tank_id;
      comment = nwo.comment;
      // Every field except battle_status and the skill names is copied from nwo.
      last_login_at = nwo.last_login_at;
    }

    private static int CompareId(Clubmemberprofile a, Clubmemberprofile b)
    {
      // long.CompareTo returns a sign without subtracting the two ids.
      return a.user_id.CompareTo(b.user_id);
    }

    public static int SortById(Clubmemberprofile a, Clubmemberprofile b)
    {
      // The list holds CompareId alone, and MultiSort is given that list.
      var sorter = new Comparison<Clubmemberprofile>[] {
        CompareId
      };
      return sorter.MultiSort(a, b);
    }

    private static Dictionary<string, Comparison<Clubmemberprofile>> comparisons = new Dictionary<string, Comparison<Clubmemberprofile>>
    {
      {
        "IdSort",
        SortById
      }
    };

    /// <summary>
    /// isDescending defaults to true. For ids 3 and 8, the wrapper calls comp(8, 3), which gives 1,
    /// so id 8 sorts first.
    /// </summary>
    public static Comparison<Clubmemberprofile> GetComparison(string name, bool isDescending = true)
    {
      if(!String.IsNullOrEmpty(name) && comparisons.ContainsKey(name))
      {
        var comp = comparisons[name];
        return isDescending ? (a, b) => comp(b, a): comp;
      }
      // Only "IdSort" is registered, so any other name returns null.
      return null;
    }

    public override Comparison<Clubmemberprofile> GetSorter(string sortName, bool isDescending)
    {
      return GetComparison(sortName, isDescending);
    }
  }
}
