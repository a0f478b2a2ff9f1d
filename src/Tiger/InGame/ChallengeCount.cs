/*
 * Accumulates per-battle challenge statistics in serializable fields and packs them into an int
 * array indexed by challenge_log_def for sending. Counters only grow between Clear calls.
 * BeginRecordTime and EndRecordTime bracket the battle, and GetSendData derives the elapsed time
 * from those two stamps.
 */
using System;
using DBaccessor;
using Caltenex.WebNetwork;
using brivovio;
using Tiger.InGame.UI;
using UnityEngine;

namespace Tiger.InGame
{
	/// <summary> ゲーム内でのログを溜めてサーバへ送る構造体 </summary>
	[Serializable]
	public class ChallengeCount
	{
		/// <summary>
		/// Length of both per-member arrays; memberIndex passed to CountExtraAttack or CountSkill
		/// must be 0 to 4, or indexing throws.
		/// </summary>
		private const int MemberNum = 5;

		// 送る値
		[SerializeField]
		private int Kill;
		[SerializeField]
		private int Death;
		[SerializeField]
		private int ExtraAttack;
		[SerializeField]
		private int Skill;
		[SerializeField]
		private int Skill_Heal;
		[SerializeField]
		private int Skill_Attack;
		[SerializeField]
		private int ExtraAttack_Finish;
		[SerializeField]
		private int Continue;
		[SerializeField]
		private int Turn;
		[SerializeField]
		private int[] Skill_member = new int[MemberNum];
		[SerializeField]
		private int[] ExtraAttack_member = new int[MemberNum];
		[SerializeField]
		private int Breakdown;
        [SerializeField]
        private int Max_Damage;
        [SerializeField]
        private int Total_Damage_Taken;

        [SerializeField]
        private long Begin_LocalUnix;
		[SerializeField]
		private long End_LocalUnix;

        [SerializeField]
		private int Bad_Status_Taken;

		/// <summary> コンストラクタ </summary>
		public ChallengeCount()
		{
			// The field initializers have already allocated the per-member arrays, so Clear's loop
			// can zero them here.
			Clear();
		}

		/// <summary> クリア </summary>
		public void Clear()
		{
			Kill = 0;
			Death = 0;
			ExtraAttack = 0;
			Skill = 0;
			Skill_Heal = 0;
			Skill_Attack = 0;
			ExtraAttack_Finish = 0;
			Continue = 0;
			Turn = 0;
			for ( int i = 0; i < MemberNum; ++i ) {
				Skill_member [i] = 0;
				ExtraAttack_member [i] = 0;
			}
			Breakdown = 0;
            Max_Damage = 0;
            Total_Damage_Taken = 0;
			Bad_Status_Taken = 0;
			Begin_LocalUnix = 0;
			End_LocalUnix = 0;
		}

		/// <summary> キルカウント </summary>
		public void CountKill()
		{
			Kill++;
		}

		/// <summary> デスカウント </summary>
		public void CountDeath()
		{
			Death++;
		}

		/// <summary> 超電撃カウント </summary>
		public void CountExtraAttack( int memberIndex )
		{
			ExtraAttack += 1;
			ExtraAttack_member [memberIndex] += 1;
		}

		/// <summary> スキルカウント </summary>
		public void CountSkill( int memberIndex, uint battleActionParamId )
		{
			Skill += 1;
			Skill_member [memberIndex] += 1;

			// スキルの種類
			switch (DB.Instance.BattleActionParam.get_battle_skill_def (battleActionParamId))
			{
			case battle_skill_def.ENEMY_DAMAGE:
				// 攻撃スキル
				Skill_Attack++;
				break;

			case battle_skill_def.SELF_HEAL:
				// 回復スキル
				Skill_Heal++;
				break;
			}
		}

		/// <summary> コンティニューカウント </summary>
		public void CountContinue()
		{
			Continue++;
		}

		/// <summary> バトル終了時 </summary>
		public void BattleFinish( int turnNum, bool isExtraAttack )
		{
			Turn = turnNum;
			// Overwritten, not accumulated: the last call decides the turn count and whether the
			// finish was an extra attack (1) or not (0).
			ExtraAttack_Finish = isExtraAttack ? 1 : 0;
		}

		/// <summary> 編成画面に戻った </summary>
		public void CountBreakDown()
		{
			Breakdown++;
		}

		/// <summary> 最大ダメージを記録する </summary>
		public void MightRecordMaxDamage( int damage )
		{
			if (Max_Damage < damage)
			{
				Max_Damage = damage;
			}
		}

		public void AddDamageTaken( int damage )
		{
			// Summed in long so the int total cannot wrap. For example, 2,147,483,000 plus 1,000
			// gives 2,147,484,000, which exceeds int.MaxValue and is stored as 2,147,483,647.
			long newVal = (long)Total_Damage_Taken + damage;
			Total_Damage_Taken = 2147483647 < newVal
				? int.MaxValue
				: (int)newVal;
		}

		public void MightCountStatusEffect( uint actionDefUid )
		{
			if (DB.Instance.BattleActionDef.IsBadStatusEffect(actionDefUid))
			{
				Bad_Status_Taken++;
			}
		}

		/// <summary> バトル開始 </summary>
		public void BeginRecordTime()
		{
			Begin_LocalUnix = Utility.ToUnixTime(System.DateTime.Now);
		}

		/// <summary> バトル終了 </summary>
		public void EndRecordTime()
		{
			End_LocalUnix = Utility.ToUnixTime(System.DateTime.Now);
		}

		private int CalculateRecordTime()
		{
			// Clamped to int.MaxValue like the damage total; both stamps come from DateTime.Now,
			// so the result follows the local clock.
			long diff = End_LocalUnix - Begin_LocalUnix;
			return 2147483647 < diff
				? int.MaxValue
				: (int)diff;
		}

		/// <summary> 送信情報を渡す </summary>
		public int[] GetSendData( out int dstBattleSecond )
		{
			dstBattleSecond = CalculateRecordTime();
			// Slots are addressed by challenge_log_def values, so each of those must be below
			// GetSize() + 1; slots not assigned below stay 0.
			int[] vals = new int [ DB.Instance.BattleChallengeId.GetSize() + 1u ]; // チャレンジログとバトル処理時間
			vals [ ( int )challenge_log_def.EXTRA_ATTACK ] = ExtraAttack;
			vals [ ( int )challenge_log_def.SKILL ] = Skill;
			vals [ ( int )challenge_log_def.SKILL_ATTACK ] = Skill_Attack;
			vals [ ( int )challenge_log_def.SKILL_HEAL ] = Skill_Heal;
			vals [ ( int )challenge_log_def.EXTRA_ATTACK_FINISH ] = ExtraAttack_Finish;
			vals [ ( int )challenge_log_def.CONTINUE_COUNT ] = Continue;
			vals [ ( int )challenge_log_def.BREAKDOWN ] = Breakdown;
            vals [ ( int )challenge_log_def.MAX_DAMAGE ] = Max_Damage;
            vals [ ( int )challenge_log_def.TOTAL_DAMAGE_TAKEN ] = Total_Damage_Taken;
            vals [ ( int )challenge_log_def.BAD_STATUS_TAKEN ] = Bad_Status_Taken;
            vals [ ( int )challenge_log_def.BATTLE_TIME ] = dstBattleSecond;

			return vals;
		}
	}
}
