/*
 * Plays an event result panel. SetInfo sets an optional banner and initialises five count-up texts
 * (stage clear, drop, total, possessed and cumulative points) from the event result. The
 * OnShowEvent coroutine runs them in order with half-second pauses and then calls OnComplete.
 * GetNextPanel returns null, so no panel follows this one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Message;
using DBaccessor;

namespace Tiger.OutGame {

    public class EventResultPanelControl : ResultPanelBase {

        //---------------------------------------------------------------------
        // Variables.
        //---------------------------------------------------------------------
        [Header("Event")]
        [SerializeField]
        private Image _banner = null;
        [Space]
        [SerializeField]
        private Text _campaignEffect = null;
        [SerializeField]
        private CountUpText _stageClear = null;
        [SerializeField]
        private CountUpText _drop = null;
        [SerializeField]
        private CountUpText _total = null;
        [Space]
        [SerializeField]
        private RectTransform _possess = null;
        [SerializeField]
        private CountUpText _possessNum = null;
        [Space]
        [SerializeField]
        private CountUpText _cumulative = null;

        /// <summary>
        /// A shared pause of half a second, used before the counters start, between the two groups
        /// and before completion.
        /// </summary>
        private const float waitTime = 0.5f;

        private delegate void OnFinish();

        //---------------------------------------------------------------------
        // Accessor.
        //---------------------------------------------------------------------
        private bool IsFinishTotal {
            // True once the first three counters (stage clear, drop and total) have finished.
            get { return _stageClear.IsFinished && _drop.IsFinished && _total.IsFinished; }
        }

        public bool IsFinishUpdate {
            get { return this.IsFinishTotal && _possessNum.IsFinished && _cumulative.IsFinished; }
        }


        //---------------------------------------------------------------------
        // Public functions.
        //---------------------------------------------------------------------
        public void SetInfo(Stage stage, uint eventBannerId, ResultData.EventResultData eventResult, OnCompleteEvent onComplete) {
            // With a null stage or result the method returns before _onCompleteEvent is set and
            // before any counter is initialised.
            if (stage == null || eventResult == null) {
                return;
            }

            _onCompleteEvent = onComplete;

            // バナー設定
            if(_banner != null && eventBannerId != 0) {
                // The banner image is subscribed only when an Image is assigned and the id is
                // non-zero.
                ImageCache.SubscribeToImage(_banner, eventBannerId);
            }

            // All five counters get the same owner and the same second argument; only the target
            // value differs.
            _stageClear.Init(this.gameObject, 15146, eventResult.StagePoint);

            // The campaign label is shown only when the result is flagged as a campaign.
            _campaignEffect.gameObject.SetActive(eventResult.IsCampaign);
            _drop.Init(this.gameObject, 15146, eventResult.DropPoint);

            _total.Init(this.gameObject, 15146, eventResult.TotalPoint);

            // The possessed row may be hidden, but its counter is still initialised and run, so
            // the sequence waits for it either way.
            _possess.gameObject.SetActive(eventResult.NeedShowCurrent);
            _possessNum.Init(this.gameObject, 15146, eventResult.CurrentPoint);

            _cumulative.Init(this.gameObject, 15146, eventResult.CumulativePoint);
        }


        //---------------------------------------------------------------------
        // Privates.
        //---------------------------------------------------------------------
        // 表示演出.
        protected override IEnumerator OnShowEvent() {
            // 少し間を開ける.
            yield return new WaitForSeconds(waitTime);

            // UpdateAndWait starts a counter without waiting for it to finish, so drop begins
            // while stage clear may still be counting.
            yield return StartCoroutine(this.UpdateAndWait(_stageClear));
            yield return StartCoroutine(this.UpdateAndWait(_drop));

            // 所持数が0なら、表記しないのでそこも考慮する.
            StartCoroutine(_total.Update());
            // Waits for stage clear and drop too, not just total, before moving on to the
            // possessed points.
            yield return new WaitUntil(() => this.IsFinishTotal);

            // 少し間を開ける.
            yield return new WaitForSeconds(waitTime);

            yield return StartCoroutine(this.UpdateAndWait(_possessNum));

            StartCoroutine(_cumulative.Update());
            // IsFinishUpdate also requires the first three counters, so this waits for every
            // counter.
            yield return new WaitUntil(() => this.IsFinishUpdate);

            // 少し間を開けて終了.
            yield return new WaitForSeconds(waitTime);

            // Inherited from the base panel; it presumably uses the _onCompleteEvent stored by
            // SetInfo.
            this.OnComplete();
        }

        /// <summary>
        /// 加算された値があったら演出を待つ
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private IEnumerator UpdateAndWait(CountUpText text) {
            StartCoroutine(text.Update());
            // A pause is added only when the counter has something to show; with a value of 0 or
            // less the next step starts at once.
            if (text.ResultValue > 0) {
                yield return new WaitForSeconds(waitTime);
            }
        }

        //---------------------------------------------------------------------
        // Delegate functions.
        //---------------------------------------------------------------------
        // 次の演出へ遷移.
        public override ResultPanelBase GetNextPanel(ResultControl ctrl) {
            // Null marks this as the last panel in the result sequence.
            return null; /* イベント結果が最後になければダメ. */
        }

        // ボタン(アニメーター)を取得.
        public override CompositeAnimatorGroup GetButtonAnimator(ResultControl ctrl) {
            // A null controller gives no button animator.
            return ctrl != null ? ctrl.RetryFinishGroup : null;
        }
    }
}
