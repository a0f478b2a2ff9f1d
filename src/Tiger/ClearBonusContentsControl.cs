/*
 * Shows one clear-bonus slot: reward icon, name, count, challenge text, medal and cleared banner.
 * All three SetInfo overloads end in the Reward one. A Challenge supplies its text, reward uid and
 * cleared flag, a uid becomes a new Reward, and a null challenge or uid 0 becomes a null reward. A
 * null reward gives the disabled look: content hidden, disable image shown, button not
 * interactable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger
{
    namespace OutGame
    {
        public class ClearBonusContentsControl : MonoBehaviour
        {
            [SerializeField]
            private ButtonAdapter _itemButton;
            public ButtonAdapter ItemButton
            {
                get
                {
                    return _itemButton;
                }
            }

            [SerializeField]
            private RewardIconControl _rewardIcon;
            public RewardIconControl RewardIcon
            {
                get
                {
                    return _rewardIcon;
                }
            }

            [SerializeField]
            private Text _itemNameLabel;

            [SerializeField]
            private Text _numLabel;

            [SerializeField]
            private Text _challengeLabel;

            [SerializeField]
            private Image _medalBaseImage;

            [SerializeField]
            private Image _medalOnImage;

            [SerializeField]
            private Image _disableImage;

            [SerializeField]
            private Image _clearTelop;

            public void SetInfo(Challenge challenge)
            {
                if (challenge == null)
                {
                    // The (Reward) cast picks which overload the null goes to; the slot shows as
                    // disabled and not cleared.
                    SetInfo((Reward)null, false);
                }
                else
                {
                    if (_challengeLabel != null)
                    {
                        _challengeLabel.text = challenge.Text;
                    }
                    // The label text is set here, and the Reward overload then shows or hides it.
                    SetInfo(challenge.RewardUid, challenge.IsCleared);
                }
            }

            public void SetInfo(uint rewardUid, bool isCleared = false)
            {
                if (rewardUid == 0)
                {
                    SetInfo((Reward)null, false);
                }
                else
                {
                    Reward reward = new Reward(rewardUid);
                    SetInfo(reward, isCleared);
                }
            }

            public void SetInfo(Reward reward, bool isCleared = false)
            {
                bool isEnable = reward != null;

                // Content is written only for a real reward; on null the old values stay but are
                // hidden below.
                if (isEnable)
                {
                    if (_rewardIcon != null)
                    {
                        _rewardIcon.Reward = reward;
                    }

                    if (_itemNameLabel != null)
                    {
                        _itemNameLabel.text = reward.Name;
                    }

                    if (_numLabel != null)
                    {
                        // Count text is message 12964 formatted with reward.Num.
                        _numLabel.text = Message.MessageManager.Instance.GetMessage(12964U, reward.Num);
                    }
                }

                // Visibility is set on both paths, so a reused slot hides stale content when
                // switched to no reward.
                if (_rewardIcon != null)
                {
                    _rewardIcon.gameObject.SetActive(isEnable);
                }

                if (_itemNameLabel != null)
                {
                    _itemNameLabel.gameObject.SetActive(isEnable);
                }

                if (_numLabel != null)
                {
                    _numLabel.gameObject.SetActive(isEnable);
                }

                if (_challengeLabel != null)
                {
                    _challengeLabel.gameObject.SetActive(isEnable);
                }

                if (_disableImage != null)
                {
                    _disableImage.gameObject.SetActive(!isEnable);
                }

                if (_itemButton != null)
                {
                    _itemButton.interactable = isEnable;
                }


                _clearTelop.gameObject.SetActive(isEnable && isCleared);

                if (_medalBaseImage != null)
                {
                    // The base image follows the cleared state (false loads 600010) and is loaded
                    // even for a disabled slot, where it is then hidden.
                    uint resId = (isCleared ? 600011U : 600010U);
                    ImageCache.SubscribeToImage(_medalBaseImage, resId);
                    _medalBaseImage.gameObject.SetActive(isEnable);
                }

                if (_medalOnImage != null)
                {
                    // The overlay follows isCleared alone; the null paths pass false, so it is off
                    // there.
                    _medalOnImage.gameObject.SetActive(isCleared);
                }
            }
        }
    }
}
