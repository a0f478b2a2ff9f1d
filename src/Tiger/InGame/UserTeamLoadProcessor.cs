/*
 * Starts asynchronous loads for the player's team, taking every target from an IResourceSelector
 * by slot index. Unlike the preset rival version, a crew loader is returned for every slot.
 */
namespace Tiger.InGame
{
	public class UserTeamLoadProcessor : TeamLoadProcessor
	{
		//-------------------------------------------------------------------
		private TeamBuildPipeline pipeline;
		private IResourceSelector resourceSelector;
		//-------------------------------------------------------------------

		public UserTeamLoadProcessor(TeamBuildPipeline pipeline, IResourceSelector resourceSelector)
		{
			this.pipeline = pipeline;
			this.resourceSelector = resourceSelector;
		}
		
		public override TankResourceLoader LoadModel(uint index)
		{
			var loader = new TankResourceLoader();
			// The Try result is ignored, so LoadAsync runs even when the selector set no target.
			resourceSelector.TrySetTargetTankResource(index, loader);
			loader.LoadAsync();
			
			return loader;
		}
		
		public override UIResourceLoader LoadUI(uint index)
		{
			var loader = new UIResourceLoader();
			resourceSelector.TrySetTargetUIResource(index, loader);
			loader.LoadAsync();
			
			return loader;
		}
		
		public override ResourceLoader<CrewResourceEntity> LoadCharacter(uint indexInTeam)
		{
			var loader = new CharacterCrewResourceLoader();
			resourceSelector.TrySetLoadTargetAnimatorResource(indexInTeam, loader);
			ApplyCharacterResource(loader, indexInTeam);
			loader.SetLifeSpan(pipeline.Lifespan).LoadAsync();
			
			return loader;
		}
		
		
		/// <summary>
		/// The character UID, hair and body must all be nonzero, otherwise nothing is set. For
		/// example, a hair value of 0 leaves the loader with only what the animator step gave it.
		/// Unlike the preset rival version, no tank UID is set here.
		/// </summary>
		private void ApplyCharacterResource(CharacterCrewResourceLoader loader, uint indexInTeam)
		{
			uint uid = resourceSelector.GetCrewCharacterInfoUid(indexInTeam);
			if(uid == 0)
			{
				return;
			}
			uint hair = resourceSelector.GetCrewCharacterHair(indexInTeam);
			uint character = resourceSelector.GetCrewCharacterBody(indexInTeam);
			if(hair == 0 || character == 0)
			{
				return;
			}
			
			loader.SetCharacterInfoUid(uid).
				SetCostumeBodyUid(character).
					SetCostumeHairUid(hair);
		}
	}
}
