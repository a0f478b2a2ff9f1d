/*
 * Drives the level part of the card detail panel. SetData writes the level text, the remaining
 * experience and the bar fill. The level-up button opens the level-up scene layer through a
 * coroutine, swapping fade groups and the character's talk balloon while it is open. PlayEXPBar
 * animates the bar through several level-ups and stops when it finishes or when _playExp is
 * cleared. OnSkip and SetMode clear _playExp, which ends a running animation on its next frame.
 * SetEnable reads _card, so SetData must come first.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Message;

namespace Tiger.OutGame.CardDetail
{
    public class LevelUI : MonoBehaviour
    {
        [Header("Level")]
        public ButtonAdapter _levelUpButton;
        public Text _cardLevel;
        public Text _nextPoint;
        public Image _expBar;
        /// <summary>
        /// Both speeds are in bar-fill units per second. The fast speed is used while level-ups
        /// remain and the animation started above one level; otherwise the slow speed applies.
        /// </summary>
        public float _expSpeedFast;
        public float _expSpeedSlow;
        public CompositeAnimatorGroup _animator;
        public LevelUpControl _levelUpUI;
        public LevelUpControl _limitUpUI;
        public CompositeAnimator _levelup;
        public TouchActionCharacterControl _charaModel;
        public CharaTalkBalloon _defaultTalk;
        /// <summary>
        /// Its target graphic is shown only while PlayEXPBar is running.
        /// </summary>
        [SerializeField] private Button _skip;

        private LayerControl _levelupLayer;
        private Card _card;
        private bool _playExp;

        public void SetData(Card card)
        {
            _card = card;
            _levelUpButton.interactable = card.canLevelUp;
            _cardLevel.text = MessageManager.Instance.GetMessage(10036, card.level, card.LevelMax);
            // The remaining points are SumExp minus exp, with thousands separators, so 1234 shows
            // as 1,234. The text is empty at maximum level.
            _nextPoint.text = card.isLevelMax ? string.Empty : MessageManager.Instance.GetMessage(10037, (card.SumExp - card.exp).ToString("#,0"));
            _expBar.fillAmount = card.NextExpRatio;
        }

        private void Awake()
        {
            _levelUpButton.onClick.AddListener(OnButton);
            _levelupLayer = gameObject.AddComponent<LayerControl>();
            _levelupLayer.sceneName = "CardLevelUp_002";
            _skip.onClick.AddListener(OnSkip);
            PlayerStatus.current.cardDetailMode.Subscribe(SetMode).AddTo(this);
            // Hides the skip graphic until an animation starts.
            OnSkip();
        }

        /// <summary>
        /// モード切替
        /// </summary>
        public void SetMode(CardDetailControl.Mode mode)
        {
            if (mode == CardDetailControl.Mode.CardCheck)
            {
                _levelUpButton.gameObject.SetActive(false);
            }
            // Any mode change also stops a running bar animation.
            _playExp = false;
        }

        /// <summary>
        /// カード強化処理へ
        /// </summary>
        private void OnButton()
        {
            StartCoroutine(Levelup());
        }

        /// <summary>
        /// カード強化UI開く
        /// </summary>
        private IEnumerator Levelup()
        {
            PlayerStatus.current.cardDetailMode.Value = CardDetailControl.Mode.Detail;

            // アニメーション設定
            string outGroup = _animator.fadeOutGroup;
            string inGroup = _animator.fadeInGroup;
            _animator.fadeOutGroup = "LvUpOut";
            _animator.fadeInGroup = "LvUpIn";
            _animator.Mark();

            _animator.FadeOut();
            Deck.ClearAll();
            yield return _levelupLayer.Load<CardLevelUp.CardLevelUpControl>();
            CardLevelUp.CardLevelUpControl control = _levelupLayer.GetRootComponent<CardLevelUp.CardLevelUpControl>();
            HeaderControl.SetTitle(10117);
            HeaderControl.PushState(control.Close);
            // An existing balloon fades out before the layer's balloon replaces it. The default
            // balloon is put back after the layer closes.
            if (_charaModel.talkBalloon)
            {
                _charaModel.talkBalloon.animatorGroup.FadeOut();
            }
            _charaModel.talkBalloon = control._talk;
            control.gameObject.SetActive(true);

            yield return control.Initialize(PlayerStatus.current.targetCard);
            yield return new WaitUntil(() => !control.isOpen.Value);

            HeaderControl.SetTitle(10116);
            Deck.CommitAll();
            if (_charaModel.talkBalloon)
            {
                _charaModel.talkBalloon.animatorGroup.FadeOut();
            }
            _charaModel.talkBalloon = _defaultTalk;
            _animator.FadeIn(false).onComplete.Subscribe(_ =>
            {
                // アニメーション終了
                _animator.fadeOutGroup = outGroup;
                _animator.fadeInGroup = inGroup;
                _animator.Mark();
            });
        }

        /// <summary>
        /// ボタン類の有効化
        /// </summary>
        public void SetEnable(bool enable)
        {
            _levelUpButton.interactable = (enable && _card.canLevelUp);
        }

        /// <summary>
        /// 経験値バー表示
        /// </summary>
        public IEnumerator PlayEXPBar(float before, float after, int level)
        {
            // level is the number of level-ups still to show. Example: before 0.5, after 0.3,
            // level 1 uses the slow speed. Once the fill passes 1, level becomes 0, the fill
            // resets and the effect plays. Once it passes 0.3, level becomes -1 and the loop ends
            // with the bar at 0.3.
            _playExp = true;
            float ratio = before;
            int start = level;
            _skip.targetGraphic.gameObject.SetActive(true);

            while (level >= 0 && _playExp)
            {
                // Yields first, so each step uses the current frame's deltaTime.
                yield return null;

                // 経験値バーをずらしていく
                ratio += Time.deltaTime * ((level > 0 && start > 1) ? _expSpeedFast : _expSpeedSlow);
                _expBar.fillAmount = ratio;

                // ずらして、満タンになったらレベル＋１足して、レベルアップエフェクトを出していく
                float threshold = (level > 0) ? 1 : after;
                if (ratio > threshold)
                {
                    level--;
                    ratio = 0;

                    // No effect plays for the final partial bar, when level falls to -1.
                    if (level >= 0)
                    {
                        _levelup.Replay();
                    }
                }
            }

            // 最終的な経験値補正
            _expBar.fillAmount = after;
        }

        /// <summary>
        /// スキップ
        /// </summary>
        private void OnSkip()
        {
            _playExp = false;
            _skip.targetGraphic.gameObject.SetActive(false);
        }
    }
}
