namespace Tiger.InGame
{
	// Indexes the state-name tables of the TankAnimatorParameter subclasses; Nil stays last.
	public enum TankAnimationID
	{
		FrameIn,
		Run,
		Damage,
		Crash,
		FireA,
		FireB,
		Stop,
		Shoot_C,
		Shoot_D,
		Nil,
	}

	// Indexes the trigger-hash tables, in their order.
	public enum TankAnimationTrigger
	{
		Start,
		Stop,
		Fire,
		FireRapid,
		DamageRapid,
		DamageKnockbackRapid,
		FrameOut,
	}

	// Indexes TankAnimatorParameter's float hashes.
	public enum TankAnimationFloat
	{
		Dump,
		Roll,
		SusDown,
		RunMove,
		Knockback,
	}

	public enum TankAnimationBool
	{
		RunState,
	}

	// Event ids sent by the tank animations; the names are the locators they play at.
	public enum TankAnimationEventID
	{
		hit_bottom,
		hit_back,
		blast,
		dust_on,
		dust_off,
	}

	public struct TankAnimationStateInfo
	{
		public float clipLength;
	}

	public delegate void TankAnimationEvent(int id);

	public delegate void TankAnimationEventCommand(string commandSyntax);
}
