/*
 * A rider fixed to a tank locator, with its head, visibility and animator.
 */
namespace Tiger.InGame
{
	public interface IMountableCharacter
	{
		UnityEngine.Transform Head { get; }
		MountLocator GetLocatorType();
		void Mount(UnityEngine.Transform locator);
		void SetVisible(bool isVisible);
		TankAnimator CreateAnimationController();
	}
}
