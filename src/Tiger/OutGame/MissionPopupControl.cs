/*
 * Shows the player's cleared missions one after another in a popup. In Start, the isPopup reactive
 * property is wired to open and close the animator. StartMissionPopup is refused while a popup is
 * running or a bookmark is open. Otherwise it starts ShowMissionPopup, which takes missions from
 * the front of PlayerStatus.current.clearedMissionList and shows each for half the interval, until
 * the list is done or StopMissionPopup asks it to stop.
 */
using Sound;
using System.Collections;
using UnityEngine;
using UniRx;

namespace Tiger.OutGame
{
    public class MissionPopupControl : MonoBehaviour
    {
        public CompositeAnimatorGroup animator;

        public MissionIconControl detail;

        [SerializeField]
        private bool _forceStop;

        public float interval = 5;

        public BoolReactiveProperty isPopup = new BoolReactiveProperty();

        private void Start()
        {
            this.isPopup.Subscribe(isOn =>
            {
                // The animator's current active state is passed along with the requested open
                // state.
                this.animator.OnOpen(isOn, this.animator.gameObject.activeSelf);
            });
        }

        [ContextMenu("Show Mission Popup")]
        private void TestMissionPopup()
        {
            if (!PlayerStatus.current.missionList.IsNullOrEmpty())
            {
                // Editor test only: copies every current mission into the cleared list and then
                // shows them.
                PlayerStatus.current.clearedMissionList.AddRange(PlayerStatus.current.missionList);
                this.StartMissionPopup();
            }
        }

        [ContextMenu("Continue Mission Popup")]
        public void StartMissionPopup()
        {
            Debug.LogWarning("StartMissionPopup: " + !PlayerStatus.current.clearedMissionList.IsNullOrEmpty() );
            // isPopup is set before the coroutine first yields, so a second call made right away
            // is refused and two runs cannot overlap.
            if (this.isPopup.Value) return;
            if (BookmarkControl.IsOpen) return;

            if (!PlayerStatus.current.clearedMissionList.IsNullOrEmpty())
            {
                this.StartCoroutine(this.ShowMissionPopup());
            }
        }

        private IEnumerator ShowMissionPopup()
        {
            Debug.LogWarning("ShowMissionPopup: " + PlayerStatus.current.clearedMissionList.Count );
            this._forceStop = false;
            SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1004);
            // The count is taken once, so missions cleared during the display wait for a later
            // call.
            var count = PlayerStatus.current.clearedMissionList.Count;
            for (int i = 0; i < count; i++)
            {
                // Each mission is removed before it is shown. After a forced stop, the missions
                // not yet shown stay in the list.
                var mission = PlayerStatus.current.clearedMissionList[0];
                PlayerStatus.current.clearedMissionList.RemoveAt(0);
                
                Debug.LogWarningFormat("ShowMissionPopup: {0}/{1}, {2}", i + 1, count, mission);
                this.detail.mission = mission;
                this.isPopup.Value = true;
                // With the default interval of 5, each mission is shown for 2.5 seconds.
                yield return new WaitForSeconds(this.interval / 2);
                if (this._forceStop)
                {
                    // The stop flag is checked only after the wait, so the current mission always
                    // finishes its time on screen.
                    break;
                }
            }
            this.isPopup.Value = false;
            this._forceStop = false;
            Debug.LogWarning("ShowMissionPopup: done");
        }

        public void StopMissionPopup()
        {
            this._forceStop = true;
        }
    } // class MissionPopupControl
}
