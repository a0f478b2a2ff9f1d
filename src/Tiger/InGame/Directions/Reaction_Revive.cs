/*
 * Revives an actor through DirectionUtility when played. On a hit, Play also resets the tank view
 * for the current wave, plays the frame-in animation, and for an own member updates the reinforce
 * board. It then waits 2 seconds, or 0 on a miss. IsFinish stays false until Play has run, even
 * though a 0-second wait is already finished.
 */
using UnityEngine;

namespace Tiger.InGame.Directions
{
	public class Reaction_Revive : IBattleDirection
	{
		private DirectionUtility.ReactionUIDesc reactionData;
		private AnimationDriven frameIn;
		private Actor receiver;
		private TimeWait waitTimer;
		private float  directionSecond;
		private bool isPlayed;

		public Reaction_Revive(Actor receiver, DirectionUtility.ReactionUIDesc reactionDesc)
		{
			this.receiver = receiver;
			this.reactionData = reactionDesc;
			frameIn = new AnimationDriven(receiver, TankAnimationID.FrameIn, null, receiver.CommanderRarity);
			isPlayed = false;
			// A miss skips the frame-in but still revives, finishing on the first check after
			// Play.
			directionSecond = reactionDesc.isHit ? 2f : 0f;
			waitTimer = new TimeWait(this.directionSecond, null, BattleDirectionTyming.OnLastInActor);
		}

		public bool IsFinish()
		{
			if (!isPlayed)
			{
				return false;
			}

			return waitTimer.IsFinish();
		}

		public void Play()
		{
			// 復活
			DirectionUtility.OnReceivedRevive(this.receiver, this.reactionData);
			
			if (reactionData.isHit) {
				// 復活インしていたら再度インポート
				BattleManager.Instance.Views.ResetTankOnFrameIn(receiver, BattleManager.Instance.Info.Stage.CurrentWave.uid);
				frameIn.Play();

				// 増援だったら同時に招請ボード削除
				MightResetReinforce(receiver);
			}

			waitTimer.Play();
			isPlayed = true;
		}

		public void Update(float elapsedSecond)
		{
			waitTimer.Update(elapsedSecond);
			// frameIn is updated even on a miss, where it was never played.
			frameIn.Update(elapsedSecond);
		}

		public float GetDirectionLength()
		{
			return directionSecond;
		}

		public Actor GetActor()
		{
			return this.receiver;
		}

		public BattleDirectionTyming GetTyming()
		{
			return BattleDirectionTyming.OnLastInActor;
		}
			
		/// <summary>
		/// 招請ボードの削除
		/// </summary>
		/// <param name="receiver">Receiver.</param>
		private void  MightResetReinforce(Actor receiver)
		{
			TeamIndex ownIndex = receiver.JoinTeam;

			// Only own-team revives touch the reinforce board.
			if (ownIndex.teamId != TeamID.Own)
			{
				return;
			}

			TeamInfo teamInfo = BattleManager.Instance.Info.Team;
			Tiger.InGame.UI.ReinforceController control = BattleManager.Instance.Views.FixUI.Reinforce;

			// 現在招請ボイスを出しているReceiverの回復でなければ無視
			if (control.RequestIndex != ownIndex.teamIndex || receiver == teamInfo.GetReserve (TeamID.Own) )
			{
				return;
			}

			// ★このタイミングでNextがNoneだと止まるから、こちらで制御
			control.ClearRequestStatus ();

			// 手持ちの招請を削除
			Actor[] targetMembers = teamInfo.GetMembers (TeamID.Own);
			// A null member list stops after the request status is already cleared.
			if (targetMembers == null)
			{
				return;
			}
			// Re-shows a board entry, by member index, for each own member still knocked out.
			for (int i = 0; i < targetMembers.Length; i++)
			{
				if (targetMembers [i].IsKnockOut)
				{
					control.Show((uint)i);
				}
			}
		}
	}
}
