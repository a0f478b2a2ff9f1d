/*
 * Static helpers through which battle directions push action results into the UI and the displayed
 * battle state. Reaction classes build a ReactionUIDesc and pass it to OnReceivedDamage,
 * OnReceivedHeal, OnReceivedRevive or OnReceivedStatusEffect, and each of these first calls
 * OnReceivedUI to show the reaction text. The HP shown on screen is kept in the actor's
 * CurrentHPForUI, which heal, damage and revive read or clamp before refreshing the tank view and
 * the fixed UI. Status-effect icons go to the fixed UI for own-team actors or in raid mode, and to
 * the tank's attached UI otherwise. OnDown and OnAppliedDamage keep the extra-action gauges and
 * the knock-out bookkeeping in step.
 */
using Tiger.Common;
using Tiger.InGame.UI;
using UnityEngine;

namespace Tiger.InGame.Directions
{
    /// <summary>
    ///     リアクションや演出時にゲームロジックへ反映する際に利用されるユーティリティです.
    /// </summary>
    public static class DirectionUtility
    {
        /// <summary>
        ///     自身の行動結果( Critical,Block,Effective,Nil,... )のどのリアクションが優先されるかを返す.
        /// </summary>
        /// <param name="unit"> 自身の行動を管理したユニット </param>
        /// <returns> リアクションのタイプ </returns>
        public static ReactionType GetReactionType ( BattleCommandUnit unit )
        {
            // Checks run in priority order and the first match returns: the processor-31 test
            // beats losing, losing beats avoid, avoid beats critical or block, and those beat the
            // chemistry sign.
            if ( DBaccessor.DB.Instance.BattleActionDef.get_processor ( unit.RootCommand.ActionDefUid ) == 31 ) return ReactionType.EffectClear;
            if ( unit.IsLosing ) return ReactionType.Fail;
            if ( unit.IsAvoid ) return ReactionType.Avoid;

            // Critical and Block count only when exactly one of them is set. With both true they
            // cancel, so a critical block with Chemistry 2 falls through and returns Effective.
            if ( unit.IsCritical != unit.IsBlock )
                if ( unit.IsCritical )
                    return ReactionType.Critical;
                else if ( unit.IsBlock )
                    return ReactionType.Block;

            // A positive chemistry gives Effective, a negative one gives NotEffective, and zero
            // gives Default.
            if ( 0 < unit.Chemistry ) return ReactionType.Effective;
            if ( 0 > unit.Chemistry ) return ReactionType.NotEffective;
            return ReactionType.Default;
        }

        /// <summary>
        ///     指定アクターへ対するダメージ/リカバリーリアクションのテキストやSEを表示させます.
        /// </summary>
        /// <param name="receiver"> 指定アクター </param>
        /// <param name="desc"> リアクション用データ </param>
        public static void OnReceivedUI ( Actor receiver, ReactionUIDesc desc )
        {
            if ( receiver == null ) return;

            // The message plays on a miss too; isHit is passed along so the view can tell hits
            // from misses.
            BattleManager.Instance.Views.PlayReactionMessage ( desc.actionDefUid, desc.reactionType, desc.amount, receiver, desc.isHit );

            // Only a hit cancels the receiver's readied combo or extra attack, and only when the
            // action table marks the action as the matching stun kind.
            if ( desc.isHit )
            {
                if ( DBaccessor.DB.Instance.BattleActionDef.IsStunActiveSkill ( desc.actionDefUid ) ) BattleManager.Instance.ActionProcessor.ComboReadyCancel ( receiver );

                if ( DBaccessor.DB.Instance.BattleActionDef.IsStunExtra ( desc.actionDefUid ) ) BattleManager.Instance.ActionProcessor.ExtraAttackReadyCancel ( receiver );
            }
        }

