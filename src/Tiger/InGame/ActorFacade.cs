/*
 * Static helpers that switch an actor between manual and automatic control and update its name
 * plate and auto notice to match. They also turn a disconnected player's actor into automatic
 * play. Each helper returns early when the actor or the BattleManager instance is null.
 * OnDisconnect runs its steps in order: mark the actor disconnected, allow extra actions on auto,
 * reset the gauges, freeze gauge updates with the Nil updater, blind the gauges in the UI, then
 * SwitchAI.
 */
using UnityEngine;
using Tiger.InGame.UI;

namespace Tiger.InGame
{
    public static class ActorFacade
    {
        /// <summary>
        /// AI切り替えをする＆対応したビューに状態を与えます
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="isEnable"></param>
        public static void SwitchAI( Actor actor, bool isEnable)
        {
            if (null == actor) { return; }

			BattleManager mgr = BattleManager.Instance;
            if (null == mgr){ return; }

            mgr.Info.User.SetAuto(actor, isEnable);

			SwitchAIView( actor, isEnable );
        }

		public static void SwitchAIView( Actor actor, bool isEnable )
		{
			if (null == actor) { return; }

			BattleManager mager = BattleManager.Instance;

			// 念の為

			if (null == mager) { return; }

            // In multiplayer the name plate is shown and the auto notice follows isEnable; in
            // single play both are hidden whatever isEnable is.
            if (Common.GameStatus.IsMulti)
            {
                mager.Views.FixUI.SetNamePlate(actor, true);
                mager.Views.FixUI.SetAutoNotice(actor, isEnable);
            }
            else
            {
                mager.Views.FixUI.SetNamePlate(actor, false);
                mager.Views.FixUI.SetAutoNotice(actor, false);
            }
		}


		/// <summary>
		/// 指定したActorに対し、切断したプレイヤーの処理を施します。
		/// </summary>
		/// <param name="actor"></param>
		public static void OnDisconnect( Actor actor )
		{
			if( null == actor) { return; }

			BattleManager mgr = BattleManager.Instance;
			if( null == mgr){ return; }

			UserInfo userInfo = mgr.Info.User;
			if (null == userInfo){ return; }
			
			// 自動化
			userInfo.Disconnect(actor);

			// 追加行動使用の許可を出す
			userInfo.SetCanUseExtraOnAuto(actor,true);

			// ゲージをリセットする
			actor.ActiveSkill.Reset();
			// The gauges are reset before the updater is replaced, so the Nil updater leaves them
			// at their reset state during UpdateGauges.
			if (actor.HasExtra)
			{
				actor.Extra.Reset();
			}

			// ゲージを更新しないようにする
			actor.OverwriteGaugeUpdater( Additional.NilAdditionalGaugeUpdate.Instance );

			// ブラインド
			mgr.Views.FixUI.SetBlindAdditionalActionGauges(actor, true);

			// AI変更
			ActorFacade.SwitchAI( actor, true );
		}
    }
}
