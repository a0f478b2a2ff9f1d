using UniRx;

namespace Tiger.InGame
{
	// The device's spec settings for a battle (its frame rate). None exists unless one is made,
	// and the battle then runs at its fallback rate.
	public class SpecSettings
	{
		public static SpecSettings Instance { get; private set; }

		public IntReactiveProperty fps = new IntReactiveProperty(60);

		public void Reset()
		{
			if (Instance == this) Instance = null;
		}
	}
}
