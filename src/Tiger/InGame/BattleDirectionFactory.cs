/*
 * Turns a BattleCommand into arrays of IBattleDirection for BattleDirector to schedule.
 * CreateActions builds the acting side from the root action's kind (active skill, extra, passive
 * or plain) and from whether the command is the main one. CreateReactions builds one array per
 * command unit for its target and records knockouts in the caller's death list. Both go through
 * the id switches in CreateAction and CreateReaction, which also set the action uid on the
 * animation event args of the acting or hit actor, and BattleDirector.AddRange1OnX starts the
 * reaction arrays from the end time of the action array.
 */
using DBaccessor;
using System.Collections.Generic;
using Tiger.InGame.Directions;
using Tiger.InGame.Directions.Effects;
using Tiger.InGame.UI;
using UnityEngine;

namespace Tiger.InGame
{
	/// <summary>
	/// 演出の内容が変わった場合はここを変更する
	/// バトルのアクションIDなど演出の元となる情報を元にBattleDirectionを生成
	/// </summary>
	public static class BattleDirectionFactory
	{
		/// <summary>
		/// The checks run in a fixed order: active skill, then non-main, then extra, then passive.
		/// An extra or passive command that is not main therefore only gets the placeholder
		/// Nil_Direction. Example: a main passive command returns just the CreateAction result,
		/// while a main plain attack returns a 1 second TimeWait followed by it.
		/// </summary>
		public static IBattleDirection[] CreateActions(BattleCommand command, BattleDirector director)
		{
			if (command.RootAction.IsActiveSkill())
			{
				//アクティブスキルのターゲットがそれぞれ追撃してくるのをさらけ出さないように
				//メインのみリアクションを作成しない
				if (command.IsMain)
				{
					return CreateActiveActions(command);
				}
				else
				{
					// A non-main active skill command yields only a Nil_Direction timed
					// OnLastOfAll, which GetDirectableSecond places no earlier than the latest
					// estimated end on the whole timeline.
					return new IBattleDirection[]
					{
						new Nil_Direction(command.RootAction.From, BattleDirectionTyming.OnLastOfAll),
					};
				}
			}

			var actor = command.RootAction.From;

			//メインの演出を入れる
			if (command.IsMain == false)
			{
				//ダミー(アニメーションループによる処理遅延を補えればその限りではない)
				return new IBattleDirection[]
				{
					new Nil_Direction(actor, BattleDirectionTyming.OnLastInActor),
				};
			}

			var actionDefUid = command.ActionDefUid;

			if (command.RootAction.IsExtra())
			{
				// The TimeWait has a null actor, so it goes to the independent scheduler. The
				// extra attack targets only the first unit's target and gets
				// director.CallbackFinishAction, which moves the timeline clock forward by the
				// time it reports.
				return new IBattleDirection[]
				{
					new TimeWait(1f, null, BattleDirectionTyming.OnLastInActor),
					new Action_ExtraAttack(actor, command.GetUnit(0).To, director.CallbackFinishAction, command.RootAction.ActionUid)
				};
			}

			// This can be null when the id has no case in CreateAction and the DB does not mark it
			// as a buff/debuff.
			var action = CreateAction(actionDefUid, command);

			//アクションと同時にリアクションが起動するスキル(スキル自体は)
			if (command.RootAction.IsPassiveSkill())
			{
				return new IBattleDirection[] { action };
			}

			//同タイミングでないなら少々間隔を開ける
			return new IBattleDirection[]
			{
				new TimeWait(1f, null, BattleDirectionTyming.OnLastInActor),
				action
			};
		}

		/// <summary>
		/// アクションに対するリアクションをすべて生成
		/// 大元のコマンドとリアクションが起こる単位を個別に送ること
		/// </summary>
		public static IBattleDirection[][] CreateReactions(BattleCommand command, List<Actor> dstDeathList)
		{
			var unitCount = command.UnitCount;

			// Returning null rather than an empty array works with AddRange1OnX, which returns
			// early when the reactions argument is null.
			if (unitCount <= 0 || command.RootAction.IsShort)
			{
				//NOTE:演出いらないので(処理が)重くなるだけ
				return null;
			}

			var actor = command.RootAction.From;

			BattleCommandUnit unit = null;
			//返り値
			var directions = new IBattleDirection[command.UnitCount][];


			for (int i = 0; i < unitCount; i++)
			{
				unit = command.GetUnit(i);
				// A target already in dstDeathList gets no reaction, whether an earlier unit in
				// this loop added it or it was already in the list passed in.
				if (dstDeathList.Contains(unit.To))
				{
					continue;
				}
				// The reaction is built before the death bookkeeping below, so the unit that
				// knocks a target out still gets its own reaction.
				var reaction = CreateReaction(command.ActionDefUid, unit);

				if (unit.To.IsKnockOut && command.ActionDefUid != 2 && command.ActionDefUid != 3)
				{
					directions[i] = new IBattleDirection[]
					{
						reaction
					};
				}
				else
				{
					directions[i] = new IBattleDirection[]
					{
						reaction
					};

				}

				//OPTIMIZE:倒したアクターをここで入れるのと順序はまずまずな感がある
				//しかも死ぬべきアクターかは元と先、エキストラによって変化
				//単位や'倒した'の明確なデータがほしい
				if (unit.OnDead && dstDeathList.Contains(unit.To) == false)
				{
					dstDeathList.Add(unit.To);

					//倒したのは敵の味方(=この場合「蹂躙」である)
					if (unit.To.JoinTeam.teamId == TeamID.Rival)
					{
						//バトル終了。
						//時点で誰かまでの分かるBattleCommand -> Actorまで引ければBattleFinishは回避可能と思われる
						BattleManager.Instance.Challange.BattleFinish(0,command.RootAction.IsExtra());
					}
				}
			}

			return directions;
		}

