/*
 * Wraps a cutscene component. While enabled, it subscribes to the cutscene's start, finish and
 * pause events and re-raises them as UnityEvents, optionally logging running time and duration.
 * Play, pause, skip and stop calls are passed straight to the cutscene.
 */
using CinemaDirector;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Tiger.OutGame
{
    public class CutsceneControl : MonoBehaviour
    {
        public Cutscene cutscene;
        public UnityEvent onStarted = new UnityEvent();
        public UnityEvent onFinished = new UnityEvent();
        public UnityEvent onPaused = new UnityEvent();
        public bool isVerbose;

        void OnEnable()
        {
            // Subscriptions are made here and removed in OnDisable, so events are forwarded only
            // while enabled. A cutscene assigned later is hooked only on the next enable.
            if (cutscene)
            {
                cutscene.CutsceneStarted += OnCutsceneStarted;
                cutscene.CutsceneFinished += OnCutsceneFinished;
                cutscene.CutscenePaused += OnCutscenePaused;
            }
        }

        void OnDisable()
        {
            if (cutscene)
            {
                cutscene.CutsceneStarted -= OnCutsceneStarted;
                cutscene.CutsceneFinished -= OnCutsceneFinished;
                cutscene.CutscenePaused -= OnCutscenePaused;
            }
        }

        public IEnumerator WaitForRunningTime(float time)
        {
            // Returns a yield instruction for coroutines that resumes once the running time
            // reaches the given seconds.
            return new WaitUntil(() => cutscene.RunningTime >= time);
        }

        public bool IsPaused
        {
            get { return cutscene.State == Cutscene.CutsceneState.Paused; }
        }

        public void Play()
        {
            cutscene.Play();
        }

        /// <summary>
        /// Acts as a toggle: it pauses a running cutscene and resumes a paused one with Play.
        /// </summary>
        public void Pause()
        {
            if (!IsPaused)
            {
                cutscene.Pause();
            }
            else
            {
                cutscene.Play();
            }
        }

        public void Skip()
        {
            cutscene.Skip();
        }

        public void Stop()
        {
            cutscene.Stop();
        }

        private void OnCutsceneStarted(object sender, CutsceneEventArgs e)
        {
            if (isVerbose)
            {
                Debug.LogFormat("OnCutsceneStarted: {0}/{1}, {2}, {3}", cutscene.RunningTime, cutscene.Duration, sender, e);
            }
            onStarted.Invoke();
        }

        private void OnCutsceneFinished(object sender, CutsceneEventArgs e)
        {
            if (isVerbose)
            {
                Debug.LogFormat("OnCutsceneFinished: {0}/{1}, {2}, {3}", cutscene.RunningTime, cutscene.Duration, sender, e);
            }
            onFinished.Invoke();
        }

        private void OnCutscenePaused(object sender, CutsceneEventArgs e)
        {
            if (isVerbose)
            {
                Debug.LogFormat("OnCutscenePaused: {0}/{1}, {2}, {3}", cutscene.RunningTime, cutscene.Duration, sender, e);
            }
            onPaused.Invoke();
        }
    }
}
