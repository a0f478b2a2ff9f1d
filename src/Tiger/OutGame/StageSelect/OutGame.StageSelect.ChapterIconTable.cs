/*
 * Runs the chapter picker as one coroutine. OpenTable loads player data, fills the table with the
 * record's chapters, scrolls to the requested chapter, fades in and plays unlock effects for newly
 * unlocked chapters. It then waits until a chapter is picked or back is pressed, and fades out.
 * The caller reads select afterwards; it stays null when the player backs out. The difficulty
 * toggle, icon resets and selection checks all read _difficulty, so lock checks and icon display
 * use the same difficulty.
 */
using DBaccessor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.StageSelect
{
    public class ChapterIconTable : GenericTableControl<ChapterIconControl, Chapter>
    {
        [SerializeField] private ButtonAdapter _switchDifficulty = default;
        [SerializeField] private ButtonAdapter _back = default;
        [SerializeField] private Text _title = default;
        [SerializeField] private CompositeAnimatorGroup _animator = default;

        public int _difficulty = 0;
        [SerializeField] private float _scrollSpeed = 1f;

        public Chapter select;
        private bool _isEnd = false;

        private void Start()
        {
            _switchDifficulty.onClick.AddListener(OnSwitch);
            _back.onClick.AddListener(OnBack);

            onSelect.AddListener(OnSelectChapter);
            onIconReset.AddListener(OnIconReset);
        }

        public IEnumerator OpenTable(uint chapter_id, int difficulty)
        {
            // Back stays disabled until loading and unlock effects finish; the pushed state's
            // callback sets _isEnd, which ends the wait further down.
            HeaderControl.SetEnableOnBack(false);
            HeaderControl.PushState(() => { _isEnd = true; });

            gameObject.SetActive(true);
            select = null;
            _isEnd = false;

            yield return PlayerStatus.current.LoadData();

            if (_title != null)
            {
                _title.text = Message.MessageManager.Instance.GetMessage(10387);
            }

            dataList = StageSelectRecord.current.ChapterList;
            pageSize = dataList.Count;

            int index = dataList.FindIndex((Chapter a) => { return a.ChapterId == chapter_id; });
            // Scroll position for the requested chapter: with 5 chapters and the chapter at index
            // 2, the ratio is 2 / 4 = 0.5.
            float ratio = ((float)index) / (dataList.Count - 1);
            yield return SetScroll(ratio);
            Refresh();

            yield return null;

            _difficulty = difficulty;
            SetDifficulty(_difficulty);

            _animator.FadeIn(false);
            yield return new WaitUntil(() => { return !_animator.isPlaying.Value; });

            int size = dataList.Count;
            for (int i = 0; i < size; i++)
            {
                var chapter = dataList[i];
                // The chapter is marked before its effect plays, so later openings skip it as long
                // as IsUnlockEffect reports that mark.
                if (chapter.IsLock(_difficulty) == false && chapter.IsUnlockEffect() == false)
                {
                    chapter.SetUnlockEffect();
                    yield return UnlockEffect(i);
                }
            }

            HeaderControl.SetEnableOnBack(true);
            yield return new WaitUntil(() => { return _isEnd; });

            _animator.FadeOut();
            yield return new WaitUntil(() => { return !_animator.isPlaying.Value; });
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Cycles between difficulties 0 and 1: 0 becomes 1, and 1 becomes 2, which wraps back to
        /// 0.
        /// </summary>
        private void OnSwitch()
        {
            _difficulty++;
            if (_difficulty >= 2)
            {
                _difficulty = 0;
            }
            SetDifficulty(_difficulty);
        }

        private void SetDifficulty(int difficulty)
        {
            _switchDifficulty.text = Message.MessageManager.Instance.GetMessage(DB.Instance.StageDifficultyType.StageDifficultyNameID(difficulty));
            iconList.ForEach((ChapterIconControl icon) => { icon.SetDifficulty(difficulty); });
        }

        /// <summary>
        /// Reapplies the current difficulty to an icon the table resets, so reused icons match the
        /// toggle.
        /// </summary>
        private void OnIconReset(ChapterIconControl icon)
        {
            icon.SetDifficulty(_difficulty);
        }

        private void OnSelectChapter(ChapterIconControl icon)
        {
            if (icon.Data == null)
            {
                return;
            }

            // A chapter locked at the current difficulty ignores the tap, and the table stays
            // open.
            if (icon.Data.IsLock(_difficulty))
            {
                return;
            }

            // Pops the state pushed in OpenTable before ending, as OnBack does, so the header
            // stack is left as it was before opening.
            HeaderControl.PopState();
            select = icon.Data;
            _isEnd = true;
        }

        private void OnBack()
        {
            HeaderControl.PopState();
            _isEnd = true;
        }

        private IEnumerator UnlockEffect(int index)
        {
            if (index < 0 || index >= iconList.Count)
            {
                yield break;
            }

            // Scrolls forward toward the icon at _scrollSpeed ratio units per second; with 11
            // icons and index 5, dest is 0.5. If the view is already past dest, the loop is
            // skipped and SetRatio snaps back to it.
            var dest = ((float)index) / (iconList.Count - 1);
            var ratio = GetRatio();

            while (ratio < dest)
            {
                ratio += Time.deltaTime * _scrollSpeed;
                SetRatio(ratio);
                yield return null;
            }

            SetRatio(dest);
            yield return iconList[index].UnlockEffect();
        }
    }
}