        /// <summary>
        ///     ステータス効果のアイコンを表示させます.
        /// </summary>
        /// <param name="receiver"> 対象 </param>
        /// <param name="actionDefUid"> 行動ID </param>
        /// <param name="isRemove"> true: 消す </param>
        public static void SwitchStatusEffectIcon ( Actor receiver, uint actionDefUid, bool isRemove )
        {
            var effectIconResource = DBaccessor.DB.Instance.BattleActionDef.get_effectIconResource ( actionDefUid );
            // Actions with no icon resource (0) never add or remove an icon.
            if ( effectIconResource == 0u ) return;

            var teamId = receiver.JoinTeam.teamId;
            // Own-team actors, and every actor in raid mode, keep their icons in the fixed UI
            // keyed by actor. Any other actor uses its tank's attached UI, and nothing happens if
            // there is no tank view or attached UI.
            if ( teamId == TeamID.Own || GameStatus.IsRaid )
            {
                var fixUI = BattleManager.Instance.Views.FixUI;
                if ( isRemove )
                    fixUI.RemoveStatusEffect ( receiver, actionDefUid );
                else
                    fixUI.AddStatusEffect ( receiver, actionDefUid );
            }
            else
            {
                var tankView = BattleManager.Instance.Views.GetTankView ( receiver );
                if ( tankView != null && null != tankView.attachUI )
                    if ( isRemove )
                        tankView.attachUI.RemoveStatusEffect ( actionDefUid );
                    else
                        tankView.attachUI.AddStatusEffect ( actionDefUid );
            }
        }

        /// <summary>
        ///     ステータス効果のアイコンを全て削除します.
        /// </summary>
        /// <param name="receiver"> 対象 </param>
        public static void ClearStatusEffectIcon ( Actor receiver )
        {
            // Routes the clear with the same team and raid test as SwitchStatusEffectIcon, so
            // icons are cleared in the same place they were added.
            var teamId = receiver.JoinTeam.teamId;
            if ( teamId == TeamID.Own || GameStatus.IsRaid )
            {
                var fixUI = BattleManager.Instance.Views.FixUI;
                fixUI.ClearStatusEffect ( receiver );
            }
            else
            {
                var tankView = BattleManager.Instance.Views.GetTankView ( receiver );
                if ( tankView != null && null != tankView.attachUI ) tankView.attachUI.ClearStatusEffect();
            }
        }

        public static void OnReceivedStatusEffect ( Actor receiver, StatusEffectResult result )
        {
            // Status effects carry no amount. Every condition except Miss counts as a hit, and
            // only Clear gets the EffectClear reaction; every other condition gets Nil.
            var desc = new ReactionUIDesc
            {
                actionDefUid = result.actionDefUid,
                amount = 0,
                isHit = StatusEffectResult.Condition.Miss != result.condition,
                reactionType = result.condition == StatusEffectResult.Condition.Clear ? ReactionType.EffectClear : ReactionType.Nil
            };

            // The reaction text is shown only for results whose CanWhileNext() is false. The icon
            // step below still runs for a hit either way.
            if ( ! result.CanWhileNext() ) OnReceivedUI ( receiver, desc );

            // Misses leave the icons alone. For a hit, IsRemove() decides whether the action's
            // icon is removed or added.
            if ( desc.isHit ) SwitchStatusEffectIcon ( receiver, desc.actionDefUid, result.IsRemove() );
        }

        public static void OnFailStatusEffect ( Actor receiver )
        {
            // Every other field keeps its default (uid 0, amount 0), so OnReceivedUI shows a
            // non-hit message and never cancels a combo or extra attack.
            var desc = new ReactionUIDesc { isHit = false };
            OnReceivedUI ( receiver, desc );
        }

