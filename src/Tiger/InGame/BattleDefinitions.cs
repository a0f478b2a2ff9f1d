/*
 * Fixed battle limits, AI condition and tank event codes, and team-slot rules. Team slots run from
 * forward to back to reserve: indices below 3 are forward, those below MaxSortieTeamMemberCount
 * are starting members, and the rest are reserve.
 */
namespace Tiger.InGame
{
	using System;
	using DBaccessor;

	public static class BattleDefinitions
	{
		/// <summary>
		/// Equals the number of named AdditionalActionGauge members.
		/// </summary>
		public static readonly int AdditionalActionGaugeCount = Enum.GetNames(typeof(AdditionalActionGauge)).Length;
		public static readonly int MaxCommandCountPerAction   = 4;                                                      // 一つの行動に持ちうる最大のコマンド数
		public static readonly int MaxCommandUnitCountPerCommand = 10;                                                   // 1つのコマンドで持ちうる最大のコマンド単位数

		public const    int MaxSortieTeamMemberCount = 5;
		public const    int MaxActorCountInWave      = 10;                                                              // 一つのウェーブで持ちうる最大のActor数
		public const    int MaxForwardCount          = 3;                                                               // 最大前衛人数。最大後衛人数は総数マイナスこの数
		/// <summary>
		/// Forward 3 plus back 2 equals MaxSortieTeamMemberCount.
		/// </summary>
		public const    int MaxBackCount             = 2;
		public const    int ExtraSlotMax             = 1;                                                               // ゲージ解放に依存しないエキスパンドスロット数。増やすならここを変更
		public const    int ActiveSlotMax            = 2;                                                               // アクティブスロット最大数
		public const    int PassiveSlotMax           = 4;                                                               // パッシブスロット最大数。パッシブはエキストラとアクティブと別に枠がある

		// BattleAI condition types
		public enum NpcActCondition : uint
		{
			/// <summary>
			/// Each member reuses its BATTLEAICONDITIONTYPE value, so casting between the two enums
			/// keeps the value.
			/// </summary>
			Ping = BATTLEAICONDITIONTYPE.Default,
			Self_LifeThreshold = BATTLEAICONDITIONTYPE.Self_UnderHp,
			Self_Sick = BATTLEAICONDITIONTYPE.Self_SickStatusEffect,
			PassedTurn = BATTLEAICONDITIONTYPE.Self_PassedTurn,
			IsFullOfExtra = BATTLEAICONDITIONTYPE.Self_FullOfExtraGauge,
			Our_LifeThreshold = BATTLEAICONDITIONTYPE.OwnTeam_UnderHp,
			Our_Sick = BATTLEAICONDITIONTYPE.OwnTeam_SickStatusEffect,
			Our_AliveTanks = BATTLEAICONDITIONTYPE.OwnTeam_TankCount,
			Target_LifeThreshold = BATTLEAICONDITIONTYPE.RivalTeam_UnderHp,
			Target_AliveTanks = BATTLEAICONDITIONTYPE.RivalTeam_TankCount,
			ResetChain = BATTLEAICONDITIONTYPE.WaitOrder,
		}

		// TankEvent.func
		public enum TankEventFunction : uint
		{
			Nil,
			Play,
			Stop,
		}

		public enum TankEvents : uint
		{
			OnFire = TANKEVENT.Fire,
		}

		/// <summary>
		/// This literal matches MaxForwardCount: indices 0 to 2 are forward and all others are
		/// back.
		/// </summary>
		public static BattlePosition GetPosition(int teamIndex){ return teamIndex < 3 ? BattlePosition.Forward : BattlePosition.Back; }

		public static bool IsStartingMember(uint index)
		{
			// This check and IsReserveMember split at the same bound, so every index is exactly
			// one of the two.
			return index < BattleDefinitions.MaxSortieTeamMemberCount;
		}

		public static bool IsReserveMember(uint index)
		{
			return index >= BattleDefinitions.MaxSortieTeamMemberCount;
		}
	}
}
