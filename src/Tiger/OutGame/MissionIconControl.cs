/*
 * Displays one Mission as a list row or as the detail view. Assigning mission, directly or through
 * SetData from the table, fills the title, detail, remaining-time text, progress bar and number,
 * completion markers, reward icon and name, and the disable overlay. Every UI target is optional,
 * and a missing one is skipped. The two buttons open the detail dialogs of
 * MissionTabControl.current, one for the reward and one for the mission.
 */
using UnityEngine;
using UnityEngine.UI;
using Message;

namespace Tiger.OutGame
{
    public class MissionIconControl : MonoBehaviour, IDataHandler<Mission>
    {
        public Text titleText;

        public Text detailText;

        public Text remainText;

        public Toggle completeIcon;

        public Graphic completeGraphic;

        public Image progressBar;

        public Text progressNumber;

        public Button itemDetailButton;

        public Button missionDetailButton;

        [SerializeField]
        private RewardIconControl _rewardIcon;

        [SerializeField]
        private Text _nameText;

        [SerializeField]
        private Image _disableImage;

        private Mission _mission;

        public Mission mission
        {
            get
            {
                return this._mission;
            }
            set
            {
                this._mission = value;

                // Assigning null updates no widget, so the previous mission stays on screen.
                if (this._mission != null)
                {
                    this.title = this._mission.title;
                    this.detail = this._mission.detail;
                    // A completed mission shows a fixed message; otherwise one message is used for
                    // missions without a deadline and another, formatted with the relative
                    // remaining time, for the rest.
                    if (this._mission.isComplete)
                    {
                        this.remain = MessageManager.Instance.GetMessage( 12925u );
                    }
                    else
                    {
                        this.remain = this._mission.IsInfinity ? MessageManager.Instance.GetMessage(12926u) :
                            MessageManager.Instance.GetMessage(12927u, this._mission.remainTime.ToRelativeTime());
                    }
                    this.SetProgress(this._mission.count, this._mission.max);

                    if (this._rewardIcon != null)
                    {
                        // The reward is null for a mission without a progress list, and the name
                        // then falls back to an empty string.
                        this._rewardIcon.Reward = this._mission.reward;
                    }
                    if (this._nameText != null)
                    {
                        // Like the icon above, this also accepts a mission without a reward.
                        this._nameText.text = this._mission.reward != null ? this._mission.reward.DisplayString : string.Empty;
                    }
                    if(this._disableImage != null)
                    {
                        // The disable overlay shows exactly when the mission is complete.
                        this._disableImage.gameObject.SetActive(mission.isComplete);
                    }
                }
            }
        }

        public void SetData(Mission data)
        {
            this.mission = data;
        }


        private string title
        {
            set
            {
                // Unity's implicit bool on objects is false both for unassigned fields and for
                // destroyed ones.
                if (this.titleText)
                {
                    this.titleText.text = value;
                }
            }
        }

        private string detail
        {
            set
            {
                if (detailText)
                {
                    detailText.text = value;
                }
            }
        }

        private string remain
        {
            set
            {
                if (this.remainText)
                {
                    this.remainText.text = value;
                }
            }
        }

        private void SetProgress(int value, int max)
        {
            // Uses float division, so 3 of 10 gives 0.3. A max of 0 gives NaN or infinity instead
            // of throwing.
            var amount = (float)value / (float)max;

            if (this.progressBar)
            {
                this.progressBar.fillAmount = amount;
            }
            if (this.progressNumber)
            {
                this.progressNumber.text = MessageManager.Instance.GetMessage( 12928u, value, max );
            }

            // Uses the same exact-equality rule as Mission.isComplete.
            this.isComplete = value == max;
        }

        private bool isComplete
        {
            set
            {
                if (this.completeIcon)
                {
                    this.completeIcon.isOn = value;
                }
                if( this.completeGraphic )
                {
                    this.completeGraphic.gameObject.SetActive(value);
                }
            }
        }

        private void Start()
        {
            if (this.itemDetailButton)
            {
                this.itemDetailButton.onClick.AddListener(OnItemDetail);
            }

            if (this.missionDetailButton)
            {
                this.missionDetailButton.onClick.AddListener(OnMissonDetail);
            }
        }

        private void OnItemDetail()
        {
            // When the mission has no reward, the reward dialog call returns without showing
            // anything.
            MissionTabControl.current.ShowDetailDialog(this._mission.reward);
        }
        private void OnMissonDetail()
        {
            MissionTabControl.current.ShowDetailDialog(this.mission);
        }
    }
}
