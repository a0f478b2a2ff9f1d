using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Tiger.OutGame
{
  public class ClubSDCharaControl : MonoBehaviour
  {
    /// <summary>
    /// SDCharaGroupクラス
    /// </summary>
    [System.Serializable]
    public class SDCharaGroup
    {
      public List<ClubSDChara> chara;		// キャラデータのリスト
      public bool isUse;				// 使用中フラグ
    }

    public List<SDCharaGroup> setGroup;

    SDCharaGroup nowTbl;

    /// <summary>
    /// Marks the returned slot as in use and returns null when every slot is taken. Nothing here
    /// clears the isUse flags.
    /// </summary>
    public ClubSDChara getSDCharaPos(int remainCharaCount)
    {
      ClubSDChara ret = null;

      // 該当グループ決定
      if (nowTbl != null)
      {
        // A group with no free slot left is dropped. So is one with just one free slot while more
        // than one character is still to be placed, so nobody ends up standing alone.
        int freeCount = nowTbl.chara.Where(a=>!a.isUse).Count();
        if (freeCount == 0 || (remainCharaCount > 1 && freeCount == 1))
        {
          nowTbl = null;// (グループ最後の一人はひとりぼっちになるので、破棄して選び直す)
          Debug.Log("グループ最後の一人は破棄（ひとりぼっちを作らない）");
        }
      }
      if (nowTbl == null)
      {
        //ランダムなグループを探す・見つからなければnull
        int rnd = UnityEngine.Random.Range(0, setGroup.Count);
        for (int i = 0; i < setGroup.Count; ++i, ++rnd)
        {
          rnd %= setGroup.Count;
          var s = setGroup[rnd];
          if (!s.isUse)
          {
            nowTbl = s;
            s.isUse = true;
            Debug.Log("グループ決定：i = " + rnd + "。Count = " + nowTbl.chara.Count);
            break;
          }
        }
      }

      // 該当グループがなければ全てのCharaから空きを返す
      if (nowTbl == null)
      {
        Debug.Log("グループが見つからない：どこでもいいので空きを使う");
        setGroup.ForEach(a =>
        {
          a.chara.ForEach(c =>
          {
            if (ret == null && !c.isUse)
            {
              ret = c;
              c.isUse = true;
            }
          });
        });
      }
      else// 該当グループがあるならグループ内の空きを返す
      {
        Debug.Log("グループが見つかっている");
        nowTbl.chara.ForEach(c =>
        {
          if (ret == null && !c.isUse)
          {
            ret = c;
            c.isUse = true;
          }
        });
      }

      if (ret != null)
      {
        Debug.Log(ret != null ? "見つかった。" : "見つからない");
      }
      return ret; 
    }
  }
}
