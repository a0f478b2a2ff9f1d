/*
 * Shows a speech balloon that follows a target RectTransform, displays text or a stamp, and
 * removes itself when its time is up. Start fades the balloon in and plays a sound effect. Each
 * LateUpdate first moves the balloon onto the target and then advances a timer. The timer has two
 * phases: display for the time given to SetText or SetStamp, then FadeOut and a wait of
 * fadeOutWaitTime before the object is destroyed. One of the two setters should run before the
 * first LateUpdate, because waitTime starts at 0 and the fade-out would otherwise begin at once.
 */
namespace Tiger.OutGame
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// SD吹き出しの動作制御を行うクラスです.
    /// </summary>
    public class SDBalloonControl : MonoBehaviour
    {
        /// <summary>
        /// SD吹き出しの動作停止リクエスト.
        /// </summary>
        public bool updateStop;

        //UI用のスタンプのイメージ
        [SerializeField]
        private Image stamp = null;
        //吹き出しが開始位置からずらす位置の差分
        [SerializeField]
        private Vector2 offsetPos = Vector2.zero;
        //吹き出し生成してからフェードアウトまでの待ち時間
        [SerializeField]
        private float fadeOutWaitTime = 0;
        //吹き出しのテキストのUI
        [SerializeField]
        private Text talkText = null;

        //吹き出しを生成する対象座標
        private RectTransform targetRect;
        //アニメーションコンポネント
        private CompositeAnimatorGroup animatorGroup;
        //吹き出しが生成されてから次の段階までの待ち時間
        private float waitTime;
        //経過時間
        private float elapsedTime;
        //呼び出済みフラグ
        private bool fadeOut;
        //UI座標
        private RectTransform myRect;

        /// <summary>
        /// 起動時に行う処理を管理するメソッドです.
        /// </summary>
        private void Start()
        {
            myRect = this.gameObject.GetComponent<RectTransform>();
            animatorGroup = this.gameObject.GetComponent<CompositeAnimatorGroup>();

            if (animatorGroup)
            {
                // Only runs when a CompositeAnimatorGroup sits on the same object; without one,
                // TimeUpdate skips the fade branch and destroys the balloon directly.
                animatorGroup.FadeIn(false);
            }

            Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1002);
        }

        /// <summary>
        /// 処理の最後に行う処理を管理するメソッドです.
        /// </summary>
        private void LateUpdate()
        {
            PosUpdate();
            TimeUpdate();
        }

        /// <summary>
        /// 吹き出しの位置を対象に合わせて更新する処理
        /// </summary>
        private void PosUpdate()
        {
            if (targetRect == null) { return; }
            {
                targetRect.anchoredPosition += this.offsetPos;
                this.myRect.transform.position = targetRect.position;
                targetRect.anchoredPosition -= this.offsetPos;
                // Z is zeroed in local space so the copied world position cannot push the balloon
                // in front of or behind its canvas plane.
                Vector3 temp = myRect.transform.localPosition;
                temp.z = 0;
                this.myRect.transform.localPosition = temp;
            }

        }

        /// <summary>
        /// 最後のUIアップデートの処理で吹き出しが生成されてからの時間を取る処理
        /// </summary>
        private void TimeUpdate()
        {
            // updateStop freezes only the timer; PosUpdate still runs, so a paused balloon keeps
            // following its target.
            if (updateStop) { return; }
            // Example with time = 3 and fadeOutWaitTime = 0.5: after about 3 s of deltaTime the
            // next frame calls FadeOut and restarts the count, and about 0.5 s later the else
            // branch destroys the object.
            if (this.elapsedTime < waitTime)
            {
                this.elapsedTime += Time.deltaTime;
            }
            else if (animatorGroup != null && !fadeOut)
            {
                animatorGroup.FadeOut();
                fadeOut = true;
                this.elapsedTime = 0;
                waitTime = fadeOutWaitTime;
            }
            else
            {
                // Reached when the fade-out wait has also passed, or as soon as the first wait
                // ends if no animator group exists.
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// 待ち時間を額到達状態に
        /// </summary>
        public void End()
        {
            // The next TimeUpdate moves to the following phase: fade-out if it has not started
            // yet, destruction if it has.
            this.elapsedTime = waitTime;
        }

        /// <summary>
        /// 表情を使わないアニメーション時に使用するメソッド.
        /// </summary>
        /// <param name="target">ターゲットオブジェクト.</param>
        /// <param name="str">表示するメッセージ.</param>
        /// <param name="time">僚機時間(吹き出しが表示されてから消えるまでの時間).</param>
        public void SetText(GameObject target, string str, float time)
        {
            // A null target or an empty message leaves every field unchanged, including the timer.
            if (target == null || str == null || str.Length == 0) { return; }
            targetRect = target.GetComponent<RectTransform>();
            if (talkText == null)
            {
                // The fallback searches the target's children, not the balloon's, and the result
                // is kept for later calls.
                talkText = target != null ? target.GetComponentInChildren<Text>() : null;
            }
            if (talkText != null)
            {
                talkText.text = str;
            }
            // Restarting the count here lets a second call extend a balloon that is already
            // showing.
            waitTime = time;
            this.elapsedTime = 0;
        }

        /// <summary>
        /// 表情、メッセージを使わない表示をする場合に使用するメソッド.
        /// </summary>
        /// <param name="target">ターゲットオブジェクト.</param>
        /// <param name="stampImage">表示するスタンプ.</param>
        /// <param name="time">僚機時間(吹き出しが表示されてから消えるまでの時間).</param>
        public void SetStamp(GameObject target, Sprite stampImage, float time)
        {
            // The serialized stamp Image is required; without it the call is ignored.
            if (target == null || stamp == null || stampImage == null) { return; }
            targetRect = target.GetComponent<RectTransform>();
            stamp.sprite = stampImage;
            waitTime = time;
            this.elapsedTime = 0;
        }
    }
}