        /// <summary>
        ///     指定アクターが回復した場合に動作する処理をまとめたメソッドです.
        /// </summary>
        /// <param name="receiver"> 指定アクター </param>
        /// <param name="desc"> リアクション用データ </param>
        public static void OnReceivedHeal ( Actor receiver, ReactionUIDesc desc )
        {
            if ( receiver == null ) return;

            var amount = desc.amount;
            OnReceivedUI ( receiver, desc );
            // A miss shows the message and stops there, so displayed HP and bars are untouched.
            if ( ! desc.isHit ) return;

            // The new HP is clamped between MinValueHp and the actor's MaxHP. For example, 80
            // shown, 50 healed and MaxHP 100 gives 100.
            receiver.CurrentHPForUI = BattleCalculator.Clamp ( receiver.CurrentHPForUI + amount, CoreParameter.MinValueHp, receiver.CurrentSpec.Core.MaxHP );

            var tankView = BattleManager.Instance.Views.GetTankView ( receiver );
            // The tank view plays common effect 2 and its attached bar is refilled. The fixed UI
            // below is updated independently, even if there is no tank view.
            if ( tankView.IsValid() )
            {
                tankView.PlayCommonEffect ( 2 );
                if ( null != tankView.attachUI ) tankView.attachUI.OnHeal ( receiver.CurrentHPForUI, receiver.CurrentSpec.Core.MaxHP );
            }

            var fixUI = BattleFixUI.Instance;
            if ( null != fixUI ) fixUI.Heal ( receiver, receiver.CurrentHPForUI, receiver.CurrentSpec.Core.MaxHP );
        }

        /// <summary>
        ///     再出撃時に動作する処理をまとめたメソッドです.
        /// </summary>
        /// <param name="receiver"> 指定アクター </param>
        /// <param name="desc"> リアクション用データ </param>
        public static void OnReceivedRevive ( Actor receiver, ReactionUIDesc desc )
        {
            if ( receiver == null ) return;

            // On a miss only the message is shown, and the knock-out state is kept.
            OnReceivedUI ( receiver, desc );
            if ( ! desc.isHit ) return;
            var amount = desc.amount;

            //ゲージ内のHPバー等を再設定
            BattleManager.Instance.Director.ClearCrash ( receiver ); //ノックアウト状態を解除する.
            // The knock-out is cleared first. Then the attached UI is rebuilt from the receiver
            // and its bar is set to the current displayed HP.
            var tankView = BattleManager.Instance.Views.GetTankView ( receiver );
            if ( tankView.IsValid() && null != tankView.attachUI )
            {
                tankView.attachUI.Initialize ( receiver );
                tankView.attachUI.OnHeal ( receiver.CurrentHPForUI, receiver.CurrentSpec.Core.MaxHP );
            }

            var fixUI = BattleFixUI.Instance;
            if ( null != fixUI )
            {
                fixUI.Heal ( receiver, receiver.CurrentHPForUI, receiver.CurrentSpec.Core.MaxHP );
                // The revived actor's team slot index hides that slot's reinforcement prompt, the
                // one OnDown shows.
                fixUI.Reinforce.Hide ( (uint)receiver.JoinTeam.teamIndex );
                fixUI.MightApplyGauges ( receiver );
                // When IsAliveOwner is false for this actor, its additional-action gauges stay
                // blinded after the revive.
                if ( ! BattleManager.Instance.Info.User.IsAliveOwner ( receiver ) ) fixUI.SetBlindAdditionalActionGauges ( receiver, true );
                // In multiplayer, the extra switch is released only for an own-team actor that
                // IsMineActor marks as this user's.
                if ( GameStatus.IsMulti && TeamID.Own == receiver.JoinTeam.teamId && BattleManager.Instance.Info.User.IsMineActor ( receiver ) ) fixUI.ReleaseExtraSwitch();
            }
        }

