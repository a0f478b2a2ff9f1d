/*
 * Splits setup and copying of a BattleParameter into the same call on its Core part and then its
 * Potential part. CopyValues passes each part of copyTo to the matching part of myself.
 */
using Tiger.OutGame;

namespace Tiger.InGame
{
    public static class BattleParameterExtensions
    {
        public static void SetupFromRivalParamDB( this BattleParameter myself, uint uid )
        {
            myself.Core.SetupParameterFromRivalParamDB( uid );
            myself.Potential.SetupParameterFromRivalParamDB( uid );
        }

        public static void CopyValues( this BattleParameter myself, BattleParameter copyTo )
        {
            myself.Core.CopyValues( copyTo.Core );
            myself.Potential.CopyValues( copyTo.Potential );
        }

        public static void SetupFromOutGameData( this BattleParameter myself, Team teamData )
        {
            myself.Core.SetupParameterFromTeamData( teamData );
            myself.Potential.SetupParameterFromTeamData( teamData );
        }
    }
}
