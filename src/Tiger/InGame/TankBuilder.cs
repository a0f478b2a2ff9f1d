/*
 * Collects tank creation settings through setter calls. Create then instantiates the body and
 * wires the locators, effect controller, event builder and attached UI into a TankView. Finally it
 * registers that view with the battle view. The setters only store values and Create reads them,
 * so they must be called before Create; teamId defaults to Nil.
 */
using DBaccessor;
using UnityEngine;
using Tiger.Common;
using Tiger.InGame.UI;

namespace Tiger.InGame
{
    /// <summary>
    /// ビューとコードを作ってくれるビルダー
    /// </summary>
    public class TankBuilder
    {
        protected BattleObjectLife lifespan;
        protected Actor actor;
        protected GameObject bodyPrefab;
        protected SplitView renderView;
        protected uint tankInfoUidForSE;
        protected TeamID teamId = TeamID.Nil;
        protected BattleFixUI fixUI;


        public void SetTeam(TeamID id)
        {
            teamId = id;
        }

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        public void SetBody(GameObject bodyPrefab)
        {
            this.bodyPrefab = bodyPrefab;
        }

        public void SetLifeSpan(BattleObjectLife lifespan)
        {
            this.lifespan = lifespan;
        }

        public void SetOnView(SplitView view)
        {
            this.renderView = view;
        }
        
        public void SetTankInfoUIDForSE(uint uid)
        {
            this.tankInfoUidForSE = uid;
        }

        public virtual TankView Create(BattleView view)
        {
            var body = BattleObjectList.Instantiate(this.bodyPrefab, this.lifespan);

            // Rival tanks in a raid get no attached UI, so the SetTarget step below is skipped for
            // them.
            var attachUI = (GameStatus.IsRaid && teamId == TeamID.Rival)  ? null : TankAttachUI.GetInstance();

            // SE設定
            var seEventBuilder = new TankEventBuilder(DB.Instance.TankEvent);
            
            // The locators and the effect controller are created per tank and shared by the event
            // builder and the TankView.
            var locatorList = new TankLocatorList(teamId, body);


            var effectController = new TankEffectController(teamId);
            // Chained setup: the builder gets the tank uid, the actor's event argument list, the
            // locators and the effect controller.
            seEventBuilder.SetUser(teamId, this.tankInfoUidForSE)
                .SetEventArgList(actor.TankAnimationEventArgs)
                .SetLocators(locatorList)
                .SetEffectController( effectController );

            var viewObj = new TankView(
                                        this.tankInfoUidForSE,
                                        body,
                                        locatorList,
                                        effectController,
                                        seEventBuilder,
                                        attachUI
                                      );

            // ビューに登録
            view.AddTankView(this.actor, viewObj);

            // After registration, new views start stopped and hidden; showing and playing them is
            // left to later callers.
            viewObj.StopAnimation();
            viewObj.SetVisible(false);


            if( null != attachUI )
            {
                // The UI follows the view's center locator within the split view given to
                // SetOnView.
                attachUI.SetTarget(viewObj.CenterLocator, this.renderView, this.actor);
            }

            return viewObj;
        }

    }
}
