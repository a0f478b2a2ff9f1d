using UnityEngine;

namespace Tiger.OutGame
{
    public partial class TutorialUI
    {
        /// <summary>
        /// The target's rectangle on the screen as fractions of the screen size, as the tutorial's
        /// pickup filter cuts its hole.
        /// </summary>
        private void GetUIScreenPos(RectTransform target, ref Vector4 pos)
        {
            pos = Tiger.Common.PickupUiFilter.GetScreenRect(target);
        }
    }
}
