/*
 * Burn or sick tick direction with a fixed 0.5 s length and OnLastInActor timing. Play shows the
 * action's common effect and applies the damage through DirectionUtility.OnReceivedDamage, so
 * displayed HP and gauges change at that moment, and it reports finished right after.
 */
using Tiger.Common;
using DBaccessor;


namespace Tiger.InGame.Directions
{
    /// <summary>
    /// 燃焼/病気状態によるダメージリアクション
    /// </summary>
    public class Reaction_BurnSick : IBattleDirection
    {
        DirectionUtility.ReactionUIDesc reactionData;
        bool isPlay = false;
        Actor receiver = null;
        TankView actorView = null;

        public Reaction_BurnSick(Actor receiver, DirectionUtility.ReactionUIDesc reactionDesc)
        {
            this.receiver = receiver;
            reactionData = reactionDesc;
            // The tank view is looked up once at construction and reused by Play.
            actorView = BattleManager.Instance.Views.GetTankView(receiver);
        }

        public bool IsFinish()
        {
            return isPlay;
        }

        public Actor GetActor()
        {
            return receiver;
        }

        public float GetDirectionLength()
        {
            return 0.5f;
        }

        public BattleDirectionTyming GetTyming()
        {
            return BattleDirectionTyming.OnLastInActor;
        }

        public void Play()
        {
            uint commonEffect = DBaccessor.DB.Instance.BattleActionDef.get_commonEffect(reactionData.actionDefUid);
            // A common-effect id of 0 means there is none, and only the damage is applied.
            if ( 0 < commonEffect ) this.actorView.PlayCommonEffect( commonEffect );
            DirectionUtility.OnReceivedDamage(receiver, reactionData);
            isPlay = true;
        }

        public void Update(float elapsedSecond)
        {
        }
    }
}
