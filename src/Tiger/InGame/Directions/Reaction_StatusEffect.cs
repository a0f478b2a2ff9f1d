/*
 * Shows the status-effect results that one command left for an actor. The constructor takes that
 * command's CommandMark from the shared history and looks up its common effect. Play acts only if
 * the actor's UI HP is above zero. In that case it shows the effect on a hit, then dequeues
 * results until the mark's visualize count is used up. The reaction finishes 1 second after Play,
 * or right after Play when isOnlyUI.
 */
using UnityEngine;

namespace Tiger.InGame.Directions
{
	/// <summary>
	/// 状態演出
	/// アクション推移から取得した結果を演出する。
	/// ★HistoryのためにPerformOrderの末尾 <see cref="CommandProcessor"/>
	/// </summary>
	public class Reaction_StatusEffect : IBattleDirection
	{
		private const float DirectionSecond = 1.0f;

		private DirectionUtility.ReactionUIDesc reactionData;
		private Actor receiver;
		private TankView actorView;
		private uint commonEffectUid;
		private bool isPlay;
		private CommandMark marker;
		private float leftSecond = DirectionSecond;

		public Reaction_StatusEffect(Actor receiver, DirectionUtility.ReactionUIDesc reactionDesc, bool isOnlyUI)
		{
			this.reactionData = reactionDesc;
			this.receiver = receiver;
			this.actorView = BattleManager.Instance.Views.GetTankView(receiver);
			// Dequeued here, so each instance takes the next mark for this actor in the order
			// MarkOnCommandEnd queued them.
			this.marker = BattleManager.Instance.ToolBox.StatusEffectHistory.GetMarkedVisualizeCount(receiver);
			this.commonEffectUid = DBaccessor.DB.Instance.BattleActionDef.get_commonEffect(marker.actionDefUid);
			// isOnlyUI drops the wait to 0, but GetDirectionLength still reports 1 second.
			this.leftSecond = (isOnlyUI) ? 0 : DirectionSecond;
			this.isPlay = false;
		}

		public bool IsFinish()
		{
			return this.isPlay && 0f >= this.leftSecond;
		}

		public void Play()
		{
			// 生きていれば
			if (0 < this.receiver.CurrentHPForUI)
			{
				if (this.reactionData.isHit)	// HIT時のみパーティクル表示
				{
					if (this.actorView.IsValid() && 0 < this.commonEffectUid)
					{
						this.actorView.PlayCommonEffect(this.commonEffectUid);
					}
				}

				this.PlayStatusEffect();
			}

			this.isPlay = true;
		}

		public void Update(float elapsedSecond)
		{
			this.leftSecond = Mathf.Max(this.leftSecond - elapsedSecond, 0f);
		}

		public float GetDirectionLength()
		{
			return DirectionSecond;
		}

		public Actor GetActor()
		{
			return this.receiver;
		}

		public BattleDirectionTyming GetTyming()
		{
			return BattleDirectionTyming.OnLastInActor;
		}

		private bool PlayStatusEffect()
		{
			if (0 >= this.marker.visualizeCount)
			{
				// A mark with nothing to show reports a failed status effect instead.
				DirectionUtility.OnFailStatusEffect(this.receiver);
				return false;
			}

			do
			{
				var result = BattleManager.Instance.ToolBox.StatusEffectHistory.Dequeue(this.receiver);
				DirectionUtility.OnReceivedStatusEffect(this.receiver, result);

				// Remove results chain to the next one without using a visualize slot, matching
				// how the history counted them.
				if (!result.CanWhileNext())
				{
					--this.marker.visualizeCount;
				}

			} while (0 < this.marker.visualizeCount);

			return true;
		}
	}
}
