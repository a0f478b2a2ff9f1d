/*
 * 아무 효과 없는 Trigger
 */
namespace Tiger.InGame
{
	/// <summary>
	/// Returned where no trigger type applies; it never fires, and each of its other calls does
	/// nothing.
	/// </summary>
	public class NilPassiveTrigger : IPassiveTrigger
	{
        public NilPassiveTrigger() {}
		
        public void StandbyWave( int waveCount ) {}
        public bool MightTrigger() { return false; }
        public bool CanTrigger() { return false; }
        public void Cleanup() {}
        public void ResetTrigger() {}
	}
}
