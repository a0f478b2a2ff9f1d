/*
 * Declares how TeamBuildPipeline.Load gets loaders per slot; a null crew loader means no crew.
 */
namespace Tiger.InGame
{
	public abstract class TeamLoadProcessor
	{
		public abstract TankResourceLoader	 LoadModel(uint indexInTeam);
		public abstract UIResourceLoader LoadUI(uint indexInTeam);
		public abstract ResourceLoader<CrewResourceEntity> LoadCharacter(uint indexInTeam);
	}
}
