/*
 * Shows whether recording is active in an optional UI text. Nothing happens when no Text is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.Debug
{
    /// <summary>
    /// BattleLoadVerifyの検証用
    /// </summary>
    public class LoadVerifyView : MonoBehaviour
    {
        [SerializeField]
        Text recordStatusText;


        public void OnChangeRecordStatus(bool isEnable)
        {
            if (null == recordStatusText) return;

            recordStatusText.text = (isEnable) ? "Recording..." : "Rec Ready";
        }
    }
}
