/*
 * Extension methods for a card shell GameObject. The shell's parent holds its active state and has
 * a second child used as the effect, and the shell's first four children are color variants
 * indexed by GashaCutControl.EffectType.
 */
using Caltenex.WebNetwork;
using Tiger.Common;
using Message;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    internal static class GashaCutExtention
    {
        /// <summary>カードシェルの親のアクティブを切り替える</summary>
        /// <param name="shell">カードシェル</param>
        /// <param name="isActive">アクティブ状態</param>
        public static void SetShellActive(this GameObject shell, bool isActive)
        {
            // The visible state lives on the parent, not on the shell.
            shell.transform.parent.gameObject.SetActive(isActive);
        }

        /// <summary>カードシェルのアクティブか判定する</summary>
        /// <param name="shell">カードシェル</param>
        /// <returns>アクティブか</returns>
        public static bool IsShellActive(this GameObject shell)
        {
            return shell.transform.parent.gameObject.activeSelf;
        }

        /// <summary>カードシェルの色を設定する</summary>
        /// <param name="shell">カードシェル</param>
        /// <param name="shellRarity">シェルの見た目レアリティ</param>
        public static void SetShellColor(this GameObject shell, GashaCutControl.EffectType shellRarity)
        {
            // Shows only the child at the rarity index among the first four. The shell needs at
            // least four children, and a value outside 0 to 3 hides all four.
            for (int i = 0; i < 4; i++)
            {
                var child = shell.transform.GetChild(i);
                child.gameObject.SetActive(i == (int)shellRarity);
            }
        }

        /// <summary>カードシェルのエフェクトを設定する</summary>
        /// <param name="shell">カードシェル</param>
        /// <param name="shellRarity">シェルの見た目レアリティ</param>
        public static void SetShellEffect(this GameObject shell, GashaCutControl.EffectType shellRarity)
        {
            // The effect object is the parent's child at index 1. It receives the same color
            // choice.
            var holoEffect = shell.transform.parent;
            var shellEffect = holoEffect.GetChild(1).gameObject;
            shellEffect.SetShellColor(shellRarity);
        }

        /// <summary>シェルの色が上昇したか判定する</summary>
        /// <param name="shell">カードシェル</param>
        /// <param name="shellRarity">シェルの見た目レアリティ</param>
        /// <returns>上昇したか</returns>
        public static bool IsUpgrade(this GameObject shell, GashaCutControl.EffectType shellRarity)
        {
            // True when the child for this rarity is currently inactive. After SetShellColor(x),
            // IsUpgrade(x) returns false.
            return !shell.transform.GetChild((int)shellRarity).gameObject.activeSelf;
        }
    }
}
