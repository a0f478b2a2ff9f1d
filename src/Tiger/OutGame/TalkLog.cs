/*
 * Shows a speaker name and reveals the body text one visible character at a time, and copies both
 * into a back log. SetText resets the reveal and counts the characters outside tags. PlayDisplay
 * either starts the timed reveal or shows everything through EndDisplay. FixedUpdate adds up time
 * while the reveal runs, and Update adds one character whenever that time reaches
 * textDisplaySpeed, rebuilding the shown prefix with tags kept whole. Open and close window
 * animations are picked by enum value from the CompositeAnimator components gathered in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    /// <summary>
    /// 会話ウィンドウ制御
    /// </summary>
    public class TalkLog : MonoBehaviour
    {
        /// <summary>
        /// ウィンドウアニメーション指定
        /// </summary>
        public enum WindowAnime
        {
            Open    = 0,
            Close   = 1,
        }

        /// <summary>
        /// Filled in Start from the CompositeAnimator components on this object. The WindowAnime
        /// value is used as the array index, so Open plays the first component and Close the
        /// second.
        /// </summary>
        private CompositeAnimator[] talkDailogAnimator;                     // ウィンドウのアニメーション
        public Text nameText;                                               // 名前表示
        public Text mainText;                                               // 本文表示
        public GameObject standByMark;                                      // 送り待ちマーク

        [SerializeField]
        [Header("Back Log")]
        public TalkBackLog talkBackLog;

        private string displayText;                                         // 表示する本文
        private int displayTextPos;                                         // 表示済みの文字数
        private int displayTextLength;                                      // 表示する文字数（タグを除く）
        /// <summary>
        /// Grows only in FixedUpdate while a reveal runs, and is reset to zero each time Update
        /// shows one more character.
        /// </summary>
        private float timeCount;                                            // 文字送りの時間経過管理
        private bool playDisplay;                                           // 文字送り中か

        // 改行した時に実行する処理
        public List<System.Action> newLineAction = new List<System.Action>();

        [SerializeField]
        [Header("Speed")]
        public float textDisplaySpeed = 0.1f;

        public void SetName(string name)
        {
            if (nameText != null)
            {
                nameText.text = name;
            }
            if (talkBackLog != null)
            {
                talkBackLog.CreateLogBlock(name);
            }
        }

        /// <summary>
        /// Resets the reveal for new text and appends that text to the back log. The reveal does
        /// not begin until PlayDisplay is called. When mainText is missing, nothing is stored or
        /// logged.
        /// </summary>
        public void SetText(string setText)
        {
            if (mainText == null)
            {
                return;
            }
            timeCount = 0.0f;
            mainText.text = string.Empty;
            displayText = setText;
            displayTextPos = 0;
            // Must come after displayText is assigned, because the count is taken from it.
            displayTextLength = GetDisplayTextLength();
            playDisplay = false;
            if (talkBackLog != null)
            {
                talkBackLog.AddLogText(setText);
            }
            if (standByMark != null)
            {
                standByMark.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing when there is no text. With batchDisplay true the timed reveal is skipped
        /// and the whole text appears at once.
        /// </summary>
        public void PlayDisplay(bool batchDisplay = false)
        {
            if (mainText == null || BasicExtentions.IsNullOrEmpty(displayText))
            {
                return;
            }
            if (batchDisplay)
            {
                // 一括表示
                EndDisplay();
            }
            else
            {
                playDisplay = true;
            }
        }

        /// <summary>
        /// Also cuts a running reveal short by showing the full text and marking every visible
        /// character as shown. The stand-by mark is turned on only here, not when Update reaches
        /// the end of the text.
        /// </summary>
        public void EndDisplay()
        {
            playDisplay = false;
            if (mainText != null && displayText != null)
            {
                mainText.text = displayText;
                displayTextPos = displayTextLength;
            }
            if (standByMark != null)
            {
                standByMark.SetActive(true);
            }
        }

        public bool IsBeingDisplayed()
        {
            return playDisplay;
        }

        public void PlayWindowOpen()
        {
            PlayWindowAnime(WindowAnime.Open);
        }

        public void PlayWindowClose()
        {
            PlayWindowAnime(WindowAnime.Close);
        }

        private void PlayWindowAnime(WindowAnime animeId)
        {
            // When there are fewer components than the enum value, the request is ignored.
            if (talkDailogAnimator != null && talkDailogAnimator.Length > (int)animeId)
            {
                talkDailogAnimator[(int)animeId].enabled = true;
                talkDailogAnimator[(int)animeId].Replay();
            }
        }

        public void SeekWindowAnime(WindowAnime animeId, float seek)
        {
            if (talkDailogAnimator != null && talkDailogAnimator.Length > (int)animeId)
            {
                talkDailogAnimator[(int)animeId].Seek = seek;
            }
        }

        /// <summary>
        /// True only when no window animator is playing. An empty array gives true.
        /// </summary>
        public bool IsEndWindowAnime()
        {
            for (int i = 0; i < talkDailogAnimator.Length; i++)
            {
                if (talkDailogAnimator[i].IsPlaying())
                {
                    return false;
                }
            }
            return true;
        }

        public void SwitchBackLogOpen()
        {
            if (talkBackLog != null)
            {
                talkBackLog.SwitchLogOpen();
            }
        }

        public bool IsActiveBackLog()
        {
            return talkBackLog != null && talkBackLog.isActiveAndEnabled;
        }

        private void Start()
        {
            if (standByMark != null)
            {
                standByMark.SetActive(false);
            }
            talkDailogAnimator = gameObject.GetComponents<CompositeAnimator>();
        }

        private void Update()
        {
            // At most one character is added per frame, so the frame rate also limits how fast
            // text appears.
            if (playDisplay == false || textDisplaySpeed > timeCount)
            {
                return;
            }
            displayTextPos++;
            timeCount = 0.0f;
            // The shown text is rebuilt from the full text at each step rather than extended, so
            // tags are never cut in half.
            mainText.text = GetNextText(displayTextPos);

            // 改行時の処理
            if (ArrayExtentions.IsNullOrEmpty<System.Action>(newLineAction) == false && mainText.text.Length > 1 && mainText.text[mainText.text.Length - 2] == '\n')
            {
                // The callbacks run when the character just before the last one of the rebuilt
                // text is a line break. Null entries are skipped.
                for (int i = 0; i < newLineAction.Count; i++)
                {
                    if (newLineAction[i] == null)
                    {
                        continue;
                    }
                    newLineAction[i].Invoke();
                }
            }
            if (displayTextPos >= displayTextLength)
            {
                playDisplay = false;
            }
        }

        private void FixedUpdate()
        {
            if (playDisplay == false)
            {
                return;
            }
            // Inside FixedUpdate, Time.deltaTime returns the fixed step. With a 0.02 s step and
            // the default speed of 0.1, one character appears every five steps.
            timeCount += Time.deltaTime;
        }

        // 指定文字数までの本文を取得する（タグは文字数に含めない）
        private string GetNextText(int displayLength)
        {
            // Tag text from '<' to '>' is copied wherever it appears and is never counted. For
            // "a<b>cd</b>" and length 2, the result is "a<b>c</b>", so the markup stays closed.
            if (BasicExtentions.IsNullOrEmpty(displayText))
            {
                return string.Empty;
            }
            string result = string.Empty;
            int count = 0;
            bool inTag = false;
            for (int i = 0; i < displayText.Length; i++)
            {
                if (displayText[i] == '<')
                {
                    inTag = true;
                }
                if (count < displayLength || inTag)
                {
                    result += displayText[i];
                    if (inTag == false)
                    {
                        count++;
                    }
                }
                if (displayText[i] == '>')
                {
                    inTag = false;
                }
            }
            return result;
        }

        // タグを除いた本文の文字数を取得する
        private int GetDisplayTextLength()
        {
            // Matches how GetNextText counts, so a full reveal ends exactly at this value. For
            // "a<b>cd</b>" the count is 3. After a '<' with no '>', none of the remaining
            // characters are counted.
            if (BasicExtentions.IsNullOrEmpty(displayText))
            {
                return 0;
            }
            int count = 0;
            bool inTag = false;
            for (int i = 0; i < displayText.Length; i++)
            {
                if (displayText[i] == '<')
                {
                    inTag = true;
                }
                if (inTag == false)
                {
                    count++;
                }
                if (displayText[i] == '>')
                {
                    inTag = false;
                }
            }
            return count;
        }
    }
}
