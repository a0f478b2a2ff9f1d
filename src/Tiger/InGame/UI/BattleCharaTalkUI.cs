/*
 * Drives one speech slot: a portrait sprite fetched by resource uid from BattleFixUI's loader, a
 * text line, and optional fade animations through a CompositeAnimatorGroup. SetDisp fades the slot
 * in or out, or switches the GameObject directly when forced or when no animator group is
 * assigned. Once the slot is marked hidden, Update deactivates the GameObject after the animator
 * group stops playing, so a fade-out finishes before the object turns off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    /// <summary>
    /// 戦闘中ボイス用のUI
    /// </summary>
    public class BattleCharaTalkUI : MonoBehaviour
    {
        [SerializeField]
        private Image                                           _charaImage             = null;
        [SerializeField]
        private Text                                            _talkText               = null;
        [SerializeField]
        private Tiger.OutGame.CompositeAnimatorGroup            _animatorGroup         = null;

        /// <summary>
        /// The resource uid last given to SetCharaImage, compared by IsSameChara.
        /// </summary>
        private uint                                            _charaUid               = 0;

        private bool                                            _isDisp                 = false;

        public uint                       charaUid { get { return _charaUid; } }



        /// <summary>
        /// キャラ再表示防止用に
        /// </summary>
        private void Update()
        {
            // Update runs only while the object is active, so this deactivates a hidden slot once
            // its fade-out has stopped.
            if (!_isDisp) {
                if (null != _animatorGroup)
                {
                    if (!_animatorGroup.isPlaying.Value)
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// 入ってきたキャラクター情報が処理中か確認
        /// </summary>
        /// <returns><c>true</c> if is same chara the specified uid; otherwise, <c>false</c>.</returns>
        /// <param name="uid">UID.</param>
        public bool IsSameChara(uint uid)
        {
            return uid == _charaUid;
        }

        /// <summary>
        /// キャラクターの立ち絵を登録
        /// </summary>
        /// <param name="resourceUid">Resource uid.</param>
        public void SetCharaImage(uint resourceUid)
        {
            Sprite sprite = BattleFixUI.Instance.fixUiResourceLoader.GetSpriteFromResourceUid(resourceUid);
            // The uid is stored even if the loader returns no sprite for it.
            _charaUid = resourceUid;
            _charaImage.sprite = sprite;
        }

        /// <summary>
        /// テキストの登録
        /// </summary>
        /// <param name="text">Text.</param>
        public void SetTalkText(string text)
        {
            _talkText.text = text;
        }

        /// <summary>
        /// UIの表示非表示
        /// </summary>
        /// <param name="isDisp">If set to <c>true</c> is disp.</param>
        public void SetDisp(bool isDisp, bool isForce, int index = -1)
        {
            _isDisp = isDisp;

            if (isDisp)
            {
                // A fade-in leaves activation to the animator group; only a forced show or a
                // missing group calls SetActive here.
                if (null != _animatorGroup && !isForce) {
                    _animatorGroup.FadeIn();
                } else
                {
                    gameObject.SetActive(isDisp);
                }

                // -1 leaves the hierarchy order unchanged; the controller passes the line index
                // here.
                if (index != -1)
                {
                    transform.SetSiblingIndex(index);
                }
            }
            else {
                if (null != _animatorGroup && !isForce)
                {
                    _animatorGroup.FadeOut();
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
