/*
 * Core and Potential make up an IBattleParameter. Core holds level, HP and combat stats with
 * resistance arrays. Potential holds additions to attack, defense, reload, accuracy, evasion,
 * critical and block, plus per-attribute damage rates. Rates and resistances use the fixed-point
 * TBFixedDecimal, and each block has getters keyed by attribute uid and a Clear.
 */
using brivovio;

namespace Tiger.InGame
{
	public interface ICoreParameter
	{
		uint Lv { get; set; }
		int MaxHP { get; set; }
		int HP { get; set; }
		/// <summary>
		/// Read-only, unlike the other stats of this block.
		/// </summary>
		TBFixedDecimal HPRate { get; }
		int Attack { get; set; }
		int Defense { get; set; }
		int Reload { get; set; }
		int Recast { get; set; }
		int Critical { get; set; }
		int Block { get; set; }
		int[] ResistBadStatus { get; set; }
		TBFixedDecimal[] ResistAttributes { get; set; }
		TBFixedDecimal GetResist(uint attributeUid);
		void Clear();
	}

	public interface IPotentialParameter
	{
		int AttackAdd { get; set; }
		int DefenseAdd { get; set; }
		int ReloadAdd { get; set; }
		int AccuracyAdd { get; set; }
		int EvasionAdd { get; set; }
		TBFixedDecimal AttackRateAdd { get; set; }
		TBFixedDecimal DefenseRateAdd { get; set; }
		TBFixedDecimal ReloadRateAdd { get; set; }
		int CriticalRateAdd { get; set; }
		int BlockRateAdd { get; set; }
		TBFixedDecimal[] VsAttributeDamageRateAdd { get; set; }
		TBFixedDecimal[] VsAttributeDamageRateSub { get; set; }
		int[] ResistBadStatusRateAdd { get; set; }
		TBFixedDecimal GetVsAttributeDamageRateAdd(uint attributeUid);
		TBFixedDecimal GetVsAttributeDamageRateSub(uint attributeUid);
		void Clear();
	}

	public interface IBattleParameter
	{
		ICoreParameter Core { get; }
		IPotentialParameter Potential { get; }
	}
}
