/*
 * Ends the active skill for every listed actor in a single Play call and finishes at once, with
 * zero length and no actor of its own. Its timing comes from the constructor, OnLastInActor by
 * default.
 */
namespace Tiger.InGame.Directions
{
    public class CleanupActiveSkill : IBattleDirection
    {
        private Actor[] executors;
        private bool    isProcessed;
        private BattleDirectionTyming tyming;

        /// <summary>コンストラクタ.</summary>
        public CleanupActiveSkill(BattleDirectionTyming tyming = BattleDirectionTyming.OnLastInActor, params Actor[] hardAttackExecutors)
        {
            // With no actors passed, params gives an empty array, so Play only marks the direction
            // done.
            this.executors = hardAttackExecutors;
            this.isProcessed = false;
            this.tyming = tyming;
        }

        /// <summary>演出が終了したか判断する.</summary>
        public bool IsFinish()
        {
            return this.isProcessed;
        }

        /// <summary>演出の初期化時に1度だけ実行する.</summary>
        public void Play()
        {
            for (int i = 0; i < this.executors.Length; ++i)
            {
                BattleManager.Instance.OnEndActiveSkill(this.executors[i]);
            }
            // The direction is finished as soon as the notifications have been sent; Update does
            // nothing.
            this.isProcessed = true;
        }

        /// <summary>演出の更新.</summary>
        public void Update(float elapsedSecond)
        {
        }

        /// <summary>演出全体の時間を返す.</summary>
        public float GetDirectionLength()
        {
            return 0f;
        }

        /// <summary>演出に関係しているActorクラスを返す.</summary>
        public Actor GetActor()
        {
            return null;
        }

        /// <summary>演出の開始タイミングを返す.</summary>
        public BattleDirectionTyming GetTyming()
        {
            return this.tyming;
        }
    }
}
