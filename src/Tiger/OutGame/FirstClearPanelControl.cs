/*
 * Shows first-clear rewards in a fixed set of icon slots on a result panel and reports the reward
 * of a tapped icon through OnIcon. Start wires each slot's button once, and SetInfo later fills
 * the slots by index, so a tap reports whatever reward that slot holds at that moment. When the
 * panel is shown it plays a sound effect if the database is ready. It names the item result panel
 * and the next-button group as what follows in the result sequence.
 */
using System.Collections;
using DBaccessor;
using Sound;
using UnityEngine;

namespace Tiger.OutGame
{
    public class FirstClearPanelControl : ResultPanelBase
    {
        [Header("FirstClear")]
        [SerializeField]
        private RewardIconControl[] _rewardIcons;

        public delegate void OnIconEvent(Reward reward);
        public OnIconEvent OnIcon;

        private void Start()
        {
            for (var i = 0; i < _rewardIcons.Length; i++)
            {
                // Copied into a local so each listener captures its own slot rather than the
                // shared loop index.
                var icon = _rewardIcons[i];
                icon.Button.onClick.AddListener(() =>
                {
                    OnIcon?.Invoke(icon.Reward);
                });
            }
        }

        public void SetInfo(Reward[] rewards)
        {
            if (rewards == null)
                return;

            for (var i = 0; i < _rewardIcons.Length; i++)
            {
                var icon = _rewardIcons[i];
                // Slot i shows rewards[i] only if that entry exists, is not null and is valid;
                // with 3 slots and 2 rewards, slot 2 is hidden. A null array returns early and
                // leaves every slot as it was.
                if (i < rewards.Length && rewards[i] != null && rewards[i].IsValid)
                {
                    icon.Reward = rewards[i];
                    icon.gameObject.SetActive(true);
                    continue;
                }

                icon.gameObject.SetActive(false);
            }
        }

        protected override IEnumerator OnShowEvent()
        {
            if (DB.IsReady == false)
                yield break;

            SoundManager.PlaySE(SOUNDSE.Defs.SE_1032);
        }

        public override ResultPanelBase GetNextPanel(ResultControl ctrl)
        {
            return ctrl != null ? ctrl.ItemResultPanel : null;
        }

        public override CompositeAnimatorGroup GetButtonAnimator(ResultControl ctrl)
        {
            return ctrl != null ? ctrl.NextGroup : null;
        }
    }
}
