/*
 * Drives one team through two stages. Load asks a TeamLoadProcessor for tank, UI and crew loaders
 * for each member slot. Build then turns the loaded resources into entities, hands them to a
 * TeamBuildProcessor and unloads the loaders. Both stages take members from BattleManager's team
 * info and share slot indices, and the loader arrays are sized only in Load. Progress is polled
 * from counts summed over every non-null loader.
 */
namespace Tiger.InGame
{
	using UnityEngine;
	
	
	
	
	public class TeamBuildPipeline
	{
		
		/// <summary>
		/// These arrays run parallel to member slots; entries stay null for empty member slots.
		/// </summary>
		private TankResourceLoader[] tankLoaders;
		
		private UIResourceLoader[] uiLoaders;
		
		private Tiger.InGame.ResourceLoader<Tiger.InGame.CrewResourceEntity>[] characterCrews;
		
		public TeamBuildPipeline(TeamID teamId, BattleObjectLife lifespan)
		{
			this.TargetTeamID = teamId;
			this.Lifespan = lifespan;
		}
		
		public TeamID TargetTeamID
		{
			get;
			private set;
		}
		
		public BattleObjectLife Lifespan
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Returns 0 before Load has run, because all three arrays are still null.
		/// </summary>
		public int GetLoadResourceCount()
		{
			int amount = 0;
			if((this.tankLoaders != null))
			{
				for(int i = 0; (i < this.tankLoaders.Length); i = (i + 1))
				{
					if((this.tankLoaders[i] != null))
					{
						amount = (amount + this.tankLoaders[i].RequestCount);
					}
				}
			}
			if((this.uiLoaders != null))
			{
				for(int j = 0; (j < this.uiLoaders.Length); j = (j + 1))
				{
					if((this.uiLoaders[j] != null))
					{
						amount = (amount + this.uiLoaders[j].RequestCount);
					}
				}
			}
			if((this.characterCrews != null))
			{
				for(int j = 0; (j < this.characterCrews.Length); j = (j + 1))
				{
					if((this.characterCrews[j] != null))
					{
						amount = (amount + this.characterCrews[j].RequestCount);
					}
				}
			}
			return amount;
		}
		
		public int GetLoadedCount()
		{
			int amount = 0;
			if((this.tankLoaders != null))
			{
				for(int i = 0; (i < this.tankLoaders.Length); i = (i + 1))
				{
					if((this.tankLoaders[i] != null))
					{
						amount = (amount + this.tankLoaders[i].LoadedCount);
					}
				}
			}
			if((this.uiLoaders != null))
			{
				for(int j = 0; (j < this.uiLoaders.Length); j = (j + 1))
				{
					if((this.uiLoaders[j] != null))
					{
						amount = (amount + this.uiLoaders[j].LoadedCount);
					}
				}
			}
			if((this.characterCrews != null))
			{
				for(int j = 0; (j < this.characterCrews.Length); j = (j + 1))
				{
					if((this.characterCrews[j] != null))
					{
						amount = (amount + this.characterCrews[j].LoadedCount);
					}
				}
			}
			return amount;
		}
		
		public bool IsLoaded()
		{
			// Also true before Load and for an empty team, since both counts are then 0.
			return (this.GetLoadResourceCount() <= this.GetLoadedCount());
		}
		
		public float GetLoadProgress()
		{
			int count = this.GetLoadResourceCount();
			// For example, 3 of 12 requests loaded gives 0.25. With no requests the result is 1,
			// which avoids dividing by zero.
			return ((0 >= count) 
						? 1f 
						: (((float)(this.GetLoadedCount())) / ((float)(count))));
		}
		
		public void Load(TeamLoadProcessor loadProcessor)
		{
			TeamInfo teamInfo = BattleManager.Instance.Info.Team;
			Actor actor;
			Actor[] team = teamInfo.GetAllMembers(this.TargetTeamID);
			uint memberCount = ((uint)(team.Length));
			// With no members the arrays stay null, so the counts stay 0 and the team reports as
			// fully loaded.
			if ((memberCount == 0)) {
				return;
			}
			this.tankLoaders = new TankResourceLoader[memberCount];
			this.uiLoaders = new UIResourceLoader[memberCount];
			this.characterCrews = new ResourceLoader<CrewResourceEntity>[memberCount];
			for (uint index = 0; (index < memberCount); index = (index + 1)) {
				actor = team[index];
				if ((actor == null)) {
					continue;
				}
				this.tankLoaders[index] = loadProcessor.LoadModel(index);
				this.uiLoaders[index] = loadProcessor.LoadUI(index);
				// The crew loader may be null, for example for a preset rival with no crew.
				this.characterCrews[index] = loadProcessor.LoadCharacter(index);
			}
		}
		
		/// <summary>
		/// Must follow Load for the same team, because it indexes the arrays that Load created by
		/// the same member slots.
		/// </summary>
		public void Build(Tiger.InGame.TeamBuildProcessor buildProcessor)
		{
			TeamInfo teamInfo = BattleManager.Instance.Info.Team;
			Actor actor;
			TankResourceEntity tank;
			UIResourceEntity ui;
			CrewResourceEntity character;

			Actor[] team = teamInfo.GetAllMembers(this.TargetTeamID);
			for (uint memberCount = ((uint)(team.Length)), index = 0; (index < memberCount); index = (index + 1)) {
				actor = team[index];
				if ((actor == null)) {
					continue;
				}
				IMountableCharacter crew = null;
				if ((this.characterCrews[index] != null)) {
					character = this.characterCrews[index].CreateEntity();
					crew = character.mountCharacter;
				}
				tank = tankLoaders[index].CreateEntity();
				
				// The tank is built first because TryBuildAttachUI looks up the tank view by
				// actor.
				var tankView = buildProcessor.BuildTankBody(index, tank, actor, crew);
				ui = uiLoaders[index].CreateEntity();
				buildProcessor.TryBuildUI(index, ui, actor);
				buildProcessor.TryBuildAttachUI(ui, actor);
				// Reserve members are built like the rest but hidden.
				if (BattleDefinitions.IsReserveMember(index)) {
					tankView.SetVisible(false);
				}
				if ((this.characterCrews[index] != null)) {
					// Loaders are unloaded only after their entities have been created and used
					// for this member.
					this.characterCrews[index].Unload();
				}
				tankLoaders[index].Unload();
				uiLoaders[index].Unload();
			}
		}
	}
}
