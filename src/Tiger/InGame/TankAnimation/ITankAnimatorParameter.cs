/*
 * Contract that maps tank animation ids and parameter enums to Animator state names and hashes;
 * AnimatorMode picks which shared implementation answers.
 */
namespace Tiger.InGame.TankAnimation
{
    /// <summary>
    /// AnimatorのParameter情報
    /// </summary>
    public interface ITankAnimatorParameter
    {
        string GetStateName(TankAnimationID id);

        int GetHash(TankAnimationID id);

        int GetTriggerHash(TankAnimationTrigger target);

        int GetFloatHash(TankAnimationFloat target);

        int GetBoolHash(TankAnimationBool target);
    }
}
