/*
 * A serializable club notification record, copied field by field from the network object.
 * from_user_profile_id is compared with members' friend ids to show badges and to remove
 * notifications after an expulsion.
 */
using System;
using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
  /// <summary>
  /// クラブ通知データ
  /// </summary>
  [Serializable]
  public class Clubnotification
  {
    public long         id;                     ///< ID
    public long         club_id;                ///< クラブID
    public long         from_user_profile_id;   ///< 通知する相手のプロフィールID
    public uint         notification_type;      ///< 通知タイプ

    public Clubnotification(NwoClubnotification nwoClubnotification)
    {
      this.id =                     nwoClubnotification.id;
      this.club_id =                nwoClubnotification.club_id;
      this.from_user_profile_id =   nwoClubnotification.from_user_profile_id;
      this.notification_type =      nwoClubnotification.notification_type;
    }
  }
}
