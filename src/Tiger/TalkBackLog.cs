/*
 * Keeps a scrolling back-log of dialogue: each CreateLogBlock call clones a hidden template under
 * the scroll content and makes it the current block, and AddLogText appends lines to that block's
 * text. SwitchLogOpen shows or hides the log panel, and while it is shown it registers OnBack with
 * HeaderControl so a back action closes it. Disabling or destroying the panel unregisters OnBack.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger
{
    namespace OutGame
    {
        public class TalkBackLog : MonoBehaviour
        {
            public GameObject scrollContent;
            public GameObject logTempBase;
            public ScrollRect scrollRect;

            private GameObject logBlock;
            private Text nameText;
            private Text mainText;

            /// <summary>
            /// キャラネーム作成
            /// </summary>
            public void CreateLogBlock(string setName)
            {
                if (scrollContent == null || logTempBase == null)
                {
                    return;
                }
                // Each call replaces the current block, so later AddLogText calls write only to
                // the newest entry, while earlier blocks stay in the scroll list.
                logBlock = Instantiate(logTempBase, scrollContent.transform) as GameObject;
                if (logBlock != null)
                {
                    // This is needed because Start deactivates the template, and the clones copy
                    // its inactive state.
                    logBlock.SetActive(true);
                    nameText = GetTextComponent(logBlock, "Name");
                    mainText = GetTextComponent(logBlock, "Serif");
                    nameText.text = setName;
                    mainText.text = string.Empty;
                }
            }

            public void AddLogText(string addText)
            {
                if (mainText == null)
                {
                    return;
                }
                // Each added line ends with a newline, so calls with "a" and then "b" give
                // "a\nb\n".
                mainText.text += addText + "\n";
            }


            public void SwitchLogOpen()
            {
                this.gameObject.SetActive(!this.gameObject.activeSelf);
                if (scrollRect != null)
                {
                    // A normalized position of zero scrolls the view to the bottom-left end of the
                    // content each time the panel is toggled.
                    scrollRect.normalizedPosition = Vector2.zero;
                }
                if (this.gameObject.activeSelf)
                {
                    HeaderControl.PushState(OnBack);
                }
            }

            private void OnBack()
            {
                SwitchLogOpen();
            }

            private void Start()
            {
                if (logTempBase != null)
                {
                    logTempBase.SetActive(false);
                }
            }

            private void OnDisable()
            {
                HeaderControl.RemoveState(OnBack);
            }

            private void OnDestroy()
            {
                HeaderControl.RemoveState(OnBack);
            }

            private Text GetTextComponent(GameObject targetObject, string targetStr)
            {
                Transform textObject = (targetObject != null) ? targetObject.transform.Find(targetStr) : null;
                GameObject gameObject = (textObject != null) ? textObject.gameObject : null;
                // Returns null if the object, the named child or its Text component is missing.
                return (gameObject != null) ? gameObject.GetComponent<Text>() : null;
            }
        }
    }
}
