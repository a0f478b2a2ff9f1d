/*
 * Builds a list of per-level unlock rewards for one character and shows it in a dialog. StartSetup
 * cancels any earlier build and runs Setup as a UniRx coroutine. Setup clears the old rows, then
 * instantiates one row per level from a template under a parent object. setup becomes true only
 * when that coroutine finishes, and Open will not show the dialog before then.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tiger.OutGame
{
    public class MemberDetailBonusListControl : MonoBehaviour
    {
        /// <summary>
        /// Lowest level whose reward is listed; achieved rows run from here up to the current rank.
        /// </summary>
        private const int startLv = 2;

        public DialogControl dialogControl;

        public GameObject dataStage;

        public GameObject dataBase;

        /// <summary>
        /// Holds the rows created by SetList, and only these rows are destroyed by ListClear.
        /// </summary>
        private List<MemberDetailBonusListData> dataList = new List<MemberDetailBonusListData>();

        private bool setup = false;

        private IDisposable loadCoroutine = null;

        public void StartSetup(uint charaUid, int rank)
        {
            if(charaUid == 0 || dataStage == null || dataBase == null)
            {
                return;
            }

            setup = false;

            StopAllCoroutines();

            // Disposing the previous subscription cancels a Setup that is still running, so two
            // builds never add rows to dataList at once.
            if(loadCoroutine != null)
            {
                loadCoroutine.Dispose();
            }

            // The subscriber runs when the coroutine completes, so setup turns true only after
            // every row exists.
            loadCoroutine = Observable.FromCoroutine(_ => Setup(charaUid, rank))
                .Subscribe(_ =>
            {
                setup = true;
            }).AddTo(this);
        }

        public void Open()
        {
            if (setup && dialogControl != null)
            {
                dialogControl.Show();
            }
        }

        public bool IsOpen()
        {
            return dialogControl != null && dialogControl.isActiveAndEnabled;
        }

        private IEnumerator Setup(uint charaUid, int rank)
        {
            ListClear();

            // Yielding a frame lets Unity carry out the deferred Destroy calls before new rows are
            // instantiated.
            yield return null;

            // Pending levels come first, from rank+1 up to the maximum level: rank 5 with a
            // maximum of 10 gives rows 6 to 10. The achieved rows 2 to 5 are appended after them.
            SetList(charaUid, rank + 1);

            yield return null;

            // 達成済みのは別に表示する
            SetList(charaUid, startLv, rank, true);

            yield return null;
        }


        /// <summary>
        /// リストを生成する
        /// </summary>
        private void SetList(uint charaUid, int addStartLv, int addEndLv = 0, bool achievement = false)
        {
            if(dataStage == null || dataBase == null ||dataList == null)
            {
                return;
            }

            // 終了値が不正な場合は共通のレベルデータの最大値を参照する
            addEndLv = ((0 < addEndLv) ? addEndLv : DBaccessor.DB.Instance.CommonKeyValue.value_int(DBaccessor.COMMON_KEY_ID.MaxLv)) + 1;

            for (int i = addStartLv; i < addEndLv; ++i)
            {
                // Levels above 20 are never created, whatever the maximum level is.
                if(addEndLv < i || 20 < i)
                {
                    break;
                }

                var bonusData = Instantiate(dataBase, dataStage.transform);

                var listComponent = (bonusData != null) ? bonusData.GetComponent<MemberDetailBonusListData>() : null;

                if (listComponent != null)
                {
                    listComponent.SetData(charaUid, i, achievement);

                    bonusData.SetActive(true);

                    dataList.Add(listComponent);
                }
            }
        }

        /// <summary>
        /// 表示されているオブジェクトを破棄する
        /// </summary>
        private void ListClear()
        {
            if(dataList == null)
            {
                return;
            }

            for(int i = 0; dataList.Count > i; ++i)
            {
                Destroy(dataList[i].gameObject);
            }

            dataList.Clear();
        }
    }
}
