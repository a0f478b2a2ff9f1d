/*
 * Charge reaction: Play plays common effect 22 on the receiver's tank, the one OnActionDischarge
 * stops, and starts a 1-second countdown. Update runs the countdown down toward 0, and the
 * direction finishes only after Play once it reaches 0.
 */
using Tiger.Common;
using UnityEngine;

namespace Tiger.InGame.Directions
{
    /// <summary>
    /// チャージ（気合）リアクションを再生するクラス
    /// </summary>
    public class Reaction_Charge : IBattleDirection
    {
        private const float DirectionSecond = 1;
        private Actor receiver = null;
        private TankView actorView = null;
        
        private bool isPlay = false;
        private float leftSecond = 0;

        /// <summary>
        /// チャージエフェクトも発生するリアクション演出
        /// </summary>
        /// <param name="receiver">リアクションを受けたアクター</param>
        public Reaction_Charge(Actor receiver)
        {
            this.receiver = receiver;
            actorView = BattleManager.Instance.Views.GetTankView(receiver);
        }

        public void Play()
        {
            isPlay = true;
            leftSecond = DirectionSecond;
            if ( null != receiver ) actorView.PlayCommonEffect( 22 );
        }

        public void Update(float elapsedSecond)
        {
            // Clamped at 0 so IsFinish's test holds once time runs out.
            leftSecond = Mathf.Max(leftSecond - elapsedSecond, 0);
        }

        public bool IsFinish()
        {
            // False before Play even though leftSecond starts at 0.
            return isPlay && 0 >= leftSecond;
        }

        public float GetDirectionLength()
        {
            return DirectionSecond;
        }

        public Actor GetActor()
        {
            return receiver;
        }

        public BattleDirectionTyming GetTyming()
        {
            return BattleDirectionTyming.OnLastInActor;
        }
    }
}
