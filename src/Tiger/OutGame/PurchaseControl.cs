/*
 * Switches between three purchase panels, the gross history, a detail history and the cash items.
 * It fades the active panel out, fades the target panel in, and clears the block object once the
 * fade-in completes. The gross-history row buttons open the detail panel and push OnGrossHistory
 * onto the header state so back returns to the list. Going from detail to cash removes that state
 * again.
 */
namespace Tiger.OutGame
{
    using System;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    public class PurchaseControl : MonoBehaviour
    {

        public CompositeAnimatorGroup grossHistory;
        public RectTransform          grossHistoryContent;
        private Button[]              grossHistoryButton;
        public Button                 grossToCashButton;

        [Space]
        public CompositeAnimatorGroup detailHistory;
        public RectTransform          detailHistoryContent;
        public Button                 detailToCashButton;

        [Space]
        public CompositeAnimatorGroup cashItems;
        public Button                 cashToGrossButton;

        /// <summary>
        /// Returns the first active panel in the order gross, detail, cash; when gross and detail
        /// are both inactive, it returns cashItems without checking it.
        /// </summary>
        private CompositeAnimatorGroup currentPanel
        {
            get
            {
                if (grossHistory.gameObject.activeSelf)
                {
                    return grossHistory;
                }

                if (detailHistory.gameObject.activeSelf)
                {
                    return detailHistory;
                }

                return cashItems;
            }
        }


        private void Start()
        {
            grossHistory.Mark();

            grossToCashButton.onClick.AddListener(OnCashPoint);
            detailToCashButton.onClick.AddListener(OnDetailToCashPoint);
            cashToGrossButton.onClick.AddListener(OnGrossHistory);

            // Only buttons already under the content at Start get the listener, and
            // GetComponentsInChildren skips inactive ones by default; every row opens the same
            // detail panel.
            grossHistoryButton = grossHistoryContent.GetComponentsInChildren<Button>();
            grossHistoryButton.ForEach(btn => { btn.onClick.AddListener(OnDetailHistory); });
        }

        void OnGrossHistory()
        {
            Debug.Log("OnGrossHistory: " + this.currentPanel);
            // The nested subscription starts the fade-in only after the fade-out completes, and
            // the block object is cleared only after the fade-in.
            this.currentPanel.FadeOut().onComplete
                .Subscribe(_ =>
                {
                    grossHistory.FadeIn().onComplete
                        .Subscribe(__ =>
                        {
                            GameControl.SetBlockObject(null);
                        });
                });
        }

        void OnDetailHistory()
        {
            Debug.Log("OnDetailHistory: " + this.currentPanel);
            HeaderControl.PushState(OnGrossHistory);

            this.currentPanel.FadeOut().onComplete
                .Subscribe(_ =>
                {
                    detailHistory.FadeIn().onComplete
                        .Subscribe(__ =>
                        {
                            GameControl.SetBlockObject(null);
                        });
                });
        }

        void OnCashPoint()
        {
            Debug.Log("OnCashPoint: " + this.currentPanel);
            this.currentPanel.FadeOut().onComplete
                .Subscribe(_ =>
                {
                    cashItems.FadeIn().onComplete
                        .Subscribe(__ =>
                        {
                            GameControl.SetBlockObject(null);
                        });
                });
        }

        void OnDetailToCashPoint()
        {
            Debug.Log("OnDetailToCashPoint: " + this.currentPanel);
            // Removes the back state pushed by OnDetailHistory, so leaving detail for cash does
            // not keep a return to the gross list.
            HeaderControl.RemoveState(OnGrossHistory);

            this.currentPanel.FadeOut().onComplete
                .Subscribe(_ =>
                {
                    cashItems.FadeIn().onComplete
                        .Subscribe(__ =>
                        {
                            GameControl.SetBlockObject(null);
                        });
                });
        }
    }
}
