/*
 * Builds the UI for a raid boss actor. It binds the raid gauge on the fixed UI, using the entity's
 * attribute icon and the boss name from the raid fixed data. When the entity has a cut-in sprite,
 * it caches that sprite for skill invocation. Attach UI is never built but still reports success.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Tiger.InGame.UI;
using static Tiger.InGame.UI.RaidControl;

namespace Tiger.InGame
{
    public class RaidRivalTeamBuildProcessor : PresetRivalTeamBuildProcessor
    {
        public RaidRivalTeamBuildProcessor(TeamBuildPipeline pipeline, SplitView renderTarget) : base(pipeline, renderTarget) { }

        public override bool TryBuildUI(uint indexInTeam, UIResourceEntity uiEntity, Actor actor)
        {
            var fixUI = BattleManager.Instance.Views.FixUI;
            if (null == fixUI)
            {
                // Without the fixed UI nothing is bound, and the build reports failure.
                return false;
            }

            var raidGaugeSetting = new GaugeUISettings()
            {
                attributeIcon = uiEntity.attributeIcon,
                name = BattleManager.Instance.FixedDataBase.Raid.BossName,
            };

            fixUI.Raid.BindGaugeResource(actor, raidGaugeSetting);

            if(null != uiEntity.cutinSprite)
            {
                fixUI.SkillInvoke.SpriteCache.Add(actor, uiEntity.cutinSprite);
            }
            
            return true;
        }

        public override bool TryBuildAttachUI(UIResourceEntity uiEntity, Actor actor)
        {
            return true;
        }
    }
}
