/*
 * Replays the queued status-effect results of one receiver, one every IntervalSecond. The marker
 * from StatusEffectHistory gives how many to show, and each shown result is dequeued and passed to
 * DirectionUtility.OnReceivedStatusEffect. Play shows the action's common effect and the first
 * result at once, or a fail message when none are marked. Update shows the rest until the count
 * reaches 0, and the direction finishes once Play has run and leftSecond is 0.
 */
using Tiger.Common;
using DBaccessor; 
using UnityEngine;

namespace Tiger.InGame.Directions
{
    /// <summary>
    /// ステータス効果を解除するリアクション
    /// </summary>
    public class Reaction_ClearStatusEffect : IBattleDirection
    {
        private const float DirectionSecond = 1;
        private const float IntervalSecond = 0.5f;
        
        private DirectionUtility.ReactionUIDesc reactionData;
        private Actor receiver = null;
        private TankView actorView = null;
        private uint commonEffectUid = 0;
        private bool isOnlyUI = false;
        private float textIntervalSecond = 0;
        
        private bool isPlay = false;
        private float leftSecond = 1;
        
        private CommandMark marker;
        
        /// <summary>
        /// リアクション演出
        /// </summary>
        /// <param name="isOnlyUI">UI(文字)のみ表示(演出なし)</param>
        public Reaction_ClearStatusEffect(Actor receiver, DirectionUtility.ReactionUIDesc reactionDesc, bool isOnlyUI)
        {
            reactionData = reactionDesc;
            this.isOnlyUI = isOnlyUI;
            
            this.receiver = receiver;
            this.actorView = BattleManager.Instance.Views.GetTankView(receiver);

            this.marker = BattleManager.Instance.ToolBox.StatusEffectHistory.GetMarkedVisualizeCount(receiver);
            this.commonEffectUid = DBaccessor.DB.Instance.BattleActionDef.get_commonEffect(marker.actionDefUid);
            // UI-only finishes at once. Otherwise it lasts 0.5 s per mark with a 1 s floor: 3
            // marks give 1.5 s and 1 mark gives 1 s.
            this.leftSecond = isOnlyUI ? 0 : Mathf.Max(1, IntervalSecond * marker.visualizeCount);
            this.isPlay = false;
        }

        public bool IsFinish()
        {
            return isPlay && 0 >= leftSecond;
        }

        public void Play()
        {
            // An actor with no displayed HP, or UI-only mode, plays nothing here; the direction is
            // still marked as played.
            if ( 0 < receiver.CurrentHPForUI && false == isOnlyUI )
            {
                if ( reactionData.isHit && actorView.IsValid() && 0 < commonEffectUid)
                {
                    actorView.PlayCommonEffect( commonEffectUid );
                }

                // With no marks left, a non-hit message is shown instead.
                if ( false == PlayStatusEffect() )
                {
                    DirectionUtility.OnFailStatusEffect( this.receiver );
                }

                // The next result is shown 0.5 s after this one.
                textIntervalSecond = IntervalSecond;
            }

            isPlay = true;
        }

        public void Update(float elapsedSecond)
        {
            leftSecond = Mathf.Max(leftSecond - elapsedSecond, 0);
            // Keeps dequeuing while marks remain. In UI-only mode textIntervalSecond stays 0, so
            // an Update with marks left dequeues at once.
            if ( 0 < marker.visualizeCount )
            {
                textIntervalSecond -= elapsedSecond;
                if ( 0 >= textIntervalSecond )
                {
                    PlayStatusEffect();
                    // Adding the interval keeps the cadence: 0.6 s elapsed after 0.5 leaves -0.1,
                    // and the next wait becomes 0.4.
                    textIntervalSecond += IntervalSecond;
                }
            }
        }

        public float GetDirectionLength()
        {
            // Reports 1 or 0 no matter how long leftSecond actually runs, e.g. 1.5 s for 3 marks.
            return isOnlyUI ? 0 : DirectionSecond;
        }

        public Actor GetActor()
        {
            return receiver;
        }

        public BattleDirectionTyming GetTyming()
        {
            return BattleDirectionTyming.OnLastInActor;
        }


        #region メソッド

        private bool PlayStatusEffect()
        {
            // No marks left means no dequeue, and false is returned.
            if ( 0 >= marker.visualizeCount ) return false;

	        var result = BattleManager.Instance.ToolBox.StatusEffectHistory.Dequeue( receiver );
            DirectionUtility.OnReceivedStatusEffect( receiver, result );
	        // Only results whose CanWhileNext() is false use up a mark; the others are shown
	        // without lowering the count.
	        if ( ! result.CanWhileNext() ) marker.visualizeCount--;

            return true;
        }

        #endregion
    }
}
