/*
 * Direction that shows nothing: its length is 0, Update does nothing, and IsFinish turns true as
 * soon as Play runs. Its actor and timing (JustInTime by default) are taken from the constructor
 * unchanged.
 */
namespace Tiger.InGame.Directions
{
    /// <summary>
    /// 空っぽの演出
    /// <para>ロジック上必要だけど演出は何もしたくないパターン用</para>
    /// </summary>
    public class Nil_Direction : IBattleDirection
    {
        private BattleDirectionTyming tyming = BattleDirectionTyming.JustInTime;

        private bool isPlay = false;
        private Actor actor;

        public Nil_Direction(Actor actor, BattleDirectionTyming tyming = BattleDirectionTyming.JustInTime)
        {
            this.tyming = tyming;
            this.actor = actor;
        }

        public Actor GetActor()
        {
            return actor;
        }

        public float GetDirectionLength()
        {
            return 0;
        }

        public BattleDirectionTyming GetTyming()
        {
            return tyming;
        }

        public bool IsFinish()
        {
            return isPlay;
        }

        public void Play()
        {
            isPlay = true;
        }

        public void Update(float elapsedSecond)
        {
        }
    }
}
