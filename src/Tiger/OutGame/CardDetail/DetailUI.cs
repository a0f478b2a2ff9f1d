/*
 * Shows one card's detail panel. Assigning the card property fills the title and level sub-panels,
 * the attribute icon, the role name and outline colour, the limit-break pips, a two-page stat
 * table and one icon per eligible skill slot. The limit-break, evolution, skill and luck buttons
 * each start a coroutine that forces cardDetailMode to Detail, swaps the shared animator's fade
 * groups, fades this panel out, loads its own scene layer, waits until that layer closes, then
 * fades back in and restores the groups. SetBeforeCard stores a snapshot so the level, stat and
 * skill rows can show differences. It reads _card, so the card must be assigned first.
 */
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Message;

namespace Tiger.OutGame.CardDetail
{
    public class DetailUI : MonoBehaviour
    {
        [Header("Title")]
        public TitleUI _title;

        [Header("Level")]
        public LevelUI _level;

        [Header("Status")]
        public ButtonAdapter _limitBreakButton;
        public ButtonAdapter _evolutionButton;
        public Image _attributeTypeIcon;
        public Text _roleTypeName;
        public CircleOutline _roleOutline;
        /// <summary>
        /// SetStatusMode writes indexes 0 to 2 directly, so this array needs at least three rows.
        /// </summary>
        public StatusUI[] _status;
        public ButtonAdapter _statusMode;
        /// <summary>
        /// The card setter loops over this array's length and indexes _limitBreakIcon with the same
        /// index, so the icon array must be at least as long as this one.
        /// </summary>
        public GameObject[] _limitBreakBase;
        public GameObject[] _limitBreakIcon;
        public CompositeAnimatorGroup _animator;

        /// <summary>
        /// Each upgrade flow keeps its own LayerControl, added in Awake. LimitBreak and Evolution
        /// both use _limitUpLayer.
        /// </summary>
        private LayerControl _limitUpLayer;
        private LayerControl _skillUpLayer;
        private LayerControl _luckUpLayer;
        /// <summary>
        /// Current stat page. The card setter redraws with this stored value instead of resetting
        /// it, so the page survives a change of card.
        /// </summary>
        private StatusMode _mode;

        /// <summary>
        /// Max is not a page. OnStatusMode wraps back to the first page when the next value reaches
        /// it.
        /// </summary>
        public enum StatusMode
        {
            HP_ATK_DEF,
            SPD_CRT,
            Max
        }

        [Header("Skill")]
        public SkillIconControl _skillIconBase;
        /// <summary>
        /// Holds the clones of _skillIconBase for the current card. The card setter destroys and
        /// rebuilds it on each assignment, and SetBeforeCard walks it.
        /// </summary>
        private List<SkillIconControl> _skillIconList = new List<SkillIconControl>();

