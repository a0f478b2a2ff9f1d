/*
 * Shows an overlay announcing that a menu function is unlocked. It copies the target button's
 * sprite, points the tutorial cursor at the button and sets the message. A tap on close is
 * accepted only from three seconds after Init; it fades the overlay out, removes the cursor and,
 * one second later, invokes the callback and destroys the overlay. LateUpdate refreshes the
 * tutorial UI every frame while the overlay exists.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class MenuUnlockEffect : MonoBehaviour
    {
        public Image buttonImage;
        public Button closeButton;
        public CompositeAnimatorGroup animatorGroup;
        public Text messageText;

        private float startTime;
        private bool isClose;

        public void Init(RectTransform targetButton, string functionName, Action endCallback, Vector2 offset, float rotateAngle)
        {
            // The overlay needs a Canvas component on the same object and renders it with the main
            // camera.
            this.GetComponent<Canvas>().worldCamera = Camera.main;

            //タップできるまでの時間取得
            this.startTime = Time.time;

            // ボタンの画像をコピーして配置する
            this.buttonImage.sprite = targetButton.GetComponent<Image>().sprite;
            this.StartCoroutine(TutorialUI.Instance.SetCursor(targetButton, offset, rotateAngle));

            // ContentFitterでサイズ調整するため、文章は動的に設定する
            this.messageText.text = functionName + "が開放されました";

            // 閉じるボタンを押すとエフェクトを閉じる
            this.closeButton.onClick.AddListener(() =>
            {
                // isClose makes every tap after the first accepted one do nothing. For example,
                // after Init at time 10.0, taps count only from 13.0.
                if(!this.isClose && Time.time >= this.startTime + 3f)
                {
                    this.isClose = true;
                    this.animatorGroup.FadeOut();
                    TutorialUI.Instance.DeleteCursor();
                    this.StartCoroutine(this.endProc(endCallback));
                }
            });
        }

        private IEnumerator endProc(Action endCallback)
        {
            // The callback runs one second after the accepted tap and before the object is
            // destroyed.
            yield return new WaitForSeconds(1f);

            /// アニメーション終わったらコールバックをして、オブジェクトを削除する
            if (endCallback != null)
            {
                endCallback.Invoke();
            }
            Destroy(this.gameObject);

            yield return null;
        }

        private void LateUpdate()
        {
            TutorialUI.Instance.UpdateUI();
        }
    }
}