		/// <summary>
		/// 添え字は、IDではない
		/// InGameConstにある、マイナスI/Fの数値
		/// </summary>
		/// <param name="effectId"></param>
		/// <param name="command"></param>
		/// <returns></returns>
		private static IBattleDirection CreateAction(uint effectId, BattleCommand command)
		{
			// The uid is set on the actor before the switch, even for ids where the method returns
			// null.
			var actor = command.RootAction.From;
			actor.TankAnimationEventArgs.SetAction(command.RootAction.ActionUid);

			IBattleDirection direction = null;

			switch (effectId)
			{
				case 1://ごつん
					direction = new Action_FireA(actor, command.RootAction.IsActiveSkill());
					break;
				case 2://回復
					direction = new Action_Recovery(actor);
					break;
				case 3://作戦終了（タンクは見つめ、カメラは引いて終了）
					// For id 3, a passive skill gets an immediate Nil_Direction, and any other
					// kind waits 0.3 seconds after the actor's last scheduled direction.
					if (command.RootAction.IsPassiveSkill())
					{
						direction = new Nil_Direction(actor, BattleDirectionTyming.JustInTime);
					}
					else
					{
						direction = new TimeWait(0.3f, actor, BattleDirectionTyming.OnLastInActor);
					}
					break;
				case 302://ATK増減
				case 303://DEF増減
				case 304://SPD増減
				case 305://HP増減
				case 306://状態異常無効
				case 307://いちげき
				case 308://完全回避
				case 309://ブロック
				case 310://戦意喪失
				case 311://必中
				case 312://クリ率増減
				case 313://被ダメ増減
				case 314://不屈
				case 315://行動速度増減
				case 316://与ダメ増減
				case 317:

				case 250://出血

				case 252://反撃

				case 253://火傷

				case 200://ショック
				case 201://懐柔
				case 203://起爆

				case 400://貯める

				case 401://スライスアウト
					// All ids stacked above share this immediate Nil_Direction on the acting side;
					// CreateReaction gives most of them distinct reactions on the target side.
					direction = new Nil_Direction(actor, BattleDirectionTyming.JustInTime);
					break;
				case 254://スタン
					// The stun desc is filled with fixed values (zero amount, default reaction
					// type, hit) instead of data from a unit. The flag passed on is whether the
					// root action's ActionType equals 2.
					var m_reaction254 = new DirectionUtility.ReactionUIDesc();
					m_reaction254.amount = 0;
					m_reaction254.actionDefUid = command.ActionDefUid;
					m_reaction254.reactionType = ReactionType.Default;
					m_reaction254.isHit = true;
					var use254Reaction = command.RootAction.ActionType == 2;
					direction = new Action_Stun(actor, m_reaction254, use254Reaction);
					break;
				default:
					// An id with no case gets a Nil_Direction after the actor's last direction
					// when the DB marks it as a buff/debuff; otherwise direction stays null.
					if (DB.Instance.BattleActionDef.IsBuffDebuff(effectId))
					{
						direction = new Nil_Direction(actor, BattleDirectionTyming.OnLastInActor);
					}
					break;
			}
			return direction;
		}

