/*
 * Base for the per-mode animator parameter tables. Subclasses supply state names, state hashes and
 * trigger hashes, while this class holds the float and bool parameter hashes that every mode
 * shares. All hashes are computed once with Animator.StringToHash, so callers can address Animator
 * parameters by int instead of by string.
 */
using UnityEngine;

namespace Tiger.InGame.TankAnimation
{
    /// <summary>
    /// AnimatorのパラメータをHash値から求める
    /// </summary>
    public abstract class TankAnimatorParameter : ITankAnimatorParameter
    {
        /// <summary>
        /// AnimatorのFloatパラメータ群Hash値
        /// </summary>
        private static readonly int[] FloatHashes = {
            Animator.StringToHash("Dump"),
            Animator.StringToHash("Roll"),
            Animator.StringToHash("Sus_Down"),
            Animator.StringToHash("Run_Move"),
            Animator.StringToHash("Knockback"),
        };

        /// <summary>
        /// AnimatorのBoolパラメータ群Hash値
        /// </summary>
        private static readonly int[] BoolHashes = {
            Animator.StringToHash("RUN_STATE"),
        };

        public abstract string GetStateName(TankAnimationID id);

        public abstract int GetHash(TankAnimationID id);

        public abstract int GetTriggerHash(TankAnimationTrigger target);

        protected TankAnimatorParameter()
        {
            
        }

        /// <summary>
        /// Helper for subclass static initialisers: element i of the result is the StringToHash of
        /// stateNames[i], which keeps the name and hash arrays aligned.
        /// </summary>
        protected static int[] CreateHashArray(string[] stateNames)
        {
            int[] hashes = new int[stateNames.Length];
            for (int i = 0; i < stateNames.Length; ++i)
            {
                hashes[i] = Animator.StringToHash(stateNames[i]);
            }
            return hashes;
        }

        public int GetFloatHash(TankAnimationFloat target)
        {
            return FloatHashes[(int)target];
        }

        public int GetBoolHash(TankAnimationBool target)
        {
            // Indexed by the cast TankAnimationBool; any value other than 0 is out of range for
            // this one-entry array.
            return BoolHashes[(int)target];
        }
    }
}
