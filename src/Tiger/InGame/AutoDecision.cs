/*
 * Decides an automatic action for an actor when the user's battle settings have auto mode on.
 * TryDecide tries an extra attack first and falls back to ordering a random usable skill,
 * returning true as soon as one of them is requested. Both paths check execute permission against
 * the same settings object before handing anything to the battle manager's action processor.
 */
using Tiger.InGame.UI;

namespace Tiger.InGame
{
	public class AutoDecision : IBotDecision
	{
		private IBattleUserSetting userSettings;

		public AutoDecision( IBattleUserSetting userSettings )
		{
			this.userSettings = userSettings;
		}

		/// <summary>
		/// Returns false without acting when auto is off; otherwise true only if one of the two
		/// attacks was requested.
		/// </summary>
		public bool TryDecide( Actor actor )
		{
			if ( !IsAuto() ) {
				return false;
			}

			if ( TryExecuteExtraAttack( actor ) ) {
				return true;
			}

			if ( TryExecuteHardAttack( actor ) ) {
				return true;
			}

			return false;
		}

		protected bool TryExecuteExtraAttack( Actor actor )
		{
			if ( !CanUseExtraOnAuto() ) {
				return false;
			}

			if ( !actor.IsExecutableExtraAction( false ) ) {
				return false;
			}

			if ( !HasExecutePermission() ) {
				Log( "実行権限がありません.アクションの実行リクエストをスキップします." );
				return false;
			}

			Log( "Invoke ExtraAttack by Actor[{0}]", actor.JoinTeam.teamIndex );
			// The actor's extra switch is turned off before the extra attack is readied.
			BattleFixUI.Instance.SetEnableExtraSwitch(false, actor);
			BattleManager.Instance.ActionProcessor.ExtraAttackReady( actor );

			return true;
		}

		private bool TryExecuteHardAttack(Actor actor)
		{
			int usableSlotIndex = actor.GetRandomUsableSkillSlotIndex();
			// -1 means the actor has no usable skill slot, so no skill is ordered.
			if ( usableSlotIndex == -1 ) {
				return false;
			}

			if ( !HasExecutePermission() ) {
				Log( "実行権限がありません.アクションの実行リクエストをスキップします." );
				return false;
			}

			if ( !BattleManager.Instance.ActionProcessor.CanOrderSkill( actor, usableSlotIndex ) ) {
				return false;
			}

			Log( "Invoke HardAttack by Actor[{0}]", actor.JoinTeam.teamIndex );
			BattleManager.Instance.ActionProcessor.OrderSkill( actor, usableSlotIndex );

			return true;
		}

		protected bool HasExecutePermission()
		{
			// With no settings object permission is granted; otherwise this side may act if the
			// settings are its own or their owner is no longer alive.
			if (userSettings == null)
				return true;

			return userSettings.IsMine() || !userSettings.IsAliveOwner();
		}

		private bool IsAuto()
		{
			return userSettings != null && userSettings.IsAuto();
		}

		private bool CanUseExtraOnAuto()
		{
			return userSettings != null && userSettings.CanUseExtraOnAuto();
		}

		private void Log( string format, params object[] param )
		{
		}
	}
}
