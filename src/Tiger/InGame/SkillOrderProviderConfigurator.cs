/*
 * Builds a SkillProperty for one actor's skill slot, taking the action uid from the actor's
 * ActiveSkill and setting the request turn to 0. It gets a SkillOrderProvider for that property
 * from BattleManager's ActionProcessor. It keeps the team id, the in-team unique id and the slot
 * so that Dispose can ask the processor to remove that provider.
 */
using System;
using UnityEngine;
using Tiger.InGame.UI;

namespace Tiger.InGame
{
    /// <summary>
    /// スキルキューイング注文を供給する人
    /// </summary>
    public class SkillOrderProviderConfigurator : IDisposable
    {
        private TeamID id = TeamID.Nil;
        private uint uniqueId;
        private int slotIndex;
        private SkillOrderProvider provider;

        public SkillOrderProviderConfigurator(Actor owner, int slotIndex, ISkillControl control)
        {
            SkillProperty prop = new SkillProperty();
            prop.owner = owner;
            prop.slotIndex = slotIndex;
            prop.actionParamUid = owner.ActiveSkill.GetActionUid(slotIndex);
            prop.requestTurnCount = 0;

            this.provider = BattleManager.Instance.ActionProcessor.CreateSkillOrderProvider(prop, control);
            this.id = owner.JoinTeam.teamId;
            this.uniqueId = (uint)owner.JoinTeam.uniqueId;
            this.slotIndex = slotIndex;
        }

        public SkillOrderProvider Provider 
        {
            get 
            {
                return provider;
            }
        }

        public void Dispose()
        {
            if (null != provider)
            {
                if (null != BattleManager.Instance.ActionProcessor) 
                {
                    BattleManager.Instance.ActionProcessor.RemoveSkillOrderProvider(id, uniqueId, slotIndex);
                }
                // The fields are reset afterwards, so a second Dispose does nothing more because
                // provider is already null.
                provider = null;
            }
            id = TeamID.Nil;
            uniqueId = 0;
            slotIndex = 0;
        }
    }
}
