/*
 * Binds one player's actor to its battle status panel. The panel covers a profile (HP and extra
 * gauge), a bust-up portrait, skill buttons, an extra-attack control, notices, a rarity badge, a
 * name plate and buff icons. SetActorData and Initialize load the actor into these parts.
 * Afterwards, damage, heal, gauge and status-effect callbacks keep them current. SwitchIcon
 * toggles between normal mode and extra-attack mode. It remembers the mode in _isExtraAttack, so
 * OnDamage, OnHeal and SetExtraGaugeRate can re-apply it after a state change. In multiplayer,
 * only actors on the local team get interactive skill and extra controls.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Tiger.Common;
using Tiger.OutGame;
using Tiger.Photon;

namespace Tiger.InGame.UI
{
    public class PlayerStatus : CharacterStatusBase
    {
        public enum NamePlateMode
        {
            Hide,   // 常に非表示
            Name,   // 簡易表示
            Auto    // 自分にミサイルが来たときに
        }

        [Header("Renewal")]
        [SerializeField] protected BustUpControl _bustUp;
        [SerializeField] protected ExtraGaugeCombinedProfileControl _profileControl;
        [SerializeField] protected SkillControlBundle _skillControlBundle;
        [SerializeField] protected ExtraControl _extraControl;
        [SerializeField] protected AutoNotice _autoNotice;
        [SerializeField] protected RarityNotice _rarity;

        [Header("Player")]
        [SerializeField] private MultiNamePlate _namePlate;
        [SerializeField] private BuffImageController _buffController;
        [SerializeField] private GameObject _skillButtonParent;
        /// <summary>
        /// Last mode passed to SwitchIcon. It is re-applied whenever life or extra-gauge state
        /// changes.
        /// </summary>
        private bool _isExtraAttack;
        private string _showName;
        private bool _isUnderControl;    // 本体操作フラグ

        private OnButtonEvent _onHardAttackEvent = new OnButtonEvent();
        private OnButtonEvent _onExtraAttackEvent = new OnButtonEvent();

        public OnButtonEvent OnHardAttack { get { return _onHardAttackEvent; } }
        public OnButtonEvent OnExtraAttack { get { return _onExtraAttackEvent; } }

        /// <summary>
        /// Both the auto notice and the name plate start hidden, until SetAutoNotice or
        /// SetNamePlate shows them.
        /// </summary>
        protected override void Start()
        {
            SetAutoNotice(false);
            SetNamePlate(false);
        }

        /// <summary>
        /// Both references are cleared first, so without a profile control the base class gets
        /// neither an HP control nor an extra-gauge control.
        /// </summary>
        protected override void Initialize()
        {
            _hpControl = null;
            _extraGaugeControl = null;

            if (null != _profileControl)
            {
                // The description is first filled with placeholders (0 HP, level 1, extra gauge
                // enabled at 0%). Actor values then replace them when an actor is already bound.
                var desc = new ExtraGaugeCombinedProfileControl.InitializeDescription();

                // ActorDataの情報を流し込む.
                desc.currentHp = 0;
                desc.maxHp = 0;
                desc.isSecret = false;
                desc.level = 1;
                desc.disableExtraGauge = false;
                desc.extraGaugeRate = 0.0f;

                if (null != this._actor)
                {
                    desc.currentHp = this._actor.CurrentSpec.Core.HP;
                    desc.maxHp = this._actor.CurrentSpec.Core.MaxHP;
                    desc.isSecret = this._actor.IsHpSecret;
                    desc.level = this._actor.CurrentSpec.Core.Lv;
                    desc.disableExtraGauge = !this._actor.HasExtra;
                    // The gauge rate is only read when the actor has an extra, so Extra is not
                    // touched for actors without one.
                    desc.extraGaugeRate = desc.disableExtraGauge ? 0.0f : this._actor.Extra.Rate.GetFloat();
                }

                _profileControl.Initialize(desc);

                // The single profile control serves as both the HP display and the extra-gauge
                // display. Both are assigned before base.Initialize runs.
                _hpControl = _profileControl;
                _extraGaugeControl = _profileControl;
            }

            base.Initialize();

            SetActiveButton();

            if (null != _buffController)
            {
                _buffController.Initialize();
            }

            // Re-applies whichever mode was active before, so a re-initialized panel keeps showing
            // extra or normal mode as before.
            SwitchIcon(this._isExtraAttack);

            this.Pause(false);
        }

        /// <summary>
        /// Decides whether an actor's controls are interactive. A null actor gives false. In
        /// multiplayer, the actor must be on the local team. Otherwise every actor counts as the
        /// player's own.
        /// </summary>
        private bool IsMineActor(Actor actor)
        {
            if(actor == null)
            {
                return false;
            }

            if(GameStatus.IsMulti)
            {
                // 味方側チームでないときはUIの更新を行わない
                if (!PhotonManager.Instance.IsMyTeamIndex(actor.JoinTeam.teamIndex))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Skill and extra controls are re-initialized with each new actor, together with the
        /// ownership flag from IsMineActor.
        /// </summary>
        public override void SetActorData(Actor data)
        {
            base.SetActorData(data);

            MightActive();

            bool isMine = IsMineActor( data );

            if (null != this._skillControlBundle)
            {
                this._skillControlBundle.Initialize( data, isMine );
            }

            if(null != _extraControl)
            {
                _extraControl.Initialize( data, isMine );
            }
        }

        /// <summary>
        /// Forwards pause to every sub-control that exists, after the base class handles its own
        /// parts.
        /// </summary>
        public override void Pause(bool isPause)
        {
            base.Pause(isPause);

            if (null != this._profileControl)
            {
                this._profileControl.SetPause(isPause);
            }

            if (null != this._skillControlBundle)
            {
                this._skillControlBundle.SetPause(isPause);
            }

            if (null != _bustUp)
            {
                _bustUp.SetPause(isPause);
            }

            if (null != this._autoNotice)
            {
                this._autoNotice.SetPause(isPause);
            }

            if(null != _rarity)
            {
                _rarity.SetPause(isPause);
            }

            if(null != this._namePlate)
            {
                this._namePlate.Pause(isPause);
            }

            if( null != _extraControl )
            {
                _extraControl.SetPause(isPause);
            }
        }

        /// <summary>
        /// Among the parameters, only the attribute icon, the actor, the rarity and the name are
        /// used.
        /// </summary>
        public void SetUIData(uint faceIconUid, Sprite attributeIcon, uint level, uint rarity, uint rarityPlus, Actor actor, string showName = null)
        {
            if (null != _profileControl)
            {
                _profileControl.SetAttributeIcon(attributeIcon);
            }

            if(null != this._extraControl)
            {
                this._extraControl.Initialize( actor, IsMineActor( actor ) );
                // The extra control is re-initialized for the given actor and then put straight to
                // sleep. A later SwitchIcon decides whether it wakes.
                this._extraControl.SetSleep( true );
            }

            if( null != _bustUp )
            {
                // スプライト差し替え.
                BustUpSpriteProvider provider = new BustUpSpriteProvider( _bustUp );
                // The sprite request uses the commander card of the actor already stored in
                // _actor, not the actor parameter.
                provider.SetRequest( _actor.CommanderCardUid );
            }

            if(null != _rarity)
            {
                _rarity.SetGrade( rarity );
            }

            // Only stored here. The name plate receives a name only through SetNamePlate(string,
            // bool).
            _showName = showName;
        }

        public void SetAutoNotice(bool isVisible)
        {
            if(null != this._autoNotice)
            {
                this._autoNotice.SetVisible(isVisible);
            }
        }
        
        /// <summary>
        /// Stores the name and self-accent flag and pushes both to the name plate. The visibility
        /// overload later reuses the accent flag.
        /// </summary>
        public void SetNamePlate(string name, bool isUnderControl)
        {
            _showName = name;
            _isUnderControl = isUnderControl;

            if (null != this._namePlate)
            {
                this._namePlate.SetName(this._showName);
                this._namePlate.SetSelfAccent(this._isUnderControl);
            }
        }

        public void SetNamePlate(bool isVisible)
        {
            if(null != this._namePlate)
            {
                if (isVisible)
                {
                    this._namePlate.ShowName(this._isUnderControl);
                }
                else
                {
                    this._namePlate.Hide();
                }
            }
        }

        /// <summary>
        /// Shows or clears the standby decoration for one skill slot. When active, a negative
        /// number gives a plain standby. Otherwise the zero-based number is shown one-based, so no
        /// = 0 displays order 1. A slot with no handler is ignored.
        /// </summary>
        public override void SetActiveStandbyImage(bool isActive, int slotNum, int no)
        {
            if(null != this._skillControlBundle)
            {
                var control = this._skillControlBundle.GetSkillHandler(slotNum);
                if (null == control)
                {
                    return;
                }

                if (isActive)
                {
                    if (0 > no)
                    {
                        control.Standby();
                    }
                    else
                    {
                        control.SetOrderNumber((uint)no + 1);
                    }
                }
                else
                {
                    control.Unstandby();
                }
            }
        }

        /// <summary>
        /// Blinding sleeps the extra gauge and hides cooldown progress on the skill buttons. It
        /// does not sleep the skill buttons themselves.
        /// </summary>
        public void SetBlindAdditionalActionGauges(bool isBlind)
        {
            if(null != this._extraGaugeControl)
            {
                this._extraGaugeControl.SetSleep(isBlind);
            }

            if(null != this._skillControlBundle)
            {
                this._skillControlBundle.SetBlindProgress(isBlind);
            }
        }

        /// <summary>
        /// Both lists are required, and the base update is skipped when either is null. Entry i of
        /// each list goes to skill slot i, and slots without a handler are skipped.
        /// </summary>
        public override void SetHardAttackGaugeRate(List<float> rateList, List<int> timeList)
        {
            if ((null == rateList) || (null == timeList))
            {
                return;
            }

            base.SetHardAttackGaugeRate(rateList, timeList);

            if(null != this._skillControlBundle)
            {
                int count = rateList.Count;
                ISkillControl control = null;

                for(int i = 0; i < count; ++i)
                {
                    control = this._skillControlBundle.GetSkillHandler(i);
                    if (null == control)
                    {
                        continue;
                    }

                    control.ApplyProgress(rateList[i], timeList[i]);
                }
            }

            SetActiveButton();
        }

        /// <summary>
        /// Clears the cooldown of skill slots 0 and 1, the two slots a skill button can request.
        /// </summary>
        public override void ResetHardAttackGaugeRate()
        {
            if (null != this._skillControlBundle)
            {
                ISkillControl control = null;

                for (int i = 0; i < 2; ++i)
                {
                    control = this._skillControlBundle.GetSkillHandler(i);
                    if (null == control)
                    {
                        continue;
                    }

                    control.ApplyProgress(0.0f, 0);
                }
            }
        }

        /// <summary>
        /// Switches between normal mode and extra-attack mode. Without an actor, the call returns
        /// before storing the mode, so the previous mode is kept. hasExtra is false for dead
        /// actors, so a dead player never looks ready for an extra attack.
        /// </summary>
        public void SwitchIcon(bool isExtra)
        {
            if (this._actor == null)
            {
                return;
            }

            this._isExtraAttack = isExtra;

            bool hasExtra = this._actor.HasExtra && this.IsAlive;
            bool isMineActor = true;
            if (GameStatus.IsMulti)
            {
                // Same team test as IsMineActor, done inline.
                isMineActor = PhotonManager.Instance.IsMyTeamIndex(this._actor.JoinTeam.teamIndex);
            }

            if (null != _bustUp)
            {
                bool overlay = false;

                // In extra mode the portrait is dimmed unless the gauge is full, the actor has a
                // usable extra and the actor is local. In normal mode it is dimmed only when the
                // actor is dead.
                if (isExtra)
                {
                    // 他プレイヤーの場合は切り替わらないように
                    overlay = (!IsExtaraGaugeFull() || !hasExtra || isMineActor == false);
                }
                else
                {
                    overlay = !this.IsAlive;
                }

                _bustUp.SetOverlay(overlay);
            }

            if(null != this._extraControl)
            {
                bool isSleep = false;

                // In normal mode the extra control always sleeps. In extra mode it sleeps only
                // when hasExtra is false.
                if(isExtra)
                {
                    isSleep = !hasExtra;
                }
                else
                {
                    isSleep = true;
                }

                this._extraControl.SetSleep(isSleep);

                // 他プレイヤーの場合は切り替わらないように
                if (!IsExtaraGaugeFull() || isMineActor == false)
                {
                    this._extraControl.Unstandby();
                }
                else
                {
                    this._extraControl.Standby();
                }

                if(hasExtra)
                {
                    SetActiveButton();
                }
            }

            // In extra mode, buff icons, skill buttons, level and rarity are hidden to make room
            // for the extra control. They return in normal mode.
            _buffController.gameObject.SetActive(!isExtra);
            _skillButtonParent.SetActive(!isExtra);

            if(null != this._level)
            {
                this._level.SetVisible(!isExtra);
            }

            if(null != this._rarity)
            {
                this._rarity.SetVisible(!isExtra);
            }
        }

        /// <summary>
        /// Only sleeps the extra control when the actor is dead. Waking it is left to SwitchIcon.
        /// </summary>
        protected override void SetActiveButton()
        {
            if (!this.IsAlive && (null != this._extraControl))
            {
                this._extraControl.SetSleep(true);
            }
        }

        public override void OnDamage(int hp, int maxHp)
        {
            base.OnDamage(hp, maxHp);

            // At zero or negative HP, the skill buttons sleep. SwitchIcon then re-applies the
            // current mode, so the portrait dims and the extra control sleeps.
            if(0 >= hp)
            {
                if (null != this._skillControlBundle)
                {
                    this._skillControlBundle.SetSleep(true);
                }

                SwitchIcon(this._isExtraAttack);
            }
        }

        public override void OnHeal(int hp, int maxHp)
        {
            base.OnHeal(hp, maxHp);

            // Any positive HP after a heal wakes the skill buttons and re-applies the mode, which
            // undoes the dimming from OnDamage.
            if (0 < hp)
            {
                if (null != this._skillControlBundle)
                {
                    this._skillControlBundle.SetSleep(false);
                }

                SwitchIcon(this._isExtraAttack);
            }
        }

        public override void SetExtraGaugeRate(float rate)
        {
            base.SetExtraGaugeRate(rate);

            if (null != this._extraControl)
            {
                this._extraControl.ApplyProgress(rate);
            }

            // Only actors with a lethal action and a panel in extra mode refresh the mode. This
            // way the overlay and standby follow the gauge reaching or leaving full.
            if (this._actor.ActionSettings.lethalActionUid > 0 && this._isExtraAttack)
            {
                bool isRenewalNeed = false;

                if (null != this._extraControl)
                {
                    isRenewalNeed = true;
                }

                if (isRenewalNeed)
                {
                    SwitchIcon(this._isExtraAttack);
                }
            }
        }

        public override void AddStatusEffect(uint actionUid)
        {
            this._buffController.AddActionDefUid(actionUid);
        }

        public override void RemoveStatusEffect(uint actionUid)
        {
            this._buffController.RemoveActionDefUid(actionUid);
        }

        /// <summary>
        /// Re-initializing drops all tracked icons. IconUpdate then redraws the now-empty set.
        /// </summary>
        public override void ClearStatusEffect()
        {
            this._buffController.Initialize();      // 初期化
            this._buffController.IconUpdate();      // 表示更新
        }

        /// <summary>
        /// The damage reaction plays on the bust-up portrait only.
        /// </summary>
        protected override void PlayDamagedAnimation()
        {
            if (null != _bustUp)
            {
                _bustUp.Damage();
            }
        }
    }
}
