/*
 * Maps tank animation ids and triggers to Animator state names and hashes for the raid boss model.
 * Both tables are read by casting the enum value to an index, so their order has to follow
 * TankAnimationID and TankAnimationTrigger. Nil is handled before indexing.
 */
using UnityEngine;

namespace Tiger.InGame.TankAnimation {
/// <summary>
/// Model用アニメーションステートを示す値
/// Unityで設定したハッシュ値を参照する
/// </summary>
public class RaidBossAnimatorParameter : TankAnimatorParameter {
    private static readonly string[] Names = new string[] {
        "frameIN",    // none state
        "run",        // run
        "damage",     // damage
        "crash",      // crash to damage
        "fire_A",     // attack fire right
        "fire_A2",    // attack fire left
        "Start",      // battle start
        "stop",       // Maybe, Battle end
    };

    /// <summary>
    /// Built once from Names, so Hashes shares its order and length.
    /// </summary>
    private static readonly int[] Hashes = TankAnimatorParameter.CreateHashArray(Names);

    private static readonly int[] TriggerHashes = new int[] {
        Animator.StringToHash("start"),
        Animator.StringToHash("stop"),
        Animator.StringToHash("fire"),
        Animator.StringToHash("fire_rapid"), // for currently
        Animator.StringToHash("damage_rapid"),
        Animator.StringToHash("damage_KB_rapid"),
        Animator.StringToHash("Stop2FrameOUT"),
    };

    public RaidBossAnimatorParameter() {
    }

    public override string GetStateName(TankAnimationID id) {
        // Nil gives an empty name, and GetHash gives -1, instead of an index lookup.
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
        // There is no Nil check here: each trigger value is used directly as an index into the
        // seven entries.
        return TriggerHashes[(uint)target];
    }
}
}