        /// <summary>
        ///     指定アクターがダメージを受けた場合に動作する処理をまとめたメソッドです.
        /// </summary>
        /// <param name="receiver"> 指定アクター </param>
        /// <param name="desc"> リアクション用データ </param>
        public static int OnReceivedDamage ( Actor receiver, ReactionUIDesc desc )
        {
            if ( receiver == null ) return 0;

            var amount = desc.amount;
            // Unlike heal, damage applies to HP even on a miss; the amount decides the effect.
            OnReceivedUI ( receiver, desc );

            // Taken before HP is lowered, so the return value is the damage that fit in the
            // displayed HP. For example, 30 HP shown and 50 damage returns 30, while 80 HP shown
            // returns 50.
            var adjusted = brivovio.TBMath.Min ( receiver.CurrentHPForUI, amount );
            // The upper bound here is CoreParameter.MaxValueHp, not the actor's MaxHP as in heal.
            // The lower bound MinValueHp absorbs any overkill.
            receiver.CurrentHPForUI = BattleCalculator.Clamp ( receiver.CurrentHPForUI - amount, CoreParameter.MinValueHp, CoreParameter.MaxValueHp );

            var tankView = BattleManager.Instance.Views.GetTankView ( receiver );
            if ( tankView.IsValid() && null != tankView.attachUI ) tankView.attachUI.OnDamage ( receiver.CurrentHPForUI, receiver.CurrentSpec.Core.MaxHP );

            // With zero damage the fixed UI is not touched, though the tank's attached bar above
            // is still refreshed.
            if ( 0 != amount )
            {
                var fixUI = BattleManager.Instance.Views.FixUI;
                if ( null != fixUI )
                {
                    fixUI.MightApplyGauges ( receiver );
                    fixUI.Damage ( receiver, receiver.CurrentHPForUI, receiver.CurrentSpec.Core.MaxHP );
                    // In raid mode, damage to a rival recomputes the raid's running total and
                    // shows it.
                    if ( GameStatus.IsRaid && receiver.JoinTeam.teamId == TeamID.Rival )
                    {
                        var raid = BattleManager.Instance.Info.Raid;
                        raid.UpdateTotalDamage();
                        fixUI.ApplyRaidTotalDamage ( raid.TotalDamage );
                    }
                }
            }

            return adjusted;
        }

        /// <summary>
        ///     指定アクターが与えたダメージによるリアクションを処理します.
        /// </summary>
        /// <param name="applier"> 指定アクター </param>
        /// <param name="receivedTo"> ダメージを受けるアクター </param>
        /// <param name="damage"> ダメージの値 </param>
        public static void OnAppliedDamage ( Actor applier, Actor receivedTo, int damage )
        {
            if ( applier == null ) return;
            // Zero damage adds no extra gauge. Otherwise the quantity comes from applier, receiver
            // and damage, is stored on the applier, and its gauges are redrawn.
            if ( 0 != damage )
            {
                var quantity = ExtraGaugeCalculator.CalculateQuantityByAppliedDamage ( applier, receivedTo, damage );
                applier.SavingExtraGaugeCoolTime ( quantity );

                var fixUI = BattleFixUI.Instance;
                if ( null != fixUI ) fixUI.MightApplyGauges ( applier );
            }
        }

