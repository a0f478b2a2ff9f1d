/*
 * Constructing this object attaches skill info for a battle action to a button. Nothing is
 * attached when the button or owner is null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using DBC = DBaccessor;

namespace Tiger.InGame.UI
{
    public class InfoPopupButtonEvent : ISkillButtonEvent, IDisposable
    {
        public InfoPopupButtonEvent(Button callbackFrom, Actor owner, DBC.CARDSKILLTITLEDEF.Defs titleTypeDef, uint battleActionUid)
        {
            if (null == callbackFrom)
            {
                return;
            }

            if (null == owner)
            {
                return;
            }

            SkillInfo.SetSkill(callbackFrom, battleActionUid, titleTypeDef);
        }

        /// <summary>
        /// Holds nothing of its own to release. It is virtual so subclasses that hook button events
        /// can clear their references.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
