/*
 * Switches the present box between the present table and the history table. Start hides both
 * tables, wires the two buttons and marks each table's CompositeAnimatorGroup. It then starts a
 * coroutine that loads player data and the TalkText messages before fading in the present table.
 * Each button fades out the other table's animator. When that fade completes, it deactivates the
 * other table, reloads the chosen table's data and fades the chosen table in.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    /**
     * プレゼントボックスの表示を制御するコンポーネント
     */
    public class PresentBoxControl : MonoBehaviour
    {
        public Button presentButton;
        public PresentTableControl presentTable;
        public Button historyButton;
        public HistoryTableControl historyTable;

        private CompositeAnimatorGroup presentAnimator;
        private CompositeAnimatorGroup historyAnimator;

        private void Start()
        {
            // Both tables stay hidden until Initialize has loaded the data they need.
            presentTable.gameObject.SetActive(false);
            historyTable.gameObject.SetActive(false);

            presentButton.onClick.AddListener(ShowPresent);
            historyButton.onClick.AddListener(ShowHistory);

            presentAnimator = presentTable.GetComponentInChildren<CompositeAnimatorGroup>();
            historyAnimator = historyTable.GetComponentInChildren<CompositeAnimatorGroup>();

            // Both animators are marked here, before Initialize can trigger any fade.
            presentAnimator.Mark();
            historyAnimator.Mark();

            StartCoroutine(Initialize());
        }

        /*** 
         * 表示用のデータをロードして初期状態にする
         */
        IEnumerator Initialize()
        {
            // Player data and the message group load before the first table is shown, so its rows
            // can read them.
            yield return PlayerStatus.current.LoadData();
            yield return LoadMessage(new[] { DBaccessor.MESSAGEGROUP.Defs.TalkText });
            SetInitState();
        }


        void SetInitState()
        {
            StartCoroutine(FadeInPresent());
        }

        void ShowPresent()
        {
            // The present table reloads its data every time it is shown, and only after the
            // history fade-out completes.
            historyAnimator.FadeOut().onComplete.Subscribe(_ => 
            {
                StartCoroutine(FadeInPresent());
            });
        }

        void ShowHistory()
        {
            presentAnimator.FadeOut().onComplete.Subscribe(_ =>
            {
                StartCoroutine(FadeInHistory());
            });
        }

        IEnumerator FadeInPresent()
        {
            // The other table is deactivated only here, after its fade-out has finished.
            historyTable.gameObject.SetActive(false);

            yield return presentTable.LoadData();
            presentAnimator.FadeIn(false);
        }

        IEnumerator FadeInHistory()
        {
            presentTable.gameObject.SetActive(false);

            yield return historyTable.LoadData();
            historyAnimator.FadeIn(false);
        }

        /**
         * メッセージのロード
         */
        IEnumerator LoadMessage(DBaccessor.MESSAGEGROUP.Defs[] ids)
        {
            // A null or empty list loads nothing. Groups load one after another, each awaited
            // before the next.
            if (ArrayExtentions.IsNullOrEmpty(ids))
            {
                yield break;
            }

            for (int i = 0; i < ids.Length; ++i)
            {
                DBaccessor.MESSAGEGROUP.Defs group = ids[i];
                yield return Message.MessageManager.Instance.LoadGroup(group);
            }
        }
    }
}
