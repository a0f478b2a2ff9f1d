/*
 * Runs the gasha cutscene screen: the start button plays the cutscene from startTime and swaps
 * itself for the skip button. Skipping and the cutscene's own finish both end in OnFinished. If
 * result cards exist, it shows the fade object and goes to GashaCard when a new card is found, or
 * to GashaResult otherwise; with no results the cutscene is paused and the scene stays.
 */
using Message;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class GashaSkipControl : MonoBehaviour
    {
        public CutsceneControl cutsceneControl;
        public ButtonAdapter startButton;
        public ButtonAdapter skipButton;
        public RectTransform fadeObject;
        /// <summary>
        /// Running time the cutscene is set to right after Play, so its earlier part is skipped.
        /// </summary>
        public float startTime = 2.1f;
        /// <summary>
        /// Wait in seconds between the first and second sound effects.
        /// </summary>
        public float SEDelay = 0f;

        // Start is called before the first frame update
        void Start()
        {
            cutsceneControl.onFinished.AddListener(OnFinished);

            startButton.onClick.AddListener(OnStart);
            skipButton.onClick.AddListener(OnSkip);
        }


        bool HasResult
        {
            get => PlayerStatus.current.resultCardList != null && PlayerStatus.current.resultCardList.Length > 0;
        }
        /// <summary>
        /// Checks only whether FindNewCard(0) returns something; the null check covers a missing
        /// result list.
        /// </summary>
        bool HasNew
        {
            get => PlayerStatus.current.resultCardList != null && PlayerStatus.current.FindNewCard(0) != null;
        }

        void OnStart()
        {
            Debug.Log("OnStart");
            cutsceneControl.Play();
            cutsceneControl.cutscene.SetRunningTime(startTime);
            startButton.gameObject.SetActive(false);
            skipButton.gameObject.SetActive(true);
            StartCoroutine(PlaySE());
        }
        IEnumerator PlaySE()
        {
            Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1049);
            yield return new WaitForSeconds(SEDelay);
            Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1048);
        }

        void OnSkip()
        {
            Debug.Log("OnSkip");
            OnFinished();
        }

        void OnFinished()
        {
            Debug.LogFormat("OnFinished: {0}, {1}", HasResult, HasNew);
            // All sound effects are stopped first, so the delayed second effect doesn't play over
            // the next scene.
            Sound.SoundManager.StopSEAll();
            if (HasResult)
            {
                fadeObject.gameObject.SetActive(true);
                if (HasNew)
                {
                    GameControl.GotoScene("GashaCard");
                }
                else
                {
                    // The extra argument is false in tutorial mode and true otherwise.
                    GameControl.GotoScene("GashaResult", !Common.LocalSaveData.Instance.IsTutorial());
                }
            }
            else
            {
                Debug.LogWarning("ガシャ結果が見つかりません: resultCardList");
                // With no result the scene doesn't change; the cutscene is only paused.
                cutsceneControl.Pause();
            }
        }
    }
}
