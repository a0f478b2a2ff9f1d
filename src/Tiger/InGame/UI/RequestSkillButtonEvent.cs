/*
 * Click handler for an active-skill button in slot 0 or 1. The base constructor attaches skill
 * info for the owner's action in that slot. When the arguments pass the checks, this class also
 * replaces the button's click listeners with OnRequest. A click passes through CanRequest, turns
 * auto mode off, then asks the order provider to issue the skill. Dispose clears the references. A
 * later click then fails CanRequest, because the owner is null.
 */
using UnityEngine;
using UnityEngine.UI;

using DBC = DBaccessor;

namespace Tiger.InGame.UI
{
    public class RequestSkillButtonEvent : InfoPopupButtonEvent
    {
        /// <summary>
        /// Slot 0 is passed as title value 1 and slot 1 as value 2. The action uid falls back to 0
        /// when owner is null, so the base call never dereferences null.
        /// </summary>
        public RequestSkillButtonEvent
        (
            Button callbackFrom,
            ISkillControl skill,
            Actor owner,
            int slotIndex,
            SkillOrderProvider orderProvider
        ) : base(callbackFrom, owner, (DBC.CARDSKILLTITLEDEF.Defs)(1 + slotIndex), (null == owner) ? 0 : owner.ActiveSkill.GetActionUid(slotIndex))
        {
            if (null == callbackFrom)
            {
                return;
            }

            if (null == owner)
            {
                return;
            }

            // Only slots 0 and 1 are accepted. For other slots no listener is attached and all
            // fields keep their defaults.
            if ((0 > slotIndex) || (slotIndex >= 2))
            {
                return;
            }

            _owner = owner;
            _slotIndex = slotIndex;
            _skillControl = skill;
            // Every existing listener is removed, so each click triggers exactly one OnRequest
            // from this object.
            callbackFrom.onClick.RemoveAllListeners();
            callbackFrom.onClick.AddListener( this.OnRequest );

            _orderProvider = orderProvider;
        }

        public override void Dispose()
        {
            _orderProvider = null;
            _owner = null;
            _slotIndex = 0;
            _skillControl = null;
        }

        private void OnRequest()
        {
            if( !this.CanRequest() )
            {
                return;
            }

            // Auto mode is switched off before the order is placed, even when no order provider is
            // set.
            BattleManager.Instance.Views.FixUI.SystemUI.AutoOff();

            if( null != this._orderProvider )
            {
                this._orderProvider.Order();
            }
        }

        /// <summary>
        /// A request is allowed only when the owner is set and the action processor allows this
        /// slot. When a skill control is present, it must also be awake, visible and not paused.
        /// </summary>
        private bool CanRequest()
        {
            if( null == this._owner )
            {
                return false;
            }

            if (!BattleManager.Instance.ActionProcessor.CanRequestActiveSkill(this._owner, this._slotIndex, false))
            {
                return false;
            }

            if (this._skillControl != null)
            {
                if (this._skillControl.IsSleep() || !this._skillControl.IsVisible() || this._skillControl.IsPause())
                {
                    return false;
                }
            }

            return true;
        }

        private Actor _owner;
        private int _slotIndex;
        private ISkillControl _skillControl;

        private SkillOrderProvider _orderProvider;
    }
}
