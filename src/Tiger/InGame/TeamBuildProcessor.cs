/*
 * Declares the member build steps that TeamBuildPipeline.Build calls in order: tank body, then
 * fixed UI, then attached UI.
 */
namespace Tiger.InGame
{
	public abstract class TeamBuildProcessor
	{
		public abstract TankView BuildTankBody(uint indexInTeam, TankResourceEntity tankEntity, Actor actor, IMountableCharacter optionMountCrew);
		public abstract bool TryBuildUI(uint indexInTeam, UIResourceEntity uiEntity, Actor actor);
		public abstract bool TryBuildAttachUI(UIResourceEntity uiEntity, Actor actor);
	}
}
