/*
 * Extension helpers for IPotentialParameter that load accuracy and evasion bonuses from the rival
 * parameter table and copy every value from one parameter set into another.
 */
using brivovio;

namespace Tiger.InGame
{
	public static class PotentialParameterExtensions
	{
		/// <summary> DB の RivalParam から Accuracy と Evasion を設定します。 </summary>
		public static void SetupParameterFromRivalParamDB(this IPotentialParameter myself, uint uid)
		{
			// Only accuracy and evasion are set; all other values on myself keep what they had.
			var rivalParamDB = DBaccessor.DB.Instance.BattleRivalParam[uid];
			myself.AccuracyAdd = rivalParamDB.spec.accuracy;
			myself.EvasionAdd = rivalParamDB.spec.evasion;
		}

		public static void CopyValues(this IPotentialParameter myself, IPotentialParameter copyTo)
		{
			copyTo.AttackAdd = myself.AttackAdd;
			copyTo.DefenseAdd = myself.DefenseAdd;
			copyTo.ReloadAdd = myself.ReloadAdd;
			copyTo.AccuracyAdd = myself.AccuracyAdd;
			copyTo.EvasionAdd = myself.EvasionAdd;
			copyTo.CriticalRateAdd = myself.CriticalRateAdd;
			copyTo.BlockRateAdd = myself.BlockRateAdd;
			copyTo.AttackRateAdd = myself.AttackRateAdd;
			copyTo.DefenseRateAdd = myself.DefenseRateAdd;
			copyTo.ReloadRateAdd = myself.ReloadRateAdd;
            // Array elements are copied into the target's existing arrays rather than sharing
            // them, so each target array must be at least as long as the source.
            myself.VsAttributeDamageRateAdd.CopyTo(copyTo.VsAttributeDamageRateAdd, 0);
			myself.VsAttributeDamageRateSub.CopyTo(copyTo.VsAttributeDamageRateSub, 0);
			myself.ResistBadStatusRateAdd.CopyTo(copyTo.ResistBadStatusRateAdd, 0);
		}

        public static void SetupParameterFromTeamData(this IPotentialParameter myself, Tiger.OutGame.Team teamData)
		{
		}
	}
}
