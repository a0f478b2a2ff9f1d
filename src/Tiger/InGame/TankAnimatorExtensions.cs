/*
 * Two extension classes link Animator with the tank animation parameters. AnimatorExtensions reads
 * the time of the playable graph's root. It also finds a clip length for a TankAnimationID by
 * matching its state name against the controller's clip names. TankAnimatorExtensions holds one
 * shared parameter object per AnimatorMode and the enum counts that size lookup tables such as
 * TankAnimatorInfo's.
 */
using System;
using Tiger.InGame.TankAnimation;
using UnityEngine;
using UnityEngine.Playables;

namespace Tiger.InGame
{
    public static class AnimatorExtensions
    {

        /// <summary>
        /// 戦車で定義している戦車用アニメーションの再生時間を取得
        /// 
        /// Unity5.6からAnimator以下にあるPlayableGraph情報がpublicになったので利用
        /// </summary>
        /// <returns></returns>
        public static float GetTime(this Animator myself)
        {
            // An Animator whose graph has no root playable reports 0 and never calls
            // GetRootPlayable.
            if (0 == myself.playableGraph.GetRootPlayableCount())
            {
                return 0.0f;
            }

            var rootPlayable = myself.playableGraph.GetRootPlayable(0);
            // GetTime returns a double, which is narrowed to float here.
            return (float)rootPlayable.GetTime();
        }

        /// <summary>
        /// 戦車のアニメーションに紐付くステートの情報を取得
        /// </summary>
        public static TankAnimationStateInfo GetStateInfo( this Animator myself, TankAnimationID id, ITankAnimatorParameter parameter )
        {
            // 戦車IDからアニメーションステート名を取得
            // 戦車のアニメーションに紐づくゲームオブジェクトのアニメータ情報から該当のステートのクリップを検索
            var stateName = parameter.GetStateName(id);

            // The name overrides apply before the clip search. A state named fire_A2 searches for
            // fire_A_long. Otherwise FireA and FireB search for fire_A, whatever name the
            // parameter table gave.
            if("fire_A2" == stateName)
            {
                stateName = "fire_A_long";
            }
            else if(id == TankAnimationID.FireA || id == TankAnimationID.FireB)
            {
                stateName = "fire_A";
            }

            var info = new TankAnimationStateInfo();
            // clipLength stays 0 when no clip name matches.
            info.clipLength = 0.0f;

            // クリップ検索
            var runtimeController = myself.runtimeAnimatorController;
            AnimationClip[] animationClips = runtimeController.animationClips;
            AnimationClip animClip = null;

            for (int i = 0; i < animationClips.Length; ++i)
            {
                animClip = animationClips[i];
                if (null == animClip)
                {
                    continue;
                }
                
                // The match is a case-insensitive substring test and the first hit wins. For
                // example, stateName fire_A matches both Tank_FIRE_A_long and Tank_fire_A,
                // whichever comes first in animationClips. An empty name (Nil) matches the first
                // non-null clip, because IndexOf of an empty string returns 0.
                if(0 > animClip.name.IndexOf(stateName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                info.clipLength = animClip.length;
                break;
            }

            return info;
        }
    }

    public static class TankAnimatorExtensions
    {
        /// <summary>
        /// 戦車アニメーションIDの要素数
        /// </summary>
        public static readonly int AnimationNum = Enum.GetNames(typeof(TankAnimationID)).Length - 1;

        /// <summary>
        /// アニメーショントリガーの要素数
        /// </summary>
        public static readonly int TriggerNum = Enum.GetNames(typeof(TankAnimationTrigger)).Length;

        /// <summary>
        /// ランして通常走り&停止してる間の撃つアニメーション切り替えありの場合のモード。
        /// </summary>
        private static ITankAnimatorParameter RunModeAnimationParameter = new RunTankAniamtionParameter();

        /// <summary>
        /// Static instances: every caller asking for the same mode gets the same object.
        /// </summary>
        private static ITankAnimatorParameter StopModeAnimationParameter = new StopTankAniamtionParameter();

        private static ITankAnimatorParameter RaidBossAnimationParameter = new RaidBossAnimatorParameter();

        /// <summary>
        /// アニメーターのパラメータ引数を返す。自分は静的なのでシングルトンモード時は利用しないでください。
        /// </summary>
        public static ITankAnimatorParameter GetTankAnimationParameter(this AnimatorMode mode)
        {
            // An AnimatorMode value outside the three cases returns null.
            ITankAnimatorParameter param = null;
            switch (mode)
            {
                case AnimatorMode.Stop:
                    param = StopModeAnimationParameter;
                    break;
                case AnimatorMode.Run:
                    param = RunModeAnimationParameter;
                    break;
                case AnimatorMode.RaidBoss:
                    param = RaidBossAnimationParameter;
                    break;
                default:
                    break;
            }

            return param;
        }

        public enum AnimatorMode
        {
            Stop,
            Run,
            RaidBoss,
        }

    }
}
