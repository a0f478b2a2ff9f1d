/*
 * Helpers for debug output: a conditional log for implementation work, and formatting of actors'
 * team assignments as a bracketed team id and index.
 */
using System.Diagnostics;

using UnityEngine;
using System.Text;

namespace Tiger.InGame
{
    /// <summary>
    /// デバッグ機能追加のためのクラス
    /// </summary>
    public static class DebugUtility
    {
        /// <summary>
        /// 実装用デバッグ文
        /// </summary>
        [Conditional("IMPL_LOG_ENABLED")]
        public static void LogForImpl(string format, params object[] args)
        {
            // Calls are removed at compile time unless IMPL_LOG_ENABLED is defined. When active,
            // the method first logs an error as a reminder, then logs the message wrapped in red
            // rich text.
            UnityEngine.Debug.LogError("[InGame]実装用デバッグログがマスタービルドで有効になってます.無効化してください.");
            format = "<color=red>" + format + "</color>";
            UnityEngine.Debug.LogFormat(format, args);
        }


        /// <summary>
        /// 参加チーム情報を文字列化する
        /// </summary>
        public static string TeamAssignToString(Actor actor)
        {
            if (actor == null) return "[null]";

            TeamIndex teamIndex = actor.JoinTeam;

            // Example: team id Own with index 2 gives [Own-2].
            return string.Format("[{0}-{1}]", teamIndex.teamId.ToString(), teamIndex.teamIndex);
        }


        /// <summary>
        /// アクター集合の参加チーム情報の並びを文字列化する
        /// </summary>
        public static string ActorsAssignToString(params Actor[] actors)
        {
            if (actors == null) return string.Empty;

            StringBuilder message = new StringBuilder();

            // Entries are joined without separators, and a null element is written as [null].
            for (int i = 0; i < actors.Length; i++)
                message.Append(TeamAssignToString(actors[i]));

            return message.ToString();
        }
    }
}
