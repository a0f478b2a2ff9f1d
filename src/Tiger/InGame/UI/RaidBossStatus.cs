/*
 * Status panel for the raid boss. It reuses the base character status flow with a simpler profile
 * that has no extra gauge. Initialize builds the profile from the bound actor, while buffs and
 * attribute icon are set from outside.
 */
using UnityEngine;
using UnityEngine.UI;

using Tiger.Photon;
using Tiger.Common;


namespace Tiger.InGame.UI
{
    public class RaidBossStatus : CharacterStatusBase
    {
        
        /// <summary>バフ用コントローラー</summary>
        [SerializeField] private BuffImageController _buffController;

        [SerializeField] protected SimpleProfileControl _profileControl;

        /// <summary>
        /// Only the HP control is assigned, so the base class gets no extra-gauge control for the
        /// boss.
        /// </summary>
        protected override void Initialize()
        {
            _hpControl = null;
            _extraGaugeControl = null;

            if (null != _profileControl)
            {
                // Placeholder values (0 HP, level 1) are overwritten by the actor's current spec
                // when an actor is bound.
                var desc = new SimpleProfileControl.InitializeDescription();

                // ActorDataの情報を流し込む.
                desc.currentHp = 0;
                desc.maxHp = 0;
                desc.isSecret = false;
                desc.level = 1;

                if (null != this._actor)
                {
                    desc.currentHp = this._actor.CurrentSpec.Core.HP;
                    desc.maxHp = this._actor.CurrentSpec.Core.MaxHP;
                    desc.isSecret = this._actor.IsHpSecret;
                    desc.level = this._actor.CurrentSpec.Core.Lv;
                }

                _profileControl.Initialize(desc);

                _hpControl = _profileControl;
            }

            base.Initialize();

            Pause(false);
        }

        public void SetAttributeIcon(Sprite icon)
        {
            if (null != _profileControl)
            {
                _profileControl.SetAttributeIcon(icon);
            }
        }

        public override void Pause(bool isPause)
        {
            base.Pause(isPause);

            if (null != this._profileControl)
            {
                this._profileControl.SetPause(isPause);
            }
        }

        public override void AddStatusEffect(uint actionUid)
        {
            _buffController.AddActionDefUid(actionUid);
        }

        public override void RemoveStatusEffect(uint actionUid)
        {
            _buffController.RemoveActionDefUid(actionUid);
        }

        /// <summary>
        /// Re-initializing drops all buff icons, and IconUpdate redraws the empty set.
        /// </summary>
        public override void ClearStatusEffect()
        {
            _buffController.Initialize();     // 初期化
            _buffController.IconUpdate();     // 表示更新
        }

        /// <summary>
        /// The boss has no action buttons, so there is nothing to enable.
        /// </summary>
        protected override void SetActiveButton()
        {
        }
    }
}
