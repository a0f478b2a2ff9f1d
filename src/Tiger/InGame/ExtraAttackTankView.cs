/*
 * Shows one tank for the extra attack: a stop-mode animator drives its animation, and an event
 * controller built from the battle database plays effects when the tank's animation events report
 * an id. The constructor wires the event callback, calls StopOnPlayAnimation, then plays the
 * frame-in animation. Dispose releases only the animator.
 */
using System;
using DBaccessor;
using Tiger.InGame.DataAccessor;
using UnityEngine;

namespace Tiger.InGame
{
    /// <summary>
    /// エクストラアタックをプレイするために戦車を簡易的に表示するクラス
    /// </summary>
    public class ExtraAttackTankView : IDisposable
    {
        /// <summary>
        /// Set to null after disposal, so later Dispose calls do nothing.
        /// </summary>
        private TankAnimator _animator;
        
        private TankEventController _evController;
        private TankEventArgs _evArgList;

        public ExtraAttackTankView(uint tankInfoUid, GameObject tank)
        {
            //アニメーション系の生成
            _animator = new TankAnimator(tank, TankAnimatorExtensions.GetTankAnimationParameter(TankAnimatorExtensions.AnimatorMode.Stop));

            //エフェクト系の生成
            TankEventArgs.Desc desc = new TankEventArgs.Desc();
            desc.stageCategoryAccessor = new TankEventStageCategory(DB.Instance.BattleWaveParam);
            desc.actionCategoryAccessor = new TankEventActionCategory(DB.Instance.BattleActionParam);

            _evArgList = new TankEventArgs(desc);
            // Needs BattleManager.Instance.Info to hold a current stage wave before construction.
            _evArgList.SetWave(BattleManager.Instance.Info.Stage.CurrentWave.uid);
            _evArgList.SetActionCategory(3);
            TankEventBuilder evBuilder = new TankEventBuilder(DB.Instance.TankEvent);
            // The same Nil team is given to the user, locators and effect controller.
            TeamID myTeam = TeamID.Nil;
            evBuilder
                .SetUser(myTeam, tankInfoUid)
                .SetLocators(new TankLocatorList(myTeam, tank))
                .SetEffectController(new TankEffectController(myTeam, 20u))
                .SetEventArgList(_evArgList)
                .SetOptionalEventOnFire(null);
            _evController = TankEventController.Create(evBuilder);

            //アニメーションイベント受け渡しのコンポーネントを取得し
            TankAnimationEventReceiver tankBehavior = tank.GetComponent<TankAnimationEventReceiver>();
            // Without this component no effects play, but the frame-in animation still runs.
            if (tankBehavior != null)
            {
                //エフェクトを再生するイベントを追加
                tankBehavior.AddOnAnimationEvent(MightPlayParticle);
            }
            _evController.StopOnPlayAnimation();
            _animator.Play(TankAnimationID.FrameIn, 0f);//登場アニメを再生
        }

        ~ExtraAttackTankView()
        {
            // Lets the animator be released even if Dispose was never called; the null check makes
            // a second call harmless.
            Dispose();
        }

        /// <summary>
        /// アニメーションイベントによって戻ってきたid値によって再生するエフェクトを決める
        /// </summary>
        /// <param name="id">エフェクトのId</param>
        private void MightPlayParticle(int id)
        {
            // The animation event's id goes straight to the controller, with 0 as the second
            // argument.
            _evController.Play(id, 0);
        }

        public void Dispose()
        {
            if (_animator != null)
            {
                _animator.Dispose();
                _animator = null;
            }
        }
    }
}
