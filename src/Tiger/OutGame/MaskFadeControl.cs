/*
 * Drives a mask transition by setting targetUI's uvRect through zoomCurve, with rates 0 and 1 as
 * the two ends. PlayFade interpolates the rate in a coroutine, while FixedUpdate advances the
 * elapsed time. When a main camera exists, Start runs the entry sequence: capture into
 * prevScreenImage, fade to rate 1, release the capture, call the registered callbacks, wait until
 * no block object remains, then fade back to rate 0.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using UniRx;

namespace Tiger.OutGame
{
    public class MaskFadeControl : MonoBehaviour
    {
        public delegate void OnFunc();

        public RawImage targetUI;
        public RawImage prevScreenImage;

        /// <summary>
        /// The last value passed to SetRate, after clamping. FadeIn and FadeOut start from it.
        /// </summary>
        public float nowRate { get; protected set; }

        public float maxSize = 1000f;
        public AnimationCurve zoomCurve = new AnimationCurve();

        private Rect zeroRect = Rect.zero;

        private float elapsedTime;

        private float waitTime;

        private Coroutine fadeCoroutine;

        private Rect rectBuff;

        private bool startFade = false;

        /// <summary>
        /// Objects added through SetBlockObject. The entry sequence holds its fade-in while any of
        /// them remain.
        /// </summary>
        private List<GameObject> brockObj;

        private List<OnFunc> onStartFadeOutEnd;

        /// <summary>
        /// The rect stays centred on 0.5. A curve value of 0.5 with maxSize 1000 gives size 500 and
        /// offset -249.5, so the rect spans -249.5 to 250.5. A rate of 1 skips the curve and sets a
        /// zero rect.
        /// </summary>
        public void SetRate(float rate)
        {
            if (targetUI == null)
                return;

            rate = Mathf.Clamp01(rate);

            nowRate = rate;

            if (rate >= 1)
            {
                targetUI.uvRect = zeroRect;
            }
            else
            {
                rate = zoomCurve.Evaluate(rate);

                float size = maxSize * rate;
                float offset = -(size * 0.5f - 0.5f);

                rectBuff.Set(offset, offset, size, size);
                targetUI.uvRect = rectBuff;
            }
        }

        /// <summary>
        /// ブロックオブジェクトを追加する。
        /// </summary>
        public void SetBlockObject(GameObject setObj)
        {
            if (brockObj == null)
                brockObj = new List<GameObject>();
            
            // Duplicates are kept, and List.Remove takes out one entry per call, so each add needs
            // its own remove.
            brockObj.Add(setObj);

        }

        /// <summary>
        /// ブロックオブジェクトを削除する。
        /// </summary>
        public void RemoveBlockPbject(GameObject removeObj)
        {
            if (brockObj == null || removeObj == null || !brockObj.Contains(removeObj) )
                return;

            brockObj.Remove(removeObj);
        }

        /// <summary>
        /// Fade処理の終了時に実行される処理を追加する。
        /// </summary>
        public void SetOnStartFadeOutEndFunc(OnFunc setFunc)
        {
            if (onStartFadeOutEnd == null)
                onStartFadeOutEnd = new List<OnFunc>();

            onStartFadeOutEnd.Add(setFunc);
        }

        /// <summary>
        /// Fade処理の終了時に実行される処理を外す。
        /// </summary>
        public void RemoveOnStartFadeOutEndFunc(OnFunc removeFunc)
        {
            if (onStartFadeOutEnd == null || removeFunc == null || !onStartFadeOutEnd.Contains(removeFunc))
                return;

            onStartFadeOutEnd.Remove(removeFunc);
        }

        /// <summary>
        /// Fadeで開始する。
        /// </summary>
        public void FadeIn(float playTime = 0.5f)
        {
            PlayFade(nowRate, 0, playTime);
        }

        /// <summary>
        /// Fadeで終了する。
        /// </summary>
        public void FadeOut(float playTime = 0.5f)
        {
            PlayFade(nowRate, 1, playTime);
        }

        /// <summary>
        /// Fade処理のコルーチンが実行中かどうか。
        /// </summary>
        public bool IsFading()
        {
            return startFade || (fadeCoroutine != null);
        }

        /// <summary>
        /// Starting a fade stops any running one, so the newest call wins. The new fade starts from
        /// startRate, not from where the stopped fade had reached.
        /// </summary>
        public void PlayFade(float startRate, float endRate, float playTime = 0.5f)
        {
            if (fadeCoroutine != null)
            {
                StopCoroutine(fadeCoroutine);
                fadeCoroutine = null;
            }
            elapsedTime = 0f;
            waitTime = playTime;
            fadeCoroutine = StartCoroutine(WaitTimeCoroutine(startRate, endRate));
        }

        void Start()
        {
            if (Camera.main != null)
            {
                var canvas = GetComponent<Canvas>();
                if (canvas != null && canvas.worldCamera == null)
                {
                    canvas.worldCamera = Camera.main;
                }
                FadeToEnter();
            }
        }


        /// <summary>
        /// elapsedTime advances here, where Time.deltaTime is the fixed step, so a fade's length
        /// follows physics steps while the coroutine samples the rate once per frame.
        /// </summary>
        void FixedUpdate()
        {
            if (elapsedTime < waitTime)
            {
                elapsedTime += Time.deltaTime;
            }
        }

        IEnumerator WaitTimeCoroutine(float startRate, float endRate)
        {
            if (targetUI != null)
            {
                targetUI.gameObject.SetActive(true);

                // The rate moves linearly from startRate to endRate. Ending at 0 hides targetUI,
                // and ending above 0 keeps it shown. fadeCoroutine clears one frame after the
                // final SetRate, which is what IsFading and FadePrevScreen wait on.
                while (elapsedTime < waitTime)
                {
                    SetRate(startRate + (endRate - startRate) * (elapsedTime / waitTime));
                    yield return null;
                }

                SetRate(endRate);

                targetUI.gameObject.SetActive(endRate > 0);

            }

            yield return null;
            fadeCoroutine = null;
        }

        /// <summary>
        /// シーン入室時にFadeする。
        /// </summary>
        private void FadeToEnter()
        {
            if (targetUI == null || prevScreenImage == null)
                return;
            
            prevScreenImage.gameObject.SetActive(false);
            targetUI.gameObject.SetActive(true);

            SetRate(0);

            Observable.FromCoroutine(_ => FadePrevScreen()).Subscribe().AddTo(this);
        }

        IEnumerator FadePrevScreen()
        {
            if (prevScreenImage == null)
                yield break;

            startFade = true;

            GameControl.SetBlockObject(this.gameObject);

            Camera mainCamera = Camera.main;
            if (mainCamera == null)
                yield break;

            // The main camera renders into a 1x1 RenderTexture until the end of the frame. A
            // screen-sized texture is then filled by ReadPixels and shown on prevScreenImage while
            // FadeOut runs.
            Texture2D prevScreen = new Texture2D(Screen.width, Screen.height);
            RenderTexture rt = new RenderTexture(1, 1, 24);
            rt.enableRandomWrite = false;

            mainCamera.targetTexture = rt;
            yield return new WaitForEndOfFrame();

            prevScreen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            prevScreen.Apply();

            prevScreenImage.texture = prevScreen;
            prevScreenImage.gameObject.SetActive(true);

            mainCamera.targetTexture = null;

            FadeOut(0.5f);

            while (fadeCoroutine != null)
                yield return null;

            yield return null;

            // The capture textures are destroyed only after the fade to rate 1 has finished.
            Object.Destroy(rt);

            yield return null;

            GameControl.SetBlockObject(null);

            prevScreenImage.gameObject.SetActive(false);
            prevScreenImage.texture = null;

            Object.Destroy(prevScreen);

            yield return null;

            // Callbacks run in registration order, before the block-object wait. A callback that
            // calls SetBlockObject therefore holds the fade-in until RemoveBlockPbject removes
            // that object.
            if (!onStartFadeOutEnd.IsNullOrEmpty())
            {
                for (int i = 0; i < onStartFadeOutEnd.Count; ++i)
                {
                    onStartFadeOutEnd[i]();
                }
            }



            while (!brockObj.IsNullOrEmpty())
            {
                yield return null;
            }

            FadeIn(0.5f);

            while (fadeCoroutine != null)
                yield return null;



            // startFade covers the whole sequence, so IsFading stays true between the two fades.
            startFade = false;
        }


    }
}
