/*
 * Writes an actor's face, attribute icon, level text and HP into serialized UI fields; each setter
 * assumes its field is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using DBaccessor;

namespace Tiger.InGame.UI
{
    public class ParameterView : MonoBehaviour
    {
        [SerializeField]
        private Image _face              = null;

        [SerializeField]
        private Image _attribute         = null;

        [SerializeField]
        private Text _levelText          = null;

        [SerializeField]
        private Slider _hp               = null;

        public void SetFace(Sprite faceSprite)
        {
            _face.sprite = faceSprite;
        }

        public void SetAttribute(Sprite attributeSprite)
        {
            _attribute.sprite = attributeSprite;
        }

        public void SetLevel(uint level)
        {
            // A level of 12 shows as "Lv12".
            _levelText.text = "Lv" + level;
        }

        public void SetHP(int value, int maxValue)
        {
            // The maximum is set first so the Slider does not clamp the new value to the old
            // maximum; 150 against an old max of 100 would otherwise become 100.
            _hp.maxValue = maxValue;
            _hp.value = value;
        }
    }
}
