/*
 * What a battle mode does at each way out: KPI, game end and retire.
 */
namespace Tiger.InGame
{
	public interface IModeExit
	{
		void OnKpi();
		void OnGame();
		void OnRetire();
		bool NeedsResultStaging(bool isRetire);
		void Dispose();
	}
}
