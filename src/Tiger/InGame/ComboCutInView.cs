/*
 * Shows a combo cut-in. Play turns on one follower object for each combo step after the first,
 * activates the view and fades the UI in. HasFinished becomes true when that fade-in completes, so
 * callers can poll it. Close only hides the object.
 */
using System;
using UnityEngine;
using UniRx;

namespace Tiger.InGame
{
    public class ComboCutInView : MonoBehaviour
    {
        [SerializeField] private global::Tiger.OutGame.CompositeAnimatorGroup uiAnimator;
        [SerializeField] private GameObject leader;
        [SerializeField] private GameObject[] followers = new GameObject[4];

        /// <summary>
        /// CutInView演出終了しているか
        /// </summary>
        public bool HasFinished { get; private set; }

        public void Start()
        {
            this.HasFinished = false;
        }
        
        public void Play(uint comboCount)
        {
            if(null == this.uiAnimator)
            {
                return;
            }
            
            GameObject follower = null;
            for (var i = 0; i < this.followers.Length; ++i)
            {
                follower = this.followers[i];
                if(null == follower)
                {
                    continue;
                }
                // For comboCount 3, followers at indices 0 and 1 are active and the rest are
                // hidden; null slots are skipped.
                follower.SetActive(i < comboCount - 1);
            }
            // Reset before fading in, so a poll between Play and the end of the fade reads false.
            this.HasFinished = false;
            this.gameObject.SetActive(true);
            // The completion subscription is disposed with this component through AddTo.
            this.uiAnimator.FadeIn(false)
                .onComplete
                .Subscribe(_ =>
                {
                    this.HasFinished = true;
                })
                .AddTo(this);
        }

        public void Close()
        {
            this.gameObject.SetActive(false);
        }
    }
}
