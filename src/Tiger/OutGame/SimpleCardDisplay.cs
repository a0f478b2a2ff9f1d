/*
 * Shows a card's details in a panel that can switch between a 2D card image and a 3D character
 * model. SetCardData builds a new Card from the given one, applies optional level overrides to it,
 * and fills names, icons, limit-break markers, status texts and skill icons from it. Open and
 * Close run fade animations on one CompositeAnimatorGroup through a single tracked coroutine, so a
 * new animation cancels the one in progress. Buttons wired in Start switch the status page and the
 * 2D/3D view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Tiger.OutGame;
using System.Collections;
using System;

namespace Tiger.OutGame
{
    public class SimpleCardDisplay : MonoBehaviour
    {
        public CharacterControl cardModel;

        [SerializeField, Space]
        private CompositeAnimatorGroup animatorGroup;
        [SerializeField]
        private CardImageControl cardDetail;
        [SerializeField]
        private Text levelText;
        [SerializeField]
        private Image attributeIcon;
        [SerializeField]
        private CardRoleControl roleName;
        [SerializeField]
        private GameObject[] limitBreakBase;
        [SerializeField]
        private GameObject[] limitBreakIcon;
        [SerializeField]
        private CardDetail.StatusUI statusText1;
        [SerializeField]
        private CardDetail.StatusUI statusText2;
        [SerializeField]
        private CardDetail.StatusUI statusText3;
        [SerializeField]
        private ButtonAdapter statusChangeButton;
        [SerializeField]
        private Image schoolIcon;
        [SerializeField]
        private Text schoolName;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private SkillIconControl skillBase;
        [SerializeField]
        private Transform skillStage;
        [SerializeField]
        private ButtonAdapter modelButton;


        private bool card3DDisplay = false;
        private bool changeStatus = false;

        private Card targetaCard = null;
        private Card displyCardData = null;

        private Coroutine animationCoroutine;
        private List<SkillIconControl> skillObjList = new List<SkillIconControl>();

        public void SetCardData(Card setCard, bool setModel = true, int setLevel = 0, int setlimitLevel = 0)
        {
            // A null card returns here and leaves the current display as it is.
            if (setCard == null) { return; }
            targetaCard = setCard;

            // level and limit_level overrides are set on this new Card object, not on the argument
            // kept in targetaCard.
            displyCardData = new Card(targetaCard);

            // Zero or negative overrides keep the card's own values. For example,
            // SetCardData(card, true, 0, 3) keeps the level but shows limit level 3.
            if (setLevel > 0) { displyCardData.level = setLevel; }
            if (setlimitLevel > 0) { displyCardData.limit_level = setlimitLevel; }

            if (cardDetail != null) { cardDetail.card = displyCardData; }
            if (nameText != null) { nameText.text = displyCardData.CardName; }
            if (schoolIcon != null) { ImageCache.SubscribeToImage(schoolIcon, displyCardData.SchoolIcon); }
            if (schoolName != null) { schoolName.text = displyCardData.SchoolName; }
            if (levelText != null) { levelText.text = Message.MessageManager.Instance.GetMessage(10021, displyCardData.level); }
            if (attributeIcon != null) { ImageCache.SubscribeToImage(attributeIcon, displyCardData.AttributeIcon); }
            if (roleName != null) { roleName.Set(displyCardData.Role); }
            if (limitBreakBase != null)
            {
                // Markers read limitMax and displayLimitLevel from setCard, not from the new Card,
                // so setlimitLevel does not change them. With limitMax 3 and five bases, bases 0–2
                // are shown and 3–4 hidden.
                for (var i = 0; i < limitBreakBase.Length; i++)
                {
                    limitBreakBase[i].SetActive(i < setCard.limitMax);
                }
            }
            if (limitBreakIcon != null)
            {
                for (var i = 0; i < limitBreakIcon.Length; i++)
                {
                    limitBreakIcon[i].SetActive(i < setCard.displayLimitLevel);
                }
            }
            // Always returns to the HP/Attack/Defence page and resets the status toggle.
            SetBaseStatus();
            SetupSkill(displyCardData);
            // With setModel false the 3D model keeps its previous data; SetModel can load a
            // character into it directly.
            if (cardModel != null && setModel)
            {
                cardModel.SetCardData(displyCardData);
            }

            if (modelButton != null)
            {
                // The 2D/3D switch button is shown only for cards with Rarity above 1.
                modelButton.gameObject.SetActive(targetaCard.Rarity > 1);
            }
        }

        public void SetModel(uint charaId, uint cosBodyId = 0u, uint cosHairId = 0u)
        {
            if (cardModel == null) { return; }
            cardModel.SetCharacter(charaId, cosBodyId, cosHairId);
        }

        public void Open()
        {
            gameObject.SetActive(true);
            // The object is activated first because PlayAnimatorGroup does nothing while the
            // component is inactive. The view is then reset to 2D.
            PlayAnimatorGroup(((animation) =>
            {
                animation.FadeIn(false);
            }));
            SetCard3DDisplay(false);
        }

        public void Close()
        {
            // Deactivation waits for the fade-out to finish through endAction, while the 3D model
            // is hidden at once. If the component is already inactive, no animation starts and
            // endAction never runs.
            PlayAnimatorGroup(((animation) =>
            {
                animation.FadeOut();
            }), () =>
            {
                gameObject.SetActive(false);
            });
            if (cardModel != null)
            {
                cardModel.gameObject.SetActive(false);
            }
        }

        public bool IsAnimation()
        {
            // True from StartCoroutine until PlayAnimatorGroupList clears the field at its end.
            return animationCoroutine != null;
        }

        void Start()
        {
            if (statusChangeButton)
            {
                statusChangeButton.onClick.AddListener(SwitchStatusText);
            }

            if(modelButton)
            {
                modelButton.onClick.AddListener(SwitchCard3DDisplay);
            }
        }

        delegate void AnimationFunc(CompositeAnimatorGroup target);

        private void SetupSkill(Card targetCard)
        {
            if (targetCard == null || skillBase == null || skillStage == null) { return; }
            if (skillObjList == null)
            {
                skillObjList = new List<SkillIconControl>();
            }
            // Icons from the previous card are destroyed first, so repeated calls do not pile up.
            // Entries already destroyed elsewhere compare equal to null and are skipped.
            if (skillObjList.Count > 0)
            {
                for (var i = 0; i < skillObjList.Count; i++)
                {
                    if (skillObjList[i] == null) { continue; }
                    Destroy(skillObjList[i].gameObject);
                }
                skillObjList.Clear();
            }

            if (targetCard.skill == null || targetCard.skill.Length == 0) { return; }

            for (var i = 0; i < targetCard.skill.Length; i++)
            {
                if (targetCard.skill[i] == null) { continue; }
                // One clone of the skillBase template is made under skillStage for each non-null
                // skill. Assigning .skill runs SkillIconControl's setter, which may hide the clone
                // for an empty skill.
                var newSkill = Instantiate(skillBase, skillStage);
                newSkill.skill = targetCard.skill[i];
                skillObjList.Add(newSkill);
            }
        }

        private void PlayAnimatorGroup(AnimationFunc animationFunc, Action endAction = null)
        {
            if (!isActiveAndEnabled) { return; }

            // Only one animation runs at a time. The previous coroutine is stopped and its
            // endAction is dropped, so Open straight after Close keeps the object active.
            if (animationCoroutine != null)
            {
                StopCoroutine(animationCoroutine);
                animationCoroutine = null;
            }
            animationCoroutine = StartCoroutine(PlayAnimatorGroupList(animationFunc, endAction));
        }

        IEnumerator PlayAnimatorGroupList(AnimationFunc animationFunc, Action endAction)
        {
            if (animatorGroup == null || animationFunc == null) { yield break; }
            // The animation is started synchronously inside StartCoroutine, and isPlaying is then
            // polled once per frame.
            animationFunc(animatorGroup);

            while (animatorGroup.isPlaying.Value)
            {
                yield return null;
            }

            // Cleared before endAction runs, so IsAnimation already reports false inside it.
            animationCoroutine = null;
            if (endAction != null)
            {
                endAction();
            }
        }

        private void SwitchCard3DDisplay()
        {
            SetCard3DDisplay(!card3DDisplay);
        }

        private void SetCard3DDisplay(bool setDisplay)
        {
            card3DDisplay = setDisplay;
            if (cardDetail != null) { cardDetail.gameObject.SetActive(!card3DDisplay); }
            if (cardModel != null) { cardModel.gameObject.SetActive(card3DDisplay); }

            if (modelButton)
            {
                // The label uses message 10095 while in 3D mode and 10096 in 2D mode.
                modelButton.buttonLabel.text = Message.MessageManager.Instance.GetMessage(card3DDisplay ? 10095u : 10096u);
            }
        }

        private void SwitchStatusText()
        {
            if (displyCardData == null) { return; }
            changeStatus = !changeStatus;
            // The other page shows Reload and Critical in the first two slots and hides the third.
            // Switching back calls SetBaseStatus, which shows all three again.
            if (changeStatus)
            {
                SetStatusText(statusText1, GetMessage(10018), displyCardData.Reload);
                SetStatusText(statusText2, GetMessage(10019), displyCardData.Critical);
                if (statusText3 != null) { statusText3.gameObject.SetActive(false); }
            }
            else
            {
                SetBaseStatus();
            }
        }

        private void SetBaseStatus()
        {
            if (displyCardData == null) { return; }
            changeStatus = false;
            SetStatusText(statusText1, GetMessage(10015), displyCardData.HP);
            SetStatusText(statusText2, GetMessage(10016), displyCardData.Attack);
            SetStatusText(statusText3, GetMessage(10017), displyCardData.Defence);
        }

        private void SetStatusText(CardDetail.StatusUI target, string title, int num)
        {
            if (target == null) { return; }
            // Activating here undoes the hiding of statusText3 by the Reload/Critical page.
            target.gameObject.SetActive(true);
            target.title.text = title;
            target.number.text = num.ToString();
        }

        private string GetMessage(uint id)
        {
            // Id 0 yields null without a lookup.
            if (id == 0u) { return null; }
            return Message.MessageManager.Instance.GetMessage(id);
        }
    }
}
