/*
 * Shows a title-screen carousel of character introductions, one per page, with previous and next
 * buttons and timed auto-advance. Start wires the buttons and the page property, then LoadData
 * builds one Intro per row of the character introduction table and forces page 0. Each page change
 * runs OnPage, whose intro setter either fills the texts and image or clears the view.
 * intervalCount is shared state: at -1 it stops both the timer in Update and button input, and the
 * page coroutines hold it there while they fade, then reset it to 0 to restart the countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    /// <summary>
    /// タイトルのキャラ紹介
    /// </summary>
    public class TitleIntroControl : MonoBehaviour
    {
        public Image baseImage;

        public Image charaImage;

        public Text nameText;

        public Text CVText;

        public Text detailText;

        public ButtonAdapter prevButton;

        public ButtonAdapter nextButton;

        public CompositeAnimatorGroup prevAnimator;

        public CompositeAnimatorGroup nextAnimator;

        /// <summary>
        /// Seconds spent on the current page; -1 means paused, which also makes OnPrev and OnNext
        /// ignore input.
        /// </summary>
        private float intervalCount;
        /// <summary>
        /// Seconds per page before auto-advance; zero or less turns auto-advance off.
        /// </summary>
        public float interval = 15f;

        /// <summary>
        /// Current page index into introList; every change is handled by OnPage.
        /// </summary>
        public IntReactiveProperty page = new IntReactiveProperty();

        private List<Intro> introList = new List<Intro>();

        private void Start()
        {
            this.prevButton.onClick.AddListener(this.OnPrev);
            this.nextButton.onClick.AddListener(this.OnNext);

            // A UniRx ReactiveProperty emits its current value on subscribe, so OnPage(0) runs
            // here against the still empty list; AddTo ends the subscription together with this
            // object.
            this.page.Subscribe(this.OnPage).AddTo(this);

            this.prevAnimator.Mark();
            this.nextAnimator.Mark();

            // Paused until LoadData finishes, so the timer and the buttons stay idle while the
            // list is empty.
            this.intervalCount = -1f;
            this.intro = null;

            StartCoroutine(LoadData());
        }

        private IEnumerator LoadData()
        {
            GameControl.SetBlockObject(this.gameObject);
            // The message group stays loaded only while the Intro objects are built, and is
            // unloaded right after.
            yield return Message.MessageManager.Instance.LoadGroup(DBaccessor.MESSAGEGROUP.Defs.CharacterIntroduction);

            Debug.Log("CharacterIntroductionInfo: " + DBaccessor.DB.Instance.CharacterIntroductionInfo.GetSize(), this);
            
            this.introList.Clear();
            for (int i = 0; i < DBaccessor.DB.Instance.CharacterIntroductionInfo.GetSize(); ++i)
            {
                var intro = new Intro(i);
                this.introList.Add(intro);
                Debug.Log(intro, this);
            }

            Message.MessageManager.Instance.UnloadGroup(DBaccessor.MESSAGEGROUP.Defs.CharacterIntroduction);
            
            GameControl.SetBlockObject(null);

            // Page is already 0, so a plain assignment would not notify; forcing it makes OnPage
            // show the first entry.
            this.page.SetValueAndForceNotify(0);
            this.intervalCount = 0f;

        }
        /// <summary>
        /// カウント
        /// </summary>
        private void Update()
        {
            // Example: with interval 15, each frame adds its deltaTime until the count reaches 15,
            // then OnNext runs; NextPage sets the count to -1, so it does not fire again during
            // the fade.
            if (this.interval <= 0f || this.intervalCount < 0f)
            {
                return;
            }

            this.intervalCount += Time.deltaTime;
            if (this.interval > this.intervalCount)
            {
                return;
            }

            this.OnNext();
        }

        private void OnPrev()
        {
            if (GameControl.IsBlocked(this.gameObject)
                || this.intervalCount < 0f)
            {
                return;
            }
            // Navigation is also refused while the character image is disabled, which the intro
            // setter does when it receives null.
            if (!this.charaImage.enabled)
            {
                return;
            }

            this.StartCoroutine(this.PrevPage());
        }

        private IEnumerator PrevPage()
        {
            // Pausing first stops Update and further clicks from starting another transition in
            // the middle of the fade.
            this.intervalCount = -1f;

            yield return this.prevAnimator.FadeOut().onComplete.ToYieldInstruction();
            // The page changes between fade-out and fade-in, so the content swap happens while
            // hidden; Repeat is given the step -1 and the list count.
            this.page.Value = this.page.Value.Repeat(-1, introList.Count);
            yield return this.prevAnimator.FadeIn(false).onComplete.ToYieldInstruction();

            this.intervalCount = 0f;

            GameControl.SetBlockObject(null);

        }

        private void OnNext()
        {
            if (GameControl.IsBlocked(this.gameObject)
                || intervalCount < 0f)
            {
                return;
            }
            if (!this.charaImage.enabled)
            {
                return;
            }
            this.StartCoroutine(this.NextPage());
        }

        private IEnumerator NextPage()
        {
            this.intervalCount = -1f;

            yield return this.nextAnimator.FadeOut().onComplete.ToYieldInstruction();
            // Same order as PrevPage, stepping by +1 with the next animator.
            this.page.Value = this.page.Value.Repeat(1, introList.Count);
            yield return this.nextAnimator.FadeIn(false).onComplete.ToYieldInstruction();

            this.intervalCount = 0f;

            GameControl.SetBlockObject(null);

        }

        private Intro intro
        {
            set
            {
                if (value != null)
                {
                    this.nameText.text = value.name;

                    this.CVText.text = value.cv;

                    this.detailText.text = value.detail;

                    ImageCache.SubscribeToImage(this.charaImage, value.image_id, false);

                    // The navigation buttons and the base image appear only when there are two or
                    // more intros.
                    this.prevButton.gameObject.SetActive(this.introList.Count > 1);
                    this.nextButton.gameObject.SetActive(this.introList.Count > 1);
                    this.baseImage.gameObject.SetActive(this.introList.Count > 1);

                }
                else
                {
                    // Null clears every text and hides the image, base and buttons; this happens
                    // at Start and whenever the page index is past the list end.
                    this.nameText.text = null;

                    this.CVText.text = null;

                    this.detailText.text = null;

                    this.baseImage.gameObject.SetActive(false);
                    this.charaImage.enabled = false;

                    this.prevButton.gameObject.SetActive(false);
                    this.nextButton.gameObject.SetActive(false);
                }
            }
        }

        private void OnPage(int index)
        {
            Debug.LogFormat(this, "OnPage: {0}/{1}", index, this.introList.Count);
            // An index at or past the end, such as 0 on an empty list, yields null and clears the
            // display.
            this.intro = index < introList.Count ? introList[index] : null;
        }
    }
}
