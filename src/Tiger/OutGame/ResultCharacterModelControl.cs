namespace Tiger.OutGame
{
	/// <summary>
	/// The winning character's model in the result's 3D space.
	/// </summary>
	public class ResultCharacterModelControl : CharacterControl
	{
		/// <summary>
		/// Starts the character's part of the result direction that the camera animator plays.
		/// </summary>
		public void SetResultTrigger()
		{
			SetTriggerAll("Result");
		}
	}
}
