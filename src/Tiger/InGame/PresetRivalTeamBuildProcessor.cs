/*
 * Builds the tank, fixed UI and attached UI for a preset rival team. One TankBuilder is set up at
 * construction with the pipeline's team, its lifespan and the render target. That builder is then
 * reused for every member, each call setting the member-specific values again.
 */
using Tiger.InGame.UI;

namespace Tiger.InGame
{
	using UnityEngine;

	public class PresetRivalTeamBuildProcessor : TeamBuildProcessor
	{
		//-------------------------------------------------------------------
		private TankBuilder tankBuilder = new TankBuilder();
		
		public PresetRivalTeamBuildProcessor(TeamBuildPipeline pipeline, SplitView renderTarget)
		{
			this.tankBuilder.SetTeam(pipeline.TargetTeamID);
			this.tankBuilder.SetLifeSpan(pipeline.Lifespan);
			this.tankBuilder.SetOnView(renderTarget);
		}
		
		/// <summary>
		/// Because tankBuilder is shared across members, the actor, body and sound UID must be set
		/// before every Create. Otherwise values from the previous member would carry over.
		/// </summary>
		public override TankView BuildTankBody(uint indexInTeam, TankResourceEntity tankEntity, Actor actor, IMountableCharacter optionMountCrew)
		{
			this.tankBuilder.SetActor(actor);
			this.tankBuilder.SetBody(tankEntity.prefabTankBody);
			this.tankBuilder.SetTankInfoUIDForSE(tankEntity.referenceSeUID);
			
			var view = tankBuilder.Create(BattleManager.Instance.Views);
			view.MountCrew(optionMountCrew);
			
			return view;
		}

		public override bool TryBuildUI(uint indexInTeam, UIResourceEntity uiEntity, Actor actor)
		{
			var battleFixUI = BattleManager.Instance.Views.FixUI;
			if(null == battleFixUI)
			{
				return false;
			}
			
			var settings = new BattleFixUI.RivalUISettings();
			settings.icon = uiEntity.faceIcon;
			if(null != uiEntity.cutinSprite)
			{
				battleFixUI.SkillInvoke.SpriteCache.Add(actor, uiEntity.cutinSprite);
			}
			
			return true;
		}
		
		/// <summary>
		/// Returns false when no tank view exists for the actor, so it must run after BuildTankBody
		/// for that actor, as TeamBuildPipeline.Build does.
		/// </summary>
		public override bool TryBuildAttachUI(UIResourceEntity uiEntity, Actor actor)
		{
			var tankView = BattleManager.Instance.Views.GetTankView(actor);
			if(null == tankView || null == tankView.attachUI)
			{
				return false;
			}
			
			tankView.attachUI.SetAttributeSprite(uiEntity.attributeIcon);
			
			return true;
		}
	}
}
