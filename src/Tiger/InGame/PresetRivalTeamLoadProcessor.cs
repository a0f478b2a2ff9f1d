/*
 * Starts asynchronous loads for a preset rival team, where each team slot index selects a rival
 * unique ID from uids. Tank and UI loaders take their targets from the rival parameter record. The
 * value of referenceCharacterResource decides which crew loader, if any, is made. Each loader is
 * returned right after LoadAsync so the pipeline can poll its progress.
 */
using DBaccessor;

namespace Tiger.InGame
{
	using DB = DBaccessor.DB;
	
	public class PresetRivalTeamLoadProcessor : TeamLoadProcessor
	{
		//-------------------------------------------------------------------
		private TeamBuildPipeline pipeline;
		/// <summary>
		/// Indexed by team slot; an index at or past its length throws IndexOutOfRangeException.
		/// </summary>
		private uint[] uids;
		//-------------------------------------------------------------------
		
		public PresetRivalTeamLoadProcessor(TeamBuildPipeline pipeline, uint[] rivalsUniqueId)
		{
			uids = rivalsUniqueId;
			this.pipeline = pipeline;
		}

		public override TankResourceLoader LoadModel(uint index) 
		{
			var loader = new TankResourceLoader();
			loader.SetLoadTargetsFromRivalParam(uids[index]);
			loader.LoadAsync();
			
			return loader;
		}

		public override UIResourceLoader LoadUI(uint index) 
		{
			var loader = new UIResourceLoader();
			loader.SetLoadTargetsFromRivalParam(uids[index]);
			loader.LoadAsync();
			
			return loader;
		}
		public override ResourceLoader<CrewResourceEntity> LoadCharacter(uint indexInTeam)
		{
			var rivalData = DB.Instance.BattleRivalParam[uids[indexInTeam]];
			
			
			var referenceRace = rivalData.referenceCharacterResource;
			// 0x0A gives no crew, 0x0B a character crew loader and 0x0C a Boco crew loader; any
			// other value also returns null. The pipeline treats null as a slot without crew.
			if(referenceRace == 0x0A)
			{
				return null;
			}
			else if(referenceRace == 0x0B)
			{
				var loader = new CharacterCrewResourceLoader();
				// The loader may get no UIDs if ApplyCharacterResource stops early, but LoadAsync
				// is still started on it.
				ApplyCharacterResource(loader, indexInTeam);
				loader.SetLifeSpan(pipeline.Lifespan).LoadAsync();
				return loader;				
			}
			else if(referenceRace == 0x0C){
				var loader = new BocoCrewResourceLoader();
				loader.SetBocoInfoUid(rivalData.character).SetAccessoryUid(rivalData.primaryAccessory)
					.SetTankInfoUid(DB.Instance.BattleRivalParam.get_tank(uids[indexInTeam]))
					.SetLifeSpan(this.pipeline.Lifespan).LoadAsync();
				return loader;
			}
			
			return null;
		}
		
		/// <summary>
		/// Looks up the character, tank and default body and hair in turn and stops at the first
		/// that is 0. So either all four UIDs are set on the loader or none are. For example, a
		/// hair UID of 0 leaves the loader untouched.
		/// </summary>
		private void ApplyCharacterResource(CharacterCrewResourceLoader loader, uint indexInTeam)
		{
			uint characterUid = DB.Instance.BattleRivalParam.get_character(uids[indexInTeam]);
			if(characterUid == 0)
			{
				return;
			}
			
			uint tankUid = DB.Instance.BattleRivalParam.get_tank(uids[indexInTeam]);
			if(tankUid == 0)
			{
				return;
			}
			
			uint defaultCostumeBody = DB.Instance.CharacterInfo.get_default_costume_body(characterUid);
			if(defaultCostumeBody == 0)
			{
				return;
			}
			uint defaultCostumeHair = DB.Instance.CharacterInfo.get_default_costume_hair(characterUid);
			if(defaultCostumeHair == 0)
			{
				return;
			}
			
			loader.SetCharacterInfoUid(characterUid).
				SetCostumeBodyUid(defaultCostumeBody).
					SetCostumeHairUid(defaultCostumeHair).
					SetTankInfoUid(tankUid);
			
		}
	}
}
