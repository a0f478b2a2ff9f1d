namespace Tiger.InGame
{
	// Indexes the eight-entry state-name tables of the TankAnimatorParameter subclasses (6 is the
	// battle start, which nothing plays); the shots play the fire states. Nil stays last, at 8.
	public enum TankAnimationID
	{
		FrameIn,
		Run,
		Damage,
		Crash,
		FireA,
		FireB,
		Shoot_C = FireA,
		Shoot_D = FireB,
		Stop = 7,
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