		/// <summary>
		/// 今いるmanagerの認識をそろえる
		/// </summary>
		private static IBattleDirection CreateReaction(uint effectId, BattleCommandUnit unit)
		{
			var attacker = unit.RootCommand.RootAction.From;
			var damaged = unit.To;

			// This one ReactionUIDesc is built from the unit's value, hit flag and
			// DirectionUtility's reaction type, and every case below shares it.
			var reaction = new DirectionUtility.ReactionUIDesc();
			reaction.amount = unit.Value;
			reaction.actionDefUid = unit.RootCommand.ActionDefUid;
			reaction.reactionType = DirectionUtility.GetReactionType(unit);
			reaction.isHit = unit.IsHit;

			IBattleDirection direction = null;

			// The hit actor's animation args get the root action uid, just as CreateAction sets it
			// on the attacker.
			damaged.TankAnimationEventArgs.SetAction(unit.RootCommand.RootAction.ActionUid);

			switch (effectId)
			{
				case 252:
				case 1://ごとん
					var useAnotherOne = IsUseAnotherOne(unit);

					// Avoid, losing and block all use the sloped armour reaction, and only a plain
					// hit uses Reaction_FireA with options taken from the root action.
					// useAnotherOne is true only for extra actions.
					bool isSlopeArmour = unit.IsAvoid || unit.IsLosing || unit.IsBlock;
					if (isSlopeArmour)
					{
						direction = new Reaction_SlopedArmour(damaged, attacker, reaction, useAnotherOne);
					}
					else
					{
						var option = Reaction_FireA.GeneratePresetOption(unit.RootCommand.RootAction);

						direction = new Reaction_FireA(damaged, attacker, reaction, option);
					}
					break;
				case 2://回復
					direction = new Reaction_Recovery(damaged, reaction);
					break;
				case 254:
				case 3://判定しない
					direction = new Nil_Direction(damaged, BattleDirectionTyming.JustInTime);
					break;
				case 253://状態異常：火傷
					direction = new Reaction_BurnSick(damaged, reaction);
					break;
				case 250://状態異常：出血
					direction = new Reaction_RegenerateSick(damaged, reaction);
					break;
				// Ids 302 and 303 use Reaction_StatusEffect, while 304 to 315 use
				// Reaction_ClearStatusEffect; 316 has no case here and reaches the default branch.
				case 302://ATK増減
				case 303://DEF増減
					direction = new Reaction_StatusEffect(damaged, reaction, unit.RootCommand.RootAction.IsPassiveSkill());
					break;
				case 304://SPD増減
				case 305://HP増減
				case 306://状態異常無効
				case 307://いちげき
				case 308://完全回避
				case 309://ブロック
				case 310://戦意喪失
				case 311://必中
				case 312://クリ率増減
				case 313://被ダメ増減
				case 314://不屈
				case 315://行動速度増減
					direction = new Reaction_ClearStatusEffect(damaged, reaction, unit.RootCommand.RootAction.IsPassiveSkill());
					break;
				case 317:
					direction = new Reaction_Revive(damaged, reaction);
					break;
				case 400://貯める
				case 401://スライスアウト
					direction = new Reaction_Charge(damaged);
					break;
				// An unlisted id falls back to Reaction_StatusEffect when the common-effect lookup
				// check passes; otherwise null is returned.
				default:
					if (0u <= DB.Instance.BattleActionDef.get_commonEffect(effectId))
					{
						direction = new Reaction_StatusEffect(damaged, reaction, unit.RootCommand.RootAction.IsPassiveSkill());
					}
					break;
			}

			return direction;
		}

		/// <summary>
		/// An active skill gets three fixed steps: a start Sequence, the id's action from
		/// CreateAction, and an end DirectionBlock timed OnLastOfAll. That timing places the skill
		/// end and post camera animation no earlier than the latest estimated end on the timeline.
		/// Id 1 pairs the start with a pre camera animation, and every other id pairs it with a 1
		/// second wait after the actor's last direction.
		/// </summary>
		private static IBattleDirection[] CreateActiveActions(BattleCommand command)
		{
			var effectId = command.ActionDefUid;
			var actor = command.RootAction.From;

			IBattleDirection[] directions = new IBattleDirection[3];

			//発射演出にカットが変わる場合も
			if (effectId == 1)
			{
				directions[0] = new Sequence
				(
					new Action_SkillStart(actor, command.RootAction.ActionUid, command.RootAction.IsShort),
					new Action_PreCameraAnimation(actor)
				);
			}
			else
			{
				directions[0] = new Sequence
				(
					new Action_SkillStart(actor, command.RootAction.ActionUid, command.RootAction.IsShort),
					new TimeWait(1f, actor, BattleDirectionTyming.OnLastInActor)
				);
			}


			directions[1] = CreateAction(effectId, command);
			directions[2] = new DirectionBlock
			(
				BattleDirectionTyming.OnLastOfAll,
				new Action_SkillEnd(actor),
				new Action_PostCameraAnimation(actor)
			);


			return directions;
		}

		private static bool IsUseAnotherOne(BattleCommandUnit unit)
		{
			return unit.RootCommand.RootAction.IsExtra();
		}
	}
}
