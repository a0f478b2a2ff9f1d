/*
 * Stop-mode table of Animator state names and trigger hashes, looked up by the int value of
 * TankAnimationID and TankAnimationTrigger; the float and bool hashes come from the base class.
 */
using UnityEngine;

namespace Tiger.InGame.TankAnimation
{
    /// <summary>
    /// 停止用アニメーションパラメタ
    /// </summary>
    public class StopTankAniamtionParameter : TankAnimatorParameter
    {

        /// <summary>
        /// The order must follow the TankAnimationID values, because each lookup indexes this array
        /// by the cast id.
        /// </summary>
        private static readonly string[] Names = {
            "frameIN", "run", "damage", "crash", "fire_A", "fire_A", "Start", "stop"
        };

        /// <summary>
        /// Computed once when the type loads, so Hashes[i] is always the hash of Names[i].
        /// </summary>
        private static readonly int[] Hashes = CreateHashArray(Names);

        private static readonly int[] TriggerHashes = {
            Animator.StringToHash("start")
            , Animator.StringToHash("stop")
            , Animator.StringToHash("fire")
            , Animator.StringToHash("fire_rapid")
            , Animator.StringToHash("damage_rapid")
            , Animator.StringToHash("damage_KB_rapid")
            , Animator.StringToHash("Stop2FrameOUT")
        };

        public StopTankAniamtionParameter()
        {
            
        }

        public override string GetStateName(TankAnimationID id)
        {
            // Nil gives an empty string and never indexes the array; any other id beyond the
            // array's length throws IndexOutOfRangeException.
            return TankAnimationID.Nil == id ? string.Empty : Names[(int)id];
        }

        public override int GetHash(TankAnimationID id)
        {
            // Nil gives -1 instead of a hash, so callers can tell that there is no state.
            return TankAnimationID.Nil == id ? -1 : Hashes[(int)id];
        }

        public override int GetTriggerHash(TankAnimationTrigger target)
        {
            return TriggerHashes[(int)target];
        }
    }
}
