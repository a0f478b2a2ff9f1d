/*
 * A mission list for one tab that, each time it is enabled, reloads that tab's missions from the
 * player's list, sets maxSize to their count and starts the base class scroll setup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class MissionTableControl : GenericTableControl<MissionIconControl, Mission>
    {
        [Header("Mission")]
        public uint tabType;

        private void OnEnable()
        {
            // TryGetData always assigns a list, so dataList holds zero entries rather than null
            // when the player has no missions.
            MissionTabControl.TryGetData(tabType, out this.dataList);
            maxSize = this.dataList.Count;

            this.StartCoroutine(this.SetScroll(1.0f));
        }
    }
}
