/*
 * Shows one dropped reward: a box image chosen by drop type, plus a reward icon whose button
 * reports the reward to a handler. Show fades out the box effect and fades in the item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class ResultItemIconControl : DuplicatableContent
    {
        [SerializeField]
        RewardIconControl _rewardIcon;

        [SerializeField]
        Image _boxImage;

        [SerializeField]
        CompositeAnimatorGroup _effectAnimator;

        [SerializeField]
        CompositeAnimatorGroup _itemAnimator;

        Action<Reward> _onIconEvent;

        public void SetInfo(uint type, Reward reward)
        {
            // The listener reads the reward and the handler only when clicked, so SetOnIconEvent
            // may be called before or after SetInfo.
            ImageCache.SubscribeToImage(_boxImage, DBaccessor.DB.Instance.BattleDropType.iconForResult(type), false);
            _rewardIcon.Reward = reward;
            if (_rewardIcon.Button != null)
            {
                _rewardIcon.Button.onClick.AddListener(OnIcon);
            }
        }

        public void SetOnIconEvent(Action<Reward> action)
        {
            _onIconEvent = action;
        }

        public void SetIconInteractable(bool isActive)
        {
            if (_rewardIcon.Button != null)
            {
                _rewardIcon.Button.interactable = isActive;
            }
        }

        public void Show()
        {
            HideBoxImage();
            OpenReward();
        }

        /// <summary>
        /// 宝箱が開く用エフェクト。発光
        /// </summary>
        private void HideBoxImage()
        {
            _effectAnimator.FadeOut();
        }

        /// <summary>
        /// 宝箱が開き中からニョッキリ出てくるやつ
        /// </summary>
        private void OpenReward()
        {
            _itemAnimator.FadeIn(false);
        }

        /// <summary>
        /// A click does nothing while no handler is set.
        /// </summary>
        void OnIcon()
        {
            if (_onIconEvent != null)
            {
                _onIconEvent(_rewardIcon.Reward);
            }
        }
    }
}
