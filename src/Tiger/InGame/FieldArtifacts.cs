namespace Tiger.InGame
{
	// What FieldBuilder made for one team's field.
	public struct FieldArtifacts
	{
		public MapScroll scroller;
		public SkydomeRotation skydome;
		public AssignLocator tanksLocator;
		public CameraController cameraController;
		public MapEffectController mapEffector;
	}
}
