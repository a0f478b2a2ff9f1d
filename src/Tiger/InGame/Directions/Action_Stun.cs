/*
 * Plays a stun reaction on the actor that was hit. Play shows the action's common effect when the
 * hit landed, updates the reaction UI and, for active skills, cancels a combo slot and resets its
 * gauge. It then waits one second.
 */
namespace Tiger.InGame.Directions
{
    using DBaccessor;
    using brivovio;

    /// <summary>被ダメージ時のスタン演出.</summary>
    public class Action_Stun : IBattleDirection
    {
        private DirectionUtility.ReactionUIDesc reactionData;
        private const float  DirectionSecond = 1f;

        private Actor receiver;
        private TankView actorView;
        private uint commonEffectUid;

        private TimeWait time;
        private bool isPlay;

        private bool isSubGaugeAmount;

        /// <summary>コンストラクタ.</summary>
        public Action_Stun(Actor receiver, DirectionUtility.ReactionUIDesc reactionDesc, bool isActiveSkill)
        {
            this.reactionData = reactionDesc;
            this.isSubGaugeAmount = isActiveSkill;
            this.receiver = receiver;
            this.actorView = BattleManager.Instance.Views.GetTankView(receiver);
            // The effect id comes from the action definition row named in the reaction data; a
            // value of 0 means no effect is played.
            var actionDef = DB.Instance.BattleActionDef[this.reactionData.actionDefUid];
            this.commonEffectUid = actionDef.commonEffect;
            this.time = new TimeWait(DirectionSecond, null, BattleDirectionTyming.OnLastInActor);
            this.isPlay = false;
        }

        /// <summary>演出が終了したか判断する.</summary>
        public bool IsFinish()
        {
            // IsFinish stays false until Play has run, whatever the timer reports.
            return (this.isPlay) && (this.time.IsFinish());
        }

        /// <summary>演出の初期化時に1度だけ実行する.</summary>
        public void Play()
        {
            // The effect needs a landed hit, a valid tank view and a positive effect id.
            if (this.reactionData.isHit && this.actorView.IsValid() && (0 < this.commonEffectUid))
            {
                this.actorView.PlayCommonEffect(commonEffectUid);
            }

            DirectionUtility.OnReceivedUI(this.receiver, this.reactionData);

            // The gauge reduction runs only when the direction was built with isActiveSkill set.
            if (this.isSubGaugeAmount)
            {
                int CacheSlotID = 0;
                // When no slot is found, nothing is cancelled or reset, and the timer still
                // starts.
                if (BattleManager.Instance.ActionProcessor.TryGetAdditionalActionSlotIndex(this.receiver, 2, out CacheSlotID))
                {
                    BattleManager.Instance.ActionProcessor.ComboReadyCancel(this.receiver, CacheSlotID);
                    //該当スロットのゲージを減算する。

                    int nCost = DB.Instance.BattleActionDef.get_arg1(214);
                    // The cost is stored as a whole number and divided by 100 in fixed decimal, so
                    // a stored 50 becomes 0.5.
                    TBFixedDecimal fDecCost = new TBFixedDecimal(nCost) / new TBFixedDecimal(100);
                    this.receiver.ActiveSkill.Reset(CacheSlotID, fDecCost);
                    BattleManager.Instance.Views.FixUI.MightApplyGauges(this.receiver);
                }
            }

            this.time.Play();
            this.isPlay = true;
        }

        /// <summary>演出の更新.</summary>
        public void Update(float elapsedSecond)
        {
            this.time.Update(elapsedSecond);
        }

        /// <summary>演出全体の時間を返す.</summary>
        public float GetDirectionLength()
        {
            // Returns the constant directly rather than asking the timer.
            return DirectionSecond;
        }

        /// <summary>演出に関係しているActorクラスを返す.</summary>
        public Actor GetActor()
        {
            return this.receiver;
        }

        /// <summary>演出の開始タイミングを返す.</summary>
        public BattleDirectionTyming GetTyming()
        {
            return BattleDirectionTyming.OnLastInActor;
        }
    }
}
