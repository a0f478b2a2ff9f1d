/*
 * Builds the tank, fixed UI and attached UI for the player's team. One TankBuilder, set up at
 * construction with the pipeline's team, lifespan and render target, is reused for every member.
 * Fixed UI settings come from the resource selector plus the loaded attribute icon.
 */
namespace Tiger.InGame
{
	using Tiger.InGame.UI;
	using UnityEngine;
	
	public class UserTeamBuildProcessor : TeamBuildProcessor
	{
		
		//-------------------------------------------------------------------
		private IResourceSelector resourceSelector;
		
		private TankBuilder tankBuilder = new TankBuilder();
		
		public UserTeamBuildProcessor(TeamBuildPipeline pipeline, IResourceSelector resourceSelector, SplitView renderTarget)
		{
			this.resourceSelector = resourceSelector;
			this.tankBuilder.SetTeam(pipeline.TargetTeamID);
			this.tankBuilder.SetLifeSpan(pipeline.Lifespan);
			this.tankBuilder.SetOnView(renderTarget);
		}
		//-------------------------------------------------------------------
		
		public override TankView BuildTankBody(uint indexInTeam, TankResourceEntity tankEntity, Actor actor, IMountableCharacter optionMountCrew)
		{
			// The shared builder keeps the last member's values, so each of these setters must run
			// before Create.
			this.tankBuilder.SetActor(actor);
			this.tankBuilder.SetBody(tankEntity.prefabTankBody);
			this.tankBuilder.SetTankInfoUIDForSE(tankEntity.referenceSeUID);
			
			var view = tankBuilder.Create(BattleManager.Instance.Views);
			view.MountCrew(optionMountCrew);
			
			return view;
		}
		
		public override bool TryBuildUI(uint indexInTeam, UIResourceEntity uiEntity, Actor actor)
		{
			BattleFixUI battleFixUI = BattleManager.Instance.Views.FixUI;
			if(null == battleFixUI)
			{
				return false;
			}
			
			var settings = new BattleFixUI.PlayerUISettings();
			// The selector fills the settings by ref and its result is ignored, so any fields it
			// leaves keep their defaults. The attribute icon is then always taken from the UI
			// entity.
			this.resourceSelector.TrySetUIData(indexInTeam, ref settings);
			settings.attributeIcon = uiEntity.attributeIcon;
			
			battleFixUI.AttachPlayerUIData(actor, settings);
			// A cutin sprite is cached for the actor only when the UI entity has one.
			if(null != uiEntity.cutinSprite)
			{
				battleFixUI.SkillInvoke.SpriteCache.Add(actor, uiEntity.cutinSprite);
			}
			
			return true;
		}
		
		public override bool TryBuildAttachUI(UIResourceEntity uiEntity, Actor actor)
		{
			// Returns false unless BuildTankBody has already made a view for this actor.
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
