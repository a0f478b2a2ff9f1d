namespace Tiger.InGame.UI
{
	// Names of a side's fade-in and fade-out animator groups.
	[System.Serializable]
	public struct FadeGroupNameConfiguration
	{
		public string fadeInName;
		public string fadeOutName;

		public static readonly FadeGroupNameConfiguration Default = new FadeGroupNameConfiguration { fadeInName = "FadeIn", fadeOutName = "FadeOut" };
	}
}
