/*
 * Holds PvP session state in static properties shared across scenes, plus two derived values:
 * whether server time falls in the holding period, and the sortie cost read from the common
 * key-value table on each access.
 */
using UnityEngine;
using System;

namespace Tiger.OutGame
{
    // PvP用.
    public static class PvPData
    {
        // PvP情報テーブルの項番.
        public static uint PvPInfoUid { get; set; }
        // 現在のリーグナンバー.
        public static uint CurrentLeague { get; set; }
        // 持ちPvP.
        public static int CurrentPoint { get; set; }

        // 直近で使った防衛プレイヤーの編成番号.
        public static int LastDeckIndex { get; set; }

        // PvP開催期間 (開始).
        public static DateTime StartTime { get; set; }

        // PvP開催期間 (終了).
        public static DateTime EndTime { get; set; }

        // PvP開催期間かどうか.
        public static bool IsHolding
        {
            get
            {
                // Both bounds are inclusive, so a server time equal to EndTime still counts as
                // holding.
                DateTime now = Caltenex.WebNetwork.Utility.NowServerDateTime();
                return (StartTime <= now && now <= EndTime);
            }
        }

        // PvP出撃金額.
        public static int SortieCost { get { return DBaccessor.DB.Instance.CommonKeyValue.IntValue(38011u); } }
    }
}
