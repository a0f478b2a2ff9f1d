/*
 * Fills the event detail panel for one EventChapter: frame image, current and cumulative point
 * counters, end time, campaign badge and a rule button. The point counters get an initial text and
 * then follow reactive properties from StageSelectRecord. Those subscriptions live in
 * _pointSubscriptions, which SetData clears on each rebind and OnDestroy disposes. The rule button
 * opens a dialog with a single bookmark to the chapter's rule URL.
 */
using DBaccessor;
using Tiger.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.StageSelect
{
    public class EventPanelControl : MonoBehaviour
    {
        [SerializeField] private Image _frame = null;
        [SerializeField] private GameObject _currentPointRoot = null;
        [SerializeField] private Text _currentPoint = null;
        [SerializeField] private GameObject _totalPointRoot = null;
        [SerializeField] private Text _totalPoint = null;
        [SerializeField] private Text _duration = null;
        [SerializeField] private ButtonAdapter _ruleButton = null;
        [SerializeField] private DialogControl _ruleDialog = null;
        [SerializeField] private BookmarkControl _bookmark = null;
        [SerializeField] private Image _campaign = null;
        [SerializeField] private Text _campaignText = null;

        private EventChapter _data;
        private readonly CompositeDisposable _pointSubscriptions = new CompositeDisposable();

        public void SetData(EventChapter data)
        {
            if (data == null)
            {
                return;
            }

            _data = data;
            // Clearing first drops the previous chapter's subscriptions, so they stop writing into
            // the shared text fields once a different chapter is bound.
            _pointSubscriptions.Clear();

            if (_frame != null)
            {
                ImageCache.SubscribeToImage(_frame, _data.info.frame);
            }

            if (_currentPointRoot != null)
            {
                _currentPointRoot.SetActive(_data.HasCurrentPoint);
            }

            if (_currentPoint != null)
            {
                _currentPoint.text = StageSelectRecord.current.GetCurrentEventPoint(_data.CurrentPointUID).ToString();
                // Later changes are written with digit grouping, so 12345 shows as 12,345 under a
                // culture that groups with commas; the initial text set just above has no
                // grouping.
                StageSelectRecord.current.GetCurrentEventPointReactiveProperty(_data.CurrentPointUID)
                    .SubscribeToText(_currentPoint, num => num.ToString("#,0"))
                    .AddTo(_pointSubscriptions);
            }

            if (_totalPointRoot != null)
            {
                _totalPointRoot.SetActive(_data.HasTotalPoint);
            }

            if (_totalPoint != null)
            {
                _totalPoint.text = StageSelectRecord.current.GetCurrentEventPoint(_data.TotalPointUID).ToString();
                StageSelectRecord.current.GetCumulativeEventPointReactiveProperty(_data.TotalPointUID)
                    .SubscribeToText(_totalPoint, num => num.ToString("#,0"))
                    .AddTo(_pointSubscriptions);
            }

            if (_duration != null)
            {
                // Month, day, hour and minute are padded to two digits, so 5 March at 9:07 passes
                // 03, 05, 09 and 07 along with the full year.
                _duration.text = Message.MessageManager.Instance.GetMessage(10389,
                    _data.EndDate.Year, _data.EndDate.Month.ToString("D2"), _data.EndDate.Day.ToString("D2"),
                    _data.EndDate.Hour.ToString("D2"), _data.EndDate.Minute.ToString("D2")
                );
            }

            // The badge follows the campaign check; the campaign's text is read only when the
            // campaign is active, so GetCampaign is not called otherwise.
            var isCampaign = CampaignManager.IsCampaign(7001u, 1);
            if (_campaign != null)
            {
                _campaign.gameObject.SetActive(isCampaign);
            }
            if (_campaignText != null && isCampaign)
            {
                var cam = CampaignManager.GetCampaign(7001u);
                _campaignText.text = cam.Message;
            }

            if (_ruleButton != null)
            {
                // Hidden when the chapter has no rule URL; RuleURL returns an empty string when no
                // server record is set.
                _ruleButton.gameObject.SetActive(!_data.RuleURL.IsNullOrEmpty());
            }
        }

        private void Start()
        {
            if (_ruleButton != null)
            {
                _ruleButton.onClick.AddListener(OnRuleButton);
            }
        }

        private void OnDestroy()
        {
            _pointSubscriptions.Dispose();
        }

        private void OnRuleButton()
        {
            string title = Message.MessageManager.Instance.GetMessage(10406);
            // Uses the URL of the chapter bound by the most recent SetData.
            _bookmark.SetBookmark(new Bookmark[] { new Bookmark(title, _data.RuleURL) });
            _ruleDialog.Show();
        }
    }
}
