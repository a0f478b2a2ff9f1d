/*
 * A gauge updater that can be switched on and off, advanced by elapsed seconds on each Update.
 */
namespace Tiger.InGame.Additional
{
	public interface IAdditionalGaugeUpdate
	{
		bool IsEnable();
		void SetEnable(bool isEnable);
		void Update(float elapsedSecond);
	}
}
