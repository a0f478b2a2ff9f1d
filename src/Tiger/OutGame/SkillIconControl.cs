/*
 * Displays one card skill: assigning the skill property fills whichever widgets are assigned and
 * shows or hides the whole object. A skill with a nonzero skillId is shown in full. An empty slot
 * at index 0 becomes a placeholder with its own name and button text. Any other value, null
 * included, hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class SkillIconControl : MonoBehaviour
    {
        public Image skillIcon;
        public Text skillTitle;
        public Text skillName;
        public Text skillFlavor;
        public Text skillLevel;
        public bool largeIcon = false;

        public ButtonAdapter button;
        public LevelUpControl levelup;

        private Card.Skill _skill;

        public Card.Skill skill
        {
            get
            {
                return _skill;
            }
            set
            {
                _skill = value;
                if (_skill != null)
                {
                    if (_skill.skillId != 0u)
                    {
                        gameObject.SetActive(true);

                        if (skillIcon)
                        {
                            // largeIcon picks which of the skill's two icon ids to load.
                            ImageCache.SubscribeToImage(skillIcon, (largeIcon ? _skill.largeIcon : _skill.skillIcon));
                        }
                        if (skillTitle)
                        {
                            skillTitle.text = _skill.skillTitle;
                        }
                        if (skillName)
                        {
                            skillName.text = _skill.skillName;
                        }
                        if (skillFlavor)
                        {
                            skillFlavor.text = _skill.skillFlavor;
                        }
                        if (skillLevel)
                        {
                            // A level string appears only for active or extra skills, built from
                            // messages 8469 and 8470 with the current and maximum level. Other
                            // skills get an empty string.
                            skillLevel.text = _skill.isActiveOrExtraSkill ? MessageBuilder.GetMessage(8469u, 8470u, _skill.skillLevel, _skill.skillLevelMax) : string.Empty;
                        }
                        if (button)
                        {
                            // The level-up button is shown only for skills at index 0 to 2.
                            button.gameObject.SetActive(skill.index < 3);
                            button.text = _skill.levelUpName;
                        }
                        return;
                    }

                    // Empty slot at index 0: the icon is hidden, the name is replaced by message
                    // 17643 and the button is shown with message 13091.
                    if (_skill.index == 0)
                    {
                        gameObject.SetActive(true);
                        if (skillIcon) skillIcon.gameObject.SetActive(false);
                        if (skillTitle)
                        {
                            skillTitle.text = _skill.skillTitle;
                        }
                        if (skillName)
                        {
                            skillName.text = Message.MessageManager.Instance.GetMessage(17643);
                        }
                        if (skillFlavor)
                        {
                            skillFlavor.text = string.Empty;
                        }
                        if (skillLevel)
                        {
                            skillLevel.text = string.Empty;
                        }
                        if (button)
                        {
                            button.gameObject.SetActive(true);
                            button.text = Message.MessageManager.Instance.GetMessage(13091);
                        }
                        return;
                    }
                }
                // Reached for a null skill, or for an empty slot at any index other than 0.
                gameObject.SetActive(false);
            }
        }
    }
}
