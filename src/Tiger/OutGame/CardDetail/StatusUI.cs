/*
 * One stat row: its label, its value text and a difference marker that DetailUI fills.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.CardDetail
{
    public class StatusUI : MonoBehaviour
    {
        public Text title;
        public Text number;
        public LevelUpControl levelUp;
    }
}
