/*
 * Gives the same lookup tables as the raid boss parameters, for the running tank model. Several
 * ids share a state: both fire ids use fire_B and the battle-end id reuses run, so they resolve to
 * the same hash. The last trigger is Run2FrameOUT.
 */
using UnityEngine;

namespace Tiger.InGame.TankAnimation {
/// <summary>
/// Model用アニメーションステートを示す値
/// Unityで設定したハッシュ値を参照する
/// </summary>
public class RunTankAniamtionParameter : TankAnimatorParameter {
    private static readonly string[] Names = new string[] {
        "frameIN_Run",        // none state
        "run",          // run
        "damage_run_KB",      // damage
        "crash",        // crash to damage
        "fire_B",        // attack fire right
        "fire_B",        // attack fire left
        "Start",        // battle start
        "run",          // Maybe, Battle end
    };

    private static readonly int[] Hashes = TankAnimatorParameter.CreateHashArray(Names);

    /// <summary>
    /// Indexed by the trigger value cast to uint, so the order has to follow TankAnimationTrigger.
    /// </summary>
    private static readonly int[] TriggerHashes = new int[] {
        Animator.StringToHash("start"),
        Animator.StringToHash("stop"),
        Animator.StringToHash("fire"),
        Animator.StringToHash("fire_rapid"), // for currently
        Animator.StringToHash("damage_rapid"),
        Animator.StringToHash("damage_KB_rapid"),
        Animator.StringToHash("Run2FrameOUT"),
    };

    public RunTankAniamtionParameter() {
    }

    public override string GetStateName(TankAnimationID id) {
        // Nil gives an empty name, and GetHash below gives -1 for it.
        return (TankAnimationID.Nil == id)
            ? (string.Empty)
            : (Names[(uint)id]);
    }

    public override int GetHash(TankAnimationID id) {
        return (TankAnimationID.Nil == id)
            ? (-1)
            : (Hashes[(uint)id]);
    }

    public override int GetTriggerHash(TankAnimationTrigger target) {
        return TriggerHashes[(uint)target];
    }
}
}