        private Card _card;
        /// <summary>
        /// The snapshot given to SetBeforeCard. While it is null, the stat difference markers are
        /// not written.
        /// </summary>
        private Card _before;
        public Card card
        {
            get { return _card; }
            // A null card hides the panel and returns. A card whose card_id is 0 leaves the panel
            // active but skips all redrawing, so whatever the previous card drew stays on screen.
            set
            {
                _card = value;
                gameObject.SetActive(_card != null);
                if (_card == null || _card.card_id == 0)
                {
                    return;
                }

                _title.SetData(_card);
                _level.SetData(_card);
                ImageCache.SubscribeToImage(_attributeTypeIcon, _card.AttributeIcon);
                _roleTypeName.text = MessageManager.Instance.GetMessage(DBaccessor.DB.Instance.CardRoleDef.get_name(_card.Role));
                // The outline colour comes from the role table as an HTML colour string. If it
                // does not parse, the outline keeps its previous colour.
                string htmlColor = DBaccessor.DB.Instance.CardRoleDef.get_outlineColor(_card.Role);
                Color color;
                if (ColorUtility.TryParseHtmlString(htmlColor, out color))
                {
                    _roleOutline.EffectColor = color;
                    // Turning the component off and on runs its disable and enable handlers again,
                    // so the new colour takes effect.
                    _roleOutline.enabled = false;
                    _roleOutline.enabled = true;
                }

                // Buttons are enabled in every mode except CardCheck. SetEnable reads _card, so it
                // has to run after _card is assigned.
                SetEnable(!(PlayerStatus.current.cardDetailMode.Value == CardDetailControl.Mode.CardCheck));
                // Redraws the stat rows on the page that was already showing, using the new card's
                // values.
                SetStatusMode(_mode);

                // Bases show up to limitMax and filled icons up to displayLimitLevel. For example,
                // with five slots, limitMax 4 and displayLimitLevel 2, four bases and two icons
                // are shown.
                for (int i = 0; i < _limitBreakBase.Length; i++)
                {
                    _limitBreakBase[i].SetActive(i < _card.limitMax);
                    _limitBreakIcon[i].SetActive(i < _card.displayLimitLevel);
                }

                // スキルアイコンの生成
                _skillIconList.ForEach(a => Destroy(a.gameObject));
                // A new list replaces the one whose clones were just destroyed. The inactive
                // template is never in the list, so it survives for the next clone.
                _skillIconList = new List<SkillIconControl>();
                for (int i = 0; i < _card.skill.Length; i++)
                {
                    // Slot index 0 is kept even when its skillId is 0, because OnSkillUp sends
                    // that index to the luck flow rather than the skill level flow.
                    Card.Skill skill = _card.skill[i];
                    if (skill.skillId != 0 || skill.index == 0) // スキルを持っているか、スキルインデックス指定のもののみ生成
                    {
                        // Clones are parented beside the template, so they land in the same
                        // layout. The template is hidden in Awake, so each clone has to be
                        // activated.
                        GameObject iconObject = Instantiate(_skillIconBase.gameObject, _skillIconBase.transform.parent);
                        iconObject.SetActive(true);
                        SkillIconControl skillIcon = iconObject.GetComponent<SkillIconControl>();
                        skillIcon.skill = skill;
                        // The listener captures skillIcon and reads its skill when clicked, so it
                        // uses whichever skill the icon holds at that moment.
                        skillIcon.button.onClick.AddListener(() =>
                        {
                            OnSkillUp(skillIcon.skill);
                        });
                        _skillIconList.Add(skillIcon);

                        if (skill.index == 0)
                        {
                            // The luck slot stays clickable while either its skill level or the
                            // card's luck is below its maximum. For example, level 5 of 5 with
                            // luck 2 of 10 is still clickable, and its text switches to message
                            // 13091.
                            skillIcon.button.interactable = (skill.skillLevel < skill.skillLevelMax) || (_card.luck < _card.LuckMax);
                            if (skill.skillLevel >= skill.skillLevelMax)
                            {
                                skillIcon.button.text = MessageManager.Instance.GetMessage(13091);
                            }
                        }
                        else
                        {
                            skillIcon.button.interactable = skillIcon.skill.skillLevel < skillIcon.skill.skillLevelMax;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets up listeners and the three scene layers once. SetMode then runs on each
        /// cardDetailMode change, and AddTo ties that subscription to this component's lifetime.
        /// </summary>
        void Awake()
        {
            // Only the clones made in the card setter are meant to be seen.
            _skillIconBase.gameObject.SetActive(false);
            _statusMode.onClick.AddListener(OnStatusMode);
            PlayerStatus.current.cardDetailMode.Subscribe(SetMode).AddTo(this);

            _limitUpLayer = gameObject.AddComponent<LayerControl>();
            _limitUpLayer.sceneName = "CardLimitUp_002";
            _skillUpLayer = gameObject.AddComponent<LayerControl>();
            _skillUpLayer.sceneName = "CardSkillUp_002";
            _luckUpLayer = gameObject.AddComponent<LayerControl>();
            _luckUpLayer.sceneName = "CardLuckUp_002";

            _limitBreakButton.onClick.AddListener(() => StartCoroutine(LimitBreak()));
            _evolutionButton.onClick.AddListener(() => StartCoroutine(Evolution()));
        }

        /// <summary>
        /// モード切替
        /// </summary>
        public void SetMode(CardDetailControl.Mode mode)
        {
            // CardCheck hides the limit-break, evolution and template skill buttons. Every other
            // mode shows them.
            bool enable = mode != CardDetailControl.Mode.CardCheck;
            _limitBreakButton.gameObject.SetActive(enable);
            _evolutionButton.gameObject.SetActive(enable);
            _skillIconBase.button.gameObject.SetActive(enable);

            if (_card != null)
            {
                SetEnable(enable);
                // Passing the current card as its own before-card makes every difference zero. For
                // example, level 30 against 30 gives 0, which clears markers left by an earlier
                // upgrade.
                SetBeforeCard(_card);
            }
        }

        /// <summary>
        /// あらかじめ更新する様の強化前データを入力
        /// </summary>
        public void SetBeforeCard(Card before)
        {
            // _card must already be set, because every difference below subtracts from it.
            _before = before;

            // レベル差分表示
            int level = _card.level - before.level;
            // The value is positive when the current card is ahead. For example, level 30 now and
            // 25 before gives 5.
            _level._levelUpUI.number = level;
            int limit = _card.LevelMax - before.LevelMax;
            _level._limitUpUI.number = limit;

            // Redraws the stat page so its difference markers use the new _before.
            SetStatusMode(_mode);

            // スキルレベル差分表示
            foreach (SkillIconControl skillIcon in _skillIconList)
            {
                Card.Skill skill = skillIcon.skill;
                int index = skill.index;
                // Uses the same clickability rule as the card setter, so both stay in step after
                // an upgrade.
                if (index == 0)
                {
                    skillIcon.button.interactable = (skill.skillLevel < skill.skillLevelMax) || (_card.luck < _card.LuckMax);
                }
                else
                {
                    skillIcon.button.interactable = skill.skillLevel < skill.skillLevelMax;
                }

                // A negative index gets no difference marker. Any other index looks up the same
                // slot in the before card, so that card needs at least index + 1 skills.
                if (index < 0)
                {
                    continue;
                }
                Card.Skill beforeSkill = _before.skill[index];
                skillIcon.levelup.number = skill.skillLevel - beforeSkill.skillLevel;
            }
        }

        /// <summary>
        /// ステータス表示の切り替え
        /// </summary>
        private void OnStatusMode()
        {
            // Alternates between the two pages. From SPD_CRT the next value equals Max, which
            // wraps to HP_ATK_DEF.
            SetStatusMode((_mode + 1) == StatusMode.Max ? 0 : _mode + 1);
        }

        /// <summary>
        /// ステータス表示モードの変更
        /// </summary>
        private void SetStatusMode(StatusMode mode)
        {
            // _card must be non-null. The value is stored before drawing, so OnStatusMode advances
            // from the page just shown.
            _mode = mode;
            switch (_mode)
            {
                default:
                case StatusMode.HP_ATK_DEF:
                    _status[0].title.text = MessageManager.Instance.GetMessage(10015);
                    _status[0].number.text = _card.HP.ToString();
                    _status[0].gameObject.SetActive(true);
                    _status[1].title.text = MessageManager.Instance.GetMessage(10016);
                    _status[1].number.text = _card.Attack.ToString();
                    _status[1].gameObject.SetActive(true);
                    _status[2].title.text = MessageManager.Instance.GetMessage(10017);
                    _status[2].number.text = _card.Defence.ToString();
                    _status[2].gameObject.SetActive(true);

                    // Without a before card, the markers keep whatever numbers they last held.
                    if (_before != null)
                    {
                        _status[0].levelUp.number = _card.HP - _before.HP;
                        _status[1].levelUp.number = _card.Attack - _before.Attack;
                        _status[2].levelUp.number = _card.Defence - _before.Defence;
                    }
                    break;

                case StatusMode.SPD_CRT:
                    _status[0].title.text = MessageManager.Instance.GetMessage(10018);
                    _status[0].number.text = _card.Reload.ToString();
                    _status[0].gameObject.SetActive(true);
                    _status[1].title.text = MessageManager.Instance.GetMessage(10019);
                    _status[1].number.text = _card.Critical.ToString();
                    _status[1].gameObject.SetActive(true);
                    // The third row has no stat on this page. Its level-up marker is hidden only
                    // when a before card exists; returning to the first page sets its number
                    // again, which shows it when the defence went up or down.
                    _status[2].gameObject.SetActive(false);

                    if (_before != null)
                    {
                        _status[0].levelUp.number = _card.Reload - _before.Reload;
                        _status[1].levelUp.number = _card.Critical - _before.Critical;
                        _status[2].levelUp.gameObject.SetActive(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// ボタン類の有効化
        /// </summary>
        public void SetEnable(bool enable)
        {
            // _card must be set. The limit-break button's clickability depends only on isLimitMax.
            // The enable flag affects only its disabled display.
            _title.SetEnable(enable);
            _level.SetEnable(enable);
            _statusMode.interactable = enable;
            _limitBreakButton.SetDisabledDisplay(enable && !_card.isLimitMax);
            _limitBreakButton.SetLocked(false);
            _limitBreakButton.interactable = !_card.isLimitMax;
            // The evolution button exists only when the card has a next card id. Its clickability
            // is not changed here.
            bool evolution = _card.nextCardID != 0;
            _evolutionButton.gameObject.SetActive(evolution);
            if (evolution)
            {
                _evolutionButton.SetDisabledDisplay(enable);
                _evolutionButton.SetLocked(false);
            }
        }

        /// <summary>
        /// カードの限界突破
        /// </summary>
        private IEnumerator LimitBreak()
        {
            // Setting Detail runs SetMode on every subscriber to cardDetailMode before the layer
            // opens.
            PlayerStatus.current.cardDetailMode.Value = CardDetailControl.Mode.Detail;

            // アニメーション設定
            string outGroup = _animator.fadeOutGroup;
            string inGroup = _animator.fadeInGroup;
            // The previous groups are held in locals and put back in the fade-in callback, so the
            // swap lasts only for this flow.
            _animator.fadeOutGroup = "LimitUpOut";
            _animator.fadeInGroup = "LimitUpIn";
            _animator.Mark();

            _animator.FadeOut();
            Deck.ClearAll();
            yield return _limitUpLayer.Load<CardLimitUp.CardLimitUpControl>();
            CardLimitUp.CardLimitUpControl control = _limitUpLayer.GetRootComponent<CardLimitUp.CardLimitUpControl>();
            HeaderControl.SetTitle(10118);
            HeaderControl.PushState(control.Close);
            control.gameObject.SetActive(true);

            // The preview card is built from the target card with limit_level one higher, for
            // example 2 becomes 3. It is passed with the LimitUp type.
            Card before = PlayerStatus.current.targetCard;
            Card after = new Card(before);
            after.limit_level += 1;
            control.SetCard(before, after, CardLimitUp.CardLimitUpControl.Type.LimitUp);
            // WaitUntil checks isOpen once per frame, so the flow resumes on the first frame after
            // the layer closes.
            yield return new WaitUntil(() => !control.isOpen.Value);

            HeaderControl.SetTitle(10116);
            Deck.CommitAll();
            // The fade-in is not awaited. The coroutine ends at once and the callback restores the
            // groups later, whereas SkillUp and LuckUp yield until the fade finishes.
            _animator.FadeIn(false).onComplete.Subscribe(_ =>
            {
                // アニメーション終了
                _animator.fadeOutGroup = outGroup;
                _animator.fadeInGroup = inGroup;
                _animator.Mark();
            });
        }

        /// <summary>
        /// 進化
        /// </summary>
        private IEnumerator Evolution()
        {
            // Follows the same sequence as LimitBreak on the same layer. The preview card takes
            // the next card id and that id's CardInfo row, and is passed with the RarityUp type.
            PlayerStatus.current.cardDetailMode.Value = CardDetailControl.Mode.Detail;

            // アニメーション設定
            string outGroup = _animator.fadeOutGroup;
            string inGroup = _animator.fadeInGroup;
            _animator.fadeOutGroup = "LimitUpOut";
            _animator.fadeInGroup = "LimitUpIn";
            _animator.Mark();

            _animator.FadeOut();
            Deck.ClearAll();
            yield return _limitUpLayer.Load<CardLimitUp.CardLimitUpControl>();
            CardLimitUp.CardLimitUpControl control = _limitUpLayer.GetRootComponent<CardLimitUp.CardLimitUpControl>();
            HeaderControl.SetTitle(10119);
            HeaderControl.PushState(control.Close);
            control.gameObject.SetActive(true);

            Card before = PlayerStatus.current.targetCard;
            Card after = new Card(before);
            after.card_id = before.nextCardID;
            after.info = DBaccessor.DB.Instance.CardInfo[after.card_id];
            control.SetCard(before, after, CardLimitUp.CardLimitUpControl.Type.RarityUp);
            yield return new WaitUntil(() => !control.isOpen.Value);

            HeaderControl.SetTitle(10116);
            Deck.CommitAll();
            _animator.FadeIn(false).onComplete.Subscribe(_ =>
            {
                // アニメーション終了
                _animator.fadeOutGroup = outGroup;
                _animator.fadeInGroup = inGroup;
                _animator.Mark();
            });
        }

        /// <summary>
        /// 対象スキルの強化
        /// </summary>
        private void OnSkillUp(Card.Skill skill)
        {
            // The skill is stored in PlayerStatus before either flow starts. Index 0 goes to
            // LuckUp and every other index to SkillUp.
            PlayerStatus.current.targetSkill = skill;
            if (skill.index == 0)
            {
                StartCoroutine(LuckUp(skill));
            }
            else
            {
                StartCoroutine(SkillUp(skill));
            }
        }

        /// <summary>
        /// スキルレベルアップ
        /// </summary>
        private IEnumerator SkillUp(Card.Skill skill)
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
            yield return _skillUpLayer.Load<CardLevelUp.CardSkillUpControl>();
            CardLevelUp.CardSkillUpControl control = _skillUpLayer.GetRootComponent<CardLevelUp.CardSkillUpControl>();
            HeaderControl.SetTitle(15234);
            HeaderControl.PushState(control.Close);
            control.gameObject.SetActive(true);

            // The layer receives the target card from PlayerStatus, not this panel's _card.
            control.Initialize(PlayerStatus.current.targetCard, skill);
            yield return new WaitUntil(() => !control.IsOpen);

            HeaderControl.SetTitle(10116);
            Deck.CommitAll();
            // The fade groups are restored only after the fade-in has completed.
            yield return _animator.FadeIn(false).onComplete.ToYieldInstruction();

            // アニメーション終了
            _animator.fadeOutGroup = outGroup;
            _animator.fadeInGroup = inGroup;
            _animator.Mark();
        }

        /// <summary>
        /// ランダムスキルアップ
        /// </summary>
        private IEnumerator LuckUp(Card.Skill skill)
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
            yield return _luckUpLayer.Load<CardLuckUp.CardLuckUpControl>();
            CardLuckUp.CardLuckUpControl control = _luckUpLayer.GetRootComponent<CardLuckUp.CardLuckUpControl>();
            // The title depends on whether the slot holds a skill still below its maximum level.
            // For example, an empty slot with skillId 0 keeps 15236.
            uint msg = 15236; // CentなしメッセージID
            if (skill.skillId != 0 && skill.skillLevel < skill.skillLevelMax)
            {
                msg = 15235; // Centありメッセージ
            }
            HeaderControl.SetTitle(msg);
            HeaderControl.PushState(control.Close);
            control.gameObject.SetActive(true);

            // SetCard is yielded, so waiting for the close begins only after it finishes.
            yield return control.SetCard(PlayerStatus.current.targetCard, skill);
            yield return new WaitUntil(() => !control.isOpen.Value);

            HeaderControl.SetTitle(10116);
            Deck.CommitAll();
            yield return _animator.FadeIn(false).onComplete.ToYieldInstruction();

            // アニメーション終了
            _animator.fadeOutGroup = outGroup;
            _animator.fadeInGroup = inGroup;
            _animator.Mark();
        }
    }
}
