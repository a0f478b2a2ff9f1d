/*
 * Runs at the start of an actor's turn. For actors where IsAliveOwner is false, it moves the
 * active skill clock forward, and the extra skill clock if present, by a fixed table value and
 * refreshes the gauge UI. The actor then tries its bot action choice.
 */
namespace Tiger.InGame {
	/// <summary>
	/// TurnBaseにて、ターンが開始されたときに処理します。
	/// </summary>
	public class TurnBegin : ITurnBegin {
		public TurnBegin() {
		}

		public virtual void OnTurnBegin(Actor actor) {
			MightChargeAdditionalGauges(actor);


			actor.TryBotDecideAction();
		}

		// パラメータの更新を行います.
		private void MightChargeAdditionalGauges(Actor actor) {
			// 味方操作キャストは、電力チャージの際は、ゲージが回復しないので、ここでは処理しません
			if (BattleManager.Instance.Info.User.IsAliveOwner(actor)) {
				return;
			}

			// チャージ時間計算.
			var charge = DBaccessor.DB.Instance.CommonKeyValue.FixedValue(20025); // 係数経過時間 チャージその他すべて.
			actor.ActiveSkill.ClockForward(charge); // アクティブスキルと、

			if(actor.HasExtra) {
				actor.Extra.ClockForward(charge); // エクストラスキルに適用する.
			}

			// 行動順を再度ソートするために必要な情報を、TurnBeginで行う.
			BattleManager.Instance.Views.FixUI.MightApplyGauges(actor);
		}
	}
}
