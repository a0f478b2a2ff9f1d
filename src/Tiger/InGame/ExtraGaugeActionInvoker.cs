/*
 * Readies an actor's extra action when the actor can use it and the given query judges the action
 * worth taking, then disables the extra switch in the battle UI.
 */
using DBaccessor;
using Tiger.Common;



namespace Tiger.InGame{
	public class ExtraGaugeActionInvoker : IGaugeActionInvoker{
		public bool TryReady( Actor readTo, IActionQuery query){
			if (!CanUseAction (readTo)) {
				return false;
			}
			// CanUseAction has already required HasExtra, so the uid checked here is the extra's
			// action uid and never the fallback 0.
			if (!query.IsDeserveAction (readTo, GetActionUid (readTo))) {
				return false;
			}
			UI.BattleFixUI.Instance.SetEnableExtraSwitch(false, readTo);
			BattleManager.Instance.ActionProcessor.ExtraAttackReady (readTo);
			return true;	
		}

		protected bool CanUseAction( Actor watchTo ){

			uint ignoreStunFlag = 0;
			if (watchTo.IsStunExtra (ref ignoreStunFlag)) {
				return false;
			}
			if (!watchTo.HasExtra) {
				return false;
			}

			return watchTo.Extra.IsExecutable;
		}

		protected uint GetActionUid( Actor watchTo){
			return watchTo.HasExtra ? watchTo.Extra.ActionUid : 0;
		}

	}
}
