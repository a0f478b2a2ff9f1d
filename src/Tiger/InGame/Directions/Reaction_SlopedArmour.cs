/*
 * Plays a deflected-hit reaction. Play shows one of two common effects, chosen from TBrand's Range
 * over the pair. 0.1 seconds later, Update shows the other effect and applies the HP change once.
 * An exit timer ends the reaction after 0.1 seconds, or 2 seconds for the pulled-back camera
 * variant. On ending, it resets the split view and returns the camera if it was pulled back.
 */
using System;
using UnityEngine;

namespace Tiger.InGame.Directions
{
	public class Reaction_SlopedArmour : IBattleDirection
	{
		private static readonly uint[] EffectUid = { 25U, 26U };
		private const float DirectionSecond = 0.1f;
		private const float ExtraDirectionLength = 2.0f;

		private DirectionUtility.ReactionUIDesc reactionData;
		private Actor applier;
		private Actor receiver;
		private TankView view;
		private bool isTriggered;
		private int locatorIndex;
		private float intervalSecond;
		private bool isAnother;
		private CameraController camera;
		private TimeWait exitInterval;
		private bool isFinish;

		public Reaction_SlopedArmour(Actor receiver, Actor applier, DirectionUtility.ReactionUIDesc reactionDesc, bool isAnotherReaction = false)
		{
			this.applier = applier;
			this.receiver = receiver;
			this.reactionData = reactionDesc;
			this.isAnother = isAnotherReaction;

			var brand = new brivovio.TBrand();

			// Range over the pair's length picks a starting index into EffectUid.
			this.locatorIndex = brand.Range(EffectUid.Length);
			this.view = BattleManager.Instance.Views.GetTankView(receiver);
			this.camera = BattleManager.Instance.Views.Cameras[receiver.JoinTeam.teamId.ToInt()];

			this.exitInterval = new TimeWait(isAnother ? ExtraDirectionLength : DirectionSecond, null,
				BattleDirectionTyming.OnLastInActor);
		}

		public bool IsFinish()
		{
			return this.isFinish;
		}

		public void Play()
		{
			// Reset on every Play, so the HP is applied once, 0.1 seconds after each Play.
			this.intervalSecond = DirectionSecond;
			this.view.PlayCommonEffect(EffectUid[this.locatorIndex]);
			this.isTriggered = false;
			this.isFinish = false;
			this.exitInterval.Play();

			if (this.isAnother)
			{
				int fraction = this.camera.GetLocatorIndexFraction();
				if (0 <= fraction)
				{
					this.camera.MoveToLocation(fraction, CameraController.LocationMove.OnCrash);
				}
			}
		}

		public void Update(float elapsedSecond)
		{
			this.exitInterval.Update(elapsedSecond);

			if (!this.isTriggered)
			{
				// Counts down only until the trigger fires; the exit timer runs on separately.
				this.intervalSecond = Mathf.Max(0f, this.intervalSecond - elapsedSecond);
				if (0f >= this.intervalSecond)
				{
					// Example: a start index of 1 becomes (1+1)%2 = 0, so the second effect is
					// always the other one of the pair.
					this.locatorIndex = (this.locatorIndex + 1) % EffectUid.Length;
					this.view.PlayCommonEffect(EffectUid[this.locatorIndex]);

					this.ApplyHP();

					isTriggered = true;
				}
			}

			if (this.exitInterval.IsFinish())
			{
				if (null != this.camera)
				{
					BattleManager.Instance.Views.Split.Direction = 0f;
				}
				
				// 引いてたらカメラを戻す
				if (this.isAnother)
				{
					this.camera.ReturnToHome();
				}
				this.isFinish = true;
			}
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

		public void ApplyHP()
		{
			// The applier side is told the raw amount from the reaction data before the receiver's
			// damage is applied.
			DirectionUtility.OnAppliedDamage(this.applier, this.receiver, this.reactionData.amount);
			DirectionUtility.OnReceivedDamage(this.receiver, this.reactionData);
		}
	}
}
