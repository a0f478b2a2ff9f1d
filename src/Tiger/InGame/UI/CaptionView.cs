/*
 * Shows the base or overlay caption sprite for a reaction UI settings uid.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    public class CaptionView : MonoBehaviour
    {
        [SerializeField]
        private Image caption;

        public void Set(uint uiSettingsUid, bool isOverlay = false)
        {
            // Uid 0 skips the lookup, and an unregistered uid also gives null, which then hides
            // the image.
            caption.sprite = uiSettingsUid == 0 ? null : ReactionResources.Instance.GetCaption(uiSettingsUid, isOverlay);
            caption.gameObject.SetActive(null != caption.sprite);
        }

        public void Unset()
        {
            caption.sprite = null;
            caption.gameObject.SetActive(false);
        }

        private void Awake()
        {

        }
    }
}
