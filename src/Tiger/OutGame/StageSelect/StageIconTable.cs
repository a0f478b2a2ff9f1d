/*
 * Shows one chapter's stages for a chosen difficulty. It fills the chapter frame, synopsis,
 * number, title and difficulty art around a table of StageIconControl rows inherited from
 * GenericTableControl. SetChapter also records the chapter and difficulty as mode-0 info in
 * BattleMode.
 */
namespace Tiger.OutGame.StageSelect
{
    using DBaccessor;
    using Message;
    using Tiger.Common;
    using UnityEngine;
    using UnityEngine.UI;

    public class StageIconTable : GenericTableControl<StageIconControl, Stage>
    {
        // 右枠
        [Header("Chapter Right")]
        [SerializeField]
        Image _frame       = null;
        [SerializeField]
        Text  _synopsis    = null;


        // 左枠
        [Header("Chapter Left")]
        [SerializeField]
        Text  _indexMsg    = null;
        [SerializeField]
        Text  _title       = null;
        [SerializeField]
        Image _difficulty  = null;
        [SerializeField]
        Image _bg          = null;
        
        /// <summary>
        /// The last chapter given to SetChapter; StageSelectControl reads its id when a story
        /// stage's talk API call needs a chapter.
        /// </summary>
        Chapter _chapter   = null;

        public Chapter chapter { get { return _chapter; } }
        
        public void SetChapter(Chapter chapter, int difficulty)
        {
            _chapter = chapter;

            BattleMode.Instance.SetModeInfo(0u, chapter.ChapterId, difficulty);

            // Frame
            if (null != _frame)
            {
                ImageCache.SubscribeToImage(_frame, chapter.info.frame, false);
            }

            // あらすじ
            if (null != _synopsis)
            {
                _synopsis.text = chapter.Synopsis;
            }

            // 章番号
            if (null != _indexMsg)
            {
                _indexMsg.text = chapter.IndexMsg;
            }

            // 章タイトル
            if (null != _title)
            {
                _title.text = chapter.Title;
            }

            // 難易度
            if (null != _difficulty)
            {
                ImageCache.SubscribeToImage(_difficulty, DB.Instance.StageDifficultyType.Icon(difficulty), false);
            }

            if (null != _bg)
            {
                ImageCache.SubscribeToImage(_bg, DB.Instance.StageDifficultyType.StageSelectBG(difficulty), false);
            }
            
            // The stage list for this difficulty becomes the table's data before the inherited
            // SetScroll coroutine starts. StartCoroutine needs this GameObject active, so
            // SetActive(true) must come before SetChapter, as ToStory does.
            dataList = chapter.GetStageList(difficulty);

            StartCoroutine(SetScroll());
        }

        public void SetActive(bool value)
        {
            // The frame is toggled alongside the table's own GameObject.
            if (null != _frame)
            {
                _frame.gameObject.SetActive(value);
            }

            gameObject.SetActive(value);
        }
    }
}
