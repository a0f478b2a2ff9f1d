/*
 * Makes a Toggle show either its background or its checkmark graphic, never both, and points the
 * toggle's transition target at whichever one is visible.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Tiger.OutGame
{
    [RequireComponent(typeof(Toggle)), AddComponentMenu("UI/Tiger/Toggle Image")]
    public class ToggleImage : MonoBehaviour {

        private Toggle targetToggle;
        private Graphic backgroundGraphic;
        private Graphic checkmarkGraphic;

        // Use this for initialization
        void Start () {
            targetToggle = GetComponent<Toggle>();
            backgroundGraphic = targetToggle.targetGraphic;
            checkmarkGraphic = targetToggle.graphic;

            targetToggle.onValueChanged.AddListener(OnValueChanged);
            // Applies the initial state once, since the listener only fires on later changes.
            OnValueChanged(targetToggle.isOn);
        }

        void OnValueChanged(bool value) {
            // Example: when on, the checkmark becomes the tint target and is shown while the
            // background is hidden; off reverses both.
            targetToggle.targetGraphic = value ? checkmarkGraphic : backgroundGraphic;

            if (backgroundGraphic != null)
            {
                backgroundGraphic.gameObject.SetActive(!value);
            }
            if (checkmarkGraphic != null)
            {
                checkmarkGraphic.gameObject.SetActive(value);
            }
        }
    }
}