        /// <summary>
        ///     戦闘不能になった場合に動作する処理をまとめたメソッドです.
        /// </summary>
        /// <param name="assailant">攻撃で大破させた側</param>
        /// <param name="victim">攻撃で大破した側</param>
        public static void OnDown ( Actor assailant, Actor victim )
        {
            // A null actor maps to TeamID.Nil, which skips that side's gauge refresh below.
            var assailantTeam = null == assailant ? TeamID.Nil : assailant.JoinTeam.teamId;
            var victimTeam = null == victim ? TeamID.Nil : victim.JoinTeam.teamId;
            // Every running effect on the victim's tank is stopped before any gauge or UI work.
            var victView = BattleManager.Instance.Views.GetTankView ( victim );
            if ( victView != null ) victView.StopAllEffect();

            var fixUI = BattleFixUI.Instance;
            Actor actor = null;
            var teamInfo = BattleManager.Instance.Info.Team;
            if ( assailantTeam != TeamID.Nil ) // assailant is nil at victim died of the automatic resistance.
            {
                var assailantCount = teamInfo.GetMemberNum ( assailantTeam );
                // Refreshes the gauges of every member on the assailant's team that is present and
                // not knocked out; the loop below does the same for the victim's team.
                for ( uint memberIndex = 0; memberIndex < assailantCount; memberIndex++ )
                {
                    actor = teamInfo.GetMember ( assailantTeam, memberIndex );
                    if ( actor == null || actor.IsKnockOut ) continue;
                    if ( null != fixUI ) fixUI.MightApplyGauges ( actor );
                }
            }

            if ( victimTeam != TeamID.Nil )
            {
                var victimCount = teamInfo.GetMemberNum ( victimTeam );
                for ( uint memberIndex = 0; memberIndex < victimCount; memberIndex++ )
                {
                    actor = teamInfo.GetMember ( victimTeam, memberIndex );
                    if ( actor == null || actor.IsKnockOut ) continue;
                    if ( null != fixUI ) fixUI.MightApplyGauges ( actor );
                }
            }

            // A rival victim triggers the item-drop effect when drops are allowed. An own victim
            // shows the reinforcement prompt at its slot while the team has a reserve whose sortie
            // is not done.
            if ( victimTeam == TeamID.Rival && GameStatus.CanDropItem ) fixUI.ItemDropEffect ( victim );
            if ( victimTeam == TeamID.Own && teamInfo.ExistsReserve ( victimTeam ) && ! teamInfo.IsDoneOfReserveSortie ( victimTeam ) ) fixUI.Reinforce.Show ( (uint)victim.JoinTeam.teamIndex );

            // The victim's queued skill orders are dropped and its charge is cleared, so no
            // pending action survives the knock-out.
            BattleManager.Instance.ActionProcessor.RemoveSkillOrder ( victim.JoinTeam.teamId, (uint)victim.JoinTeam.uniqueId );
            victim.ChargeClear();

            if ( null != fixUI )
            {
                fixUI.SetActiveStandbyImage ( victim, false ); //待機を終了.(直前の行動選択の余韻を残さないように)
                // The second call, with index 1, turns off the victim's other standby image too.
                fixUI.SetActiveStandbyImage ( victim, false, 1 );
                fixUI.MightApplyGauges ( victim );
                fixUI.UpdateExtraSwitchInteraction();
                // The extra switch is released only when no own-team member can still run an extra
                // action.
                if ( ! IsAnyExtraFull() ) fixUI.ReleaseExtraSwitch();
            }
        }

        /// <summary>
        ///     行動不能になった場合に動作する処理をまとめたメソッドです.
        /// </summary>
        /// <param name="actor">動いていないアクター</param>
        public static void OnActionDischarge ( Actor actor )
        {
            if ( actor == null ) return;

            // Clears the charge, then swaps the visuals: it stops common effect 22 (the one
            // Reaction_Charge plays) and plays 27.
            actor.ClearActionCharge();

            var actorView = BattleManager.Instance.Views.GetTankView ( actor );
            if ( actorView != null )
            {
                actorView.StopCommonEffect ( 22 );
                actorView.PlayCommonEffect ( 27 );
            }
        }

        /// <summary>
        /// Returns true at the first own-team member that is present, not knocked out and
        /// IsExecutableExtraAction. It returns false when there is no manager, no member list, or
        /// no such member.
        /// </summary>
        private static bool IsAnyExtraFull()
        {
            if ( null == BattleManager.Instance ) return false;

            var own = BattleManager.Instance.Info.Team.GetMembers ( TeamID.Own );
            if ( null == own ) return false;

            for ( uint index = 0; index < own.Length; index++ )
            {
                if ( null == own[index] ) continue;
                if ( own[index].IsKnockOut ) continue;
                if ( own[index].IsExecutableExtraAction() ) return true;
            }

            return false;
        }

        /// <summary>
        /// A value type, so each method works on its own copy. A default instance has amount 0, uid
        /// 0 and isHit false.
        /// </summary>
        public struct ReactionUIDesc
        {
            public int amount;
            public uint actionDefUid;
            public ReactionType reactionType;
            public bool isHit;
        }
    }
}
