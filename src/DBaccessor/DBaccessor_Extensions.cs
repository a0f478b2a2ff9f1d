using UnityEngine;

using Tiger.InGame;

namespace DBaccessor
{
	/// <summary>
	/// 行動DB
	/// </summary>
    public static class BATTLEACTIONDEF_Extensions
    {
		/// <summary>
		/// 行動の種別がバフであるかどうか
		/// </summary>
		/// <returns><c>true</c>, if buff was ised, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		public static bool IsBuff( this BATTLEACTIONDEF self )
		{
			// processor 10 marks a buff action.
			return 10 == self.processor;
		}

		/// <summary>
		/// 行動の種別がデバフであるかどうか
		/// </summary>
		/// <returns><c>true</c>, if de buff was ised, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		public static bool IsDeBuff( this BATTLEACTIONDEF self )
		{
			return 11 == self.processor;
		}

		/// <summary>
		/// 行動の種別がバフ・デバフのいずれかに該当するかどうか
		/// </summary>
		/// <returns><c>true</c>, if status effect was ised, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
        public static bool IsBuffDebuff( this BATTLEACTIONDEF self )
        {
			// True for processor 10 or 11, the same values IsBuff and IsDeBuff test.
			return self.processor == 11 || 10 == self.processor;
        }

		/// <summary>
		/// 行動の種別が良い状態変化かどうか
		/// </summary>
		/// <returns><c>true</c>, if good status effect was ised, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		public static bool IsGoodStatusEffect( this BATTLEACTIONDEF self )
		{
			return 12 == self.processor;
		}

		/// <summary>
		/// 行動の種別が悪い状態変化かどうか
		/// </summary>
		/// <returns><c>true</c>, if bad status effect was ised, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		public static bool IsBadStatusEffect( this BATTLEACTIONDEF self )
		{
			return 13 == self.processor;
		}

		/// <summary>
		/// 行動の種別が状態変化に該当するかどうか
		/// </summary>
		/// <returns><c>true</c>, if status effect was ised, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		public static bool IsStatusEffect( this BATTLEACTIONDEF self )
		{
			// True for processor 12 or 13, the same values IsGoodStatusEffect and
			// IsBadStatusEffect test.
			return self.processor == 12 || 13 == self.processor;
		}
    }

	//==============================================================

	/// <summary>
	/// 行動パラメータDBの拡張メソッド定義
	/// </summary>
	public static class BattleActionParamExtensions
	{
		/// <summary>
		/// 蘇生効果を含むかどうか
		/// </summary>
		/// <returns><c>true</c>, if revive was hased, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		/// <param name="uid">UID.</param>
		public static bool HasRevive( this BattleActionParam_accessor self, uint uid )
		{
			// For an unknown uid the indexer returns a default record, and its effects array may
			// be null here.
			return HasRevive( self[uid] );
		}

		/// <summary>
		/// 指示されたパラメータが蘇生効果を含むかどうか
		/// </summary>
		/// <returns><c>true</c>, if revive was hased, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		public static bool HasRevive( this BATTLEACTIONPARAM self )
		{
			// Goes through every effect slot; any single slot with action 317 is enough to count
			// as a revive.
			for( int itrEffect = 0; itrEffect < self.effects.Length; ++itrEffect)
			{
				if( self.effects[ itrEffect ].action == 317u )
				{
					return true;
				}
			}
			return false;
		}
	}
	//==============================================================

	/// <summary>
	/// AI行動DBの拡張メソッド定義
	/// </summary>
	public static class BattleAIExtensions
	{
		/// <summary>
		/// 空行動を意味するかどうか
		/// </summary>
		/// <returns><c>true</c>, if nil was ised, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		/// <param name="uid">UID.</param>
		public static bool IsNil( this BattleAI_accessor self, uint uid )
		{
			// Only uid 0 means an empty action; the accessor itself is not consulted.
			return 0 == uid;
		}

		/// <summary>
		/// 行動が可能かどうか
		/// </summary>
		/// <returns><c>true</c>, if trying was ised, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		public static bool IsTryable( this BATTLEAI_CONDITION self )
		{
			// A positive count means uses are left; a negative one means unlimited, so only 0
			// blocks the action.
			return 0 < self.executeLimit || self.IsUnlimited();
		}

		/// <summary>
		/// 回数制限なしかどうか
		/// </summary>
		/// <returns><c>true</c>, if unlimited was ised, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		public static bool IsUnlimited( this BATTLEAI_CONDITION self )
		{
			return 0 > self.executeLimit;
		}

		/// <summary>
		/// AI行動の行動確率で勝てるかどうか
		/// </summary>
		/// <returns><c>true</c>, if lottery rate was ised, <c>false</c> otherwise.</returns>
		/// <param name="self">Self.</param>
		public static bool IsWin( this BATTLEAI_CONDITION self )
		{
			// Each call draws a new random result, so calling it twice for one decision can give
			// two different answers.
			return RandomValueGenerator.Instance.IsWin( self.rate );
		}

		/// <summary>
		/// AI行動の行動確率を合計する
		/// </summary>
		/// <returns>The actions rate.</returns>
		/// <param name="self">Self.</param>
		public static int SumActionsRate( this BATTLEAI_ACTIONS[] self )
		{
			// Plain int sum with no overflow check; an empty array gives 0. Example: rates 30, 50,
			// 20 give 100.
			int rate = 0;
			for( int itrTable = 0; itrTable < self.Length; ++itrTable )
			{
				rate += self[ itrTable ].rate;
			}
			return rate;
		}
	}
}
