/*
 * Replays queued status-effect results for one actor as evenly spaced pulses over a time window.
 * The window is 0.2 seconds per visualized result, clamped to 1–3 seconds, and is split into count
 * intervals. Each pulse in PlayEffect dequeues results from the history until one that cannot
 * chain or until the queue is empty. The common particle is shown only for the first successful
 * result. Example: 4 results give 0.8 seconds, clamped to 1.0, with a pulse every 0.25 seconds.
 */
using UnityEngine;

namespace Tiger.InGame.Directions
{
	public class Reaction_Passive : IBattleDirection
	{
		private const float MinDirectionSecond = 1.0f;
		private const float MaxDirectionSecond = 3.0f;
		private const float EffectIntervalSecond = 0.2f;

		private StatusEffectHistory history;
		private Actor receiver;
		private TankView view;

		private bool isPlay;
		private float directionSecond;
		private float leftDirectionSecond;

		private float viewIntervalSecond;
		/// <summary>
		/// Starts at 0, so the first Update fires the first pulse immediately.
		/// </summary>
		private float leftNextViewSecond;
		private int count;
		private CommandMark marker;

		/// <summary>
		/// Cleared after the first successful result, so one instance shows at most one particle.
		/// </summary>
		private bool isVisibleParticle = true;	// ステータスパーティクルの演出をすることができるか

		public Reaction_Passive(Actor receiver, StatusEffectHistory history)
		{
			this.receiver = receiver;
			this.history = history;
			this.view = BattleManager.Instance.Views.GetTankView(receiver);

			// Read at construction; results enqueued later are not counted in the window.
			this.count = history.GetVisualizeCount(receiver);

			if (0 < this.count)
			{
				this.directionSecond = Mathf.Clamp(EffectIntervalSecond * this.count, MinDirectionSecond, MaxDirectionSecond);
				this.leftDirectionSecond = this.directionSecond;

				this.viewIntervalSecond = this.directionSecond / this.count;
			}
			else
			{
				this.directionSecond = 0f;
				this.leftDirectionSecond = 0f;

				this.viewIntervalSecond = 0f;
			}
		}

		public bool IsFinish()
		{
			// Needs Play first. With no results, the window is 0, so it finishes on the first
			// check after Play.
			return this.isPlay && 0f >= this.leftDirectionSecond;
		}

		public void Play()
		{
			this.isPlay = true;
		}

		public void Update(float elapsedSecond)
		{
			this.leftDirectionSecond = Mathf.Max(this.leftDirectionSecond - elapsedSecond, 0f);

			if (0 >= this.count)
			{
				return;
			}

			this.leftNextViewSecond -= elapsedSecond;
			if (0f >= this.leftNextViewSecond)
			{
				this.PlayEffect();
				// Added rather than reset, so a long frame does not shift the following pulses.
				this.leftNextViewSecond += this.viewIntervalSecond;
				--this.count;
			}
		}

		public float GetDirectionLength()
		{
			return this.directionSecond;
		}

		public Actor GetActor()
		{
			return this.receiver;
		}

		public BattleDirectionTyming GetTyming()
		{
			return BattleDirectionTyming.OnLastInActor;
		}

		private void PlayEffect()
		{
			StatusEffectResult result = new StatusEffectResult();
			do
			{
				result = this.history.Dequeue(this.receiver);

				if (this.isVisibleParticle)
				{
					// The default marker has a count of 0, so the first pass fetches the actor's
					// next command mark from the history.
					if (0 >= this.marker.visualizeCount)
					{
						this.marker = this.history.GetMarkedVisualizeCount(this.receiver);
					}

					if (result.IsSuccess())
					{
						uint uid = DBaccessor.DB.Instance.BattleActionDef.get_commonEffect(this.marker.actionDefUid);
						if (0 < uid)
						{
							this.view.PlayCommonEffect(uid);
						}

						this.isVisibleParticle = false;
						--this.marker.visualizeCount;
					}
				}

				// Every dequeued result is reported, including ones before or after the single
				// particle.
				DirectionUtility.OnReceivedStatusEffect(this.receiver, result);

			} while (result.CanWhileNext() && 0 < this.history.GetCount(this.receiver));
		}
	}
}
