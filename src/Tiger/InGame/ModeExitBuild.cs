/*
 * Maps the current battle mode to the IModeExit that Close uses to decide result staging and where
 * the scene goes after the battle.
 */
using Tiger.Common;

namespace Tiger.InGame {
    /// <summary>
    /// simple factory
    /// </summary>
    public class ModeExitBuild {
        public IModeExit Build(GameStatus.BattleMode mode) {
			switch (mode) {
				case GameStatus.BattleMode.Single: return new State.SingleExit();
				case GameStatus.BattleMode.Multi:  return new MultiExit();
				case GameStatus.BattleMode.PvP:    return new PvPModeExit();
				case GameStatus.BattleMode.Raid:   return new RaidModeExit();
				default:                           break;
			}
			// Any mode not listed falls back to NilExit, which goes straight home without result
			// staging.
			return new NilExit();
		}
	}
}
