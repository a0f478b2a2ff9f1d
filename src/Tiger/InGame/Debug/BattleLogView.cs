/*
 * A debug overlay component for battle logs. A static list, shared by all instances, keeps at most
 * LogNum entries. Each entry is tagged with the current static LogColor, which SwitchColor
 * alternates between white and gray. While updates are enabled, Update empties the list every
 * frame and then draws the specs and the logs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame.Debug
{
    /// <summary>
    /// 戦闘ログの表示クラス
    /// </summary>
    public class BattleLogView : MonoBehaviour
    {
        [SerializeField]
        bool isDisableUpdate = false;


        struct BattleLogFormat
        {
            public string message;
            public Color color;
        }


        /// <summary>
        /// LogNum caps how many entries the list keeps.
        /// </summary>
        static int LogNum = 20;
        static int LogPositionX = 10;
        static int LogPositionY = 100;


        // ログリスト
        static List<BattleLogFormat> logs = new List<BattleLogFormat>();


        //ログの色(static)
        public static Color LogColor = Color.white;
        static Color[] ColorFormat = new Color[2] { Color.white, Color.gray };
        static int ColorFormatIndex = 0;


        //ログの色をスイッチ
        public static void SwitchColor()
        {
            // Cycles through ColorFormat: index 0 (white) goes to 1 (gray), and 1 goes back to 0.
            ColorFormatIndex = (ColorFormatIndex + 1) % ColorFormat.Length;
            LogColor = ColorFormat[ColorFormatIndex];
        }


        public static void Log(string message)
        {
        }


        static void LogSpec(string message)
        {
            if (null == logs) return;

            BattleLogFormat log = new BattleLogFormat();

            log.message = message;
            log.color = LogColor;

            logs.Add(log);

            // Adding a 21st entry drops the oldest one, so the list keeps the newest 20.
            if (logs.Count > LogNum)
            {
                logs.RemoveAt(0);
            }
        }


        public static void Clear()
        {
            logs.Clear();
        }


        void Update()
        {
            if (isDisableUpdate) return;

            Clear();
            DrawSpecs();
            DrawLogs();
        }


        void DrawLogs()
        {
        }

        void DrawSpecs()
        {
        }
    }
}
