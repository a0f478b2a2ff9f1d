/*
 * Shows a wave-count, match-start or match-finish banner. Each Play method records which animator
 * group to show and how long to linger, then starts FadeInGroup under UniRx, tied to this object.
 * That coroutine activates the object, fades the group in, waits for it to stop and counts the
 * linger time down, then clears IsPlayingFadeIn. PlayFadeOut later fades the same group out, hides
 * it and the object, and clears nextAnimGroup, which IsFinishAnimation reports. Only the
 * wave-count banner also fades the background group.
 */
using System.Collections;
using DBaccessor;
using Tiger.OutGame;
using Sound;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    public class WaveUI : MonoBehaviour
    {
        /// <summary>
        /// Fade IN/OUTのWAIT時間（秒） WaveUI
        /// </summary>
        private const float WAIT_TIME = 1.2f;
        /// <summary>
        /// 背景UI
        /// </summary>
        [SerializeField, Tooltip("背景用UI")]
        private CompositeAnimatorGroup bgAnimGroup = null;
        /// <summary>
        /// 試合開始UI
        /// </summary>
        [SerializeField, Tooltip("試合開始UI")]
        private CompositeAnimatorGroup start = null;
        /// <summary>
        /// 試合終了UI
        /// </summary>
        [SerializeField, Tooltip("試合終了UI")]
        private CompositeAnimatorGroup finish = null;
        /// <summary>
        /// ウェーブ表示UI
        /// </summary>
        [SerializeField, Tooltip("ウェーブ表示UI")]
        private CompositeAnimatorGroup waveNumber = null;
        /// <summary>
        /// ウェーブ表示用分母
        /// </summary>
        [SerializeField, Tooltip("ウェーブ表示用分母")]
        private Text denominator = null;
        /// <summary>
        /// ウェーブ表示用分子
        /// </summary>
        [SerializeField, Tooltip("ウェーブ表示用分子")]
        private Text numerator = null;

        /// <summary>
        /// 次回再生するグループ
        /// </summary>
        private CompositeAnimatorGroup nextAnimGroup = null;
        /// <summary>
        /// 次回再生する背景UIグループ
        /// </summary>
        private CompositeAnimatorGroup nextBgAnimGroup = null;

        /// <summary>
        /// FadeInを再生して待機時間中かどうか
        /// </summary>
        private bool isPlayingFadeIn = false;
        /// <summary>
        /// FadeIn演出終了の余韻を維持する時間（秒）
        /// </summary>
        private float leftWaitSecondsOnAfterFadeIn = 0f;

        /// <summary>
        /// 演出が終了しているかのフラグ
        /// </summary>
        public bool IsFinishAnimation
        {
            // True before any banner is played and again once FadeOutGroup has finished; false
            // from a Play call until the fade-out ends.
            get { return null == nextAnimGroup; }
        }

        /// <summary>
        /// GameObject自身のSetActiveを切りかえるときにつかう専用変数。通知には使わないことに注意。
        /// </summary>
        public bool IsPlayingFadeIn
        {
            get
            {
                return isPlayingFadeIn;
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize()
        {
            this.gameObject.SetActive(false);
            // Clears any linger time left from a previous banner.
            leftWaitSecondsOnAfterFadeIn = 0f;
        }

        /// <summary>
        /// フェイドインを再生する
        /// </summary>
        /// <param name="currentWaveNum">現ウェーブ数</param>
        /// <param name="maxWaveNum">総ウェーブ数</param>
        /// <param name="waitForSecondsOnAfterStop">FadeIn_FadeOut後の待機時間（秒）</param>
        public void PlayFadeInNumber(uint currentWaveNum, uint maxWaveNum, float waitForSecondsOnAfterStop = WAIT_TIME)
        {
            // These fields are shared with any coroutine already running, so a second call
            // mid-fade changes the group and linger time that coroutine reads.
            leftWaitSecondsOnAfterFadeIn = waitForSecondsOnAfterStop;
            nextBgAnimGroup = bgAnimGroup;
            nextAnimGroup = waveNumber;
            // 分母設定
            denominator.text = maxWaveNum.ToString();
            // 分子設定
            numerator.text = currentWaveNum.ToString();
            // 最終 WAVE時
            if (currentWaveNum >= maxWaveNum)
            {
                //Play音
                SoundManager.PlaySE(SOUNDSE.Defs.SE_0010);
            }
            // 表示開始
            Observable.FromCoroutine(() => FadeInGroup()).Subscribe().AddTo(this);
        }

        /// <summary>
        /// スタート演出を再生する
        /// </summary>
        /// <param name="waitForSecondsOnAfterStop">FadeIn_FadeOut後の待機時間（秒）</param>
        public void PlayFadeInStart( float waitForSecondsOnAfterStop = WAIT_TIME )
        {
            leftWaitSecondsOnAfterFadeIn = waitForSecondsOnAfterStop;
            // Start and finish banners show without the background group.
            nextBgAnimGroup = null;
            nextAnimGroup = start;
            Observable.FromCoroutine( () => FadeInGroup() ).Subscribe().AddTo( this );
        }

        /// <summary>
        /// フィニッシュ演出を再生する
        /// </summary>
        /// <param name="waitForSecondsOnAfterStop">FadeIn_FadeOut後の待機時間（秒）</param>
        public void PlayFadeInFinish( float waitForSecondsOnAfterStop = WAIT_TIME )
        {
            leftWaitSecondsOnAfterFadeIn = waitForSecondsOnAfterStop;
            nextBgAnimGroup = null;
            nextAnimGroup = finish;
            Observable.FromCoroutine( () => FadeInGroup() ).Subscribe().AddTo( this );
        }

        /// <summary>
        /// フェードイン
        /// </summary>
        private IEnumerator FadeInGroup()
        {
            // Nothing is shown if no group has been chosen.
            if (nextAnimGroup == null)
            {
                yield break;
            }

            // Set before activation, so callers polling IsPlayingFadeIn see the banner as busy
            // from this frame on.
            isPlayingFadeIn = true;

            // アニメーショングループありなのでUIがないということはありえない
            // UI表示オン
            gameObject.SetActive( true );
            // フェードイン
            nextAnimGroup.FadeIn( true );
            // 背景UIもフェードインする
            if ( null != nextBgAnimGroup )
            {
                nextBgAnimGroup.FadeIn( true );
            }

            // Yields one frame so the group can start playing before isPlaying is polled.
            yield return null;

            // アニメーションの再生終了を待つ
            yield return new WaitUntil( () => nextAnimGroup.isPlaying.Value == false );

            // Counts down with frame time; 1.2 s at 60 fps takes about 72 frames, and a zero or
            // negative value skips the wait.
            while ( 0f < leftWaitSecondsOnAfterFadeIn )
            {
                leftWaitSecondsOnAfterFadeIn -= Time.deltaTime;
                yield return null;
            }

            // The banner stays on screen after this; it is hidden only through PlayFadeOut.
            isPlayingFadeIn = false;
        }

        /// <summary>
        /// フェードアウトを再生する
        /// </summary>
        public void PlayFadeOut()
        {
            // Does nothing unless a banner was played and not yet faded out.
            if (null != nextAnimGroup)
            {
                // AddTo stops the coroutine if this component is destroyed.
                Observable.FromCoroutine(() => FadeOutGroup()).Subscribe().AddTo(this);
            }
        }

        /// <summary>
        /// フェードアウト
        /// </summary>
        private IEnumerator FadeOutGroup()
        {
            if (nextAnimGroup == null)
            {
                yield break;
            }

            // Fades out the group chosen by the last Play call, together with its background group
            // if there is one.
            nextAnimGroup.FadeOut();
            if (null != nextBgAnimGroup)
            {
                nextBgAnimGroup.FadeOut();
            }
            yield return null;

            // アニメーションの再生終了を待つ
            yield return new WaitUntil(() => nextAnimGroup.isPlaying.Value == false);

            nextAnimGroup.gameObject.SetActive(false);
            // Clearing the group after the wait is what flips IsFinishAnimation to true.
            nextAnimGroup = null;

            // UI表示オフ
            this.gameObject.SetActive(false);
        }
    }
}
