/*
 * Counts down a set number of seconds, but only after Play has been called. The remaining time is
 * clamped at zero, and IsFinish is true at zero. A wait of zero or less is finished even before
 * Play.
 */
using UnityEngine;

namespace Tiger.InGame.Directions
{
	/// <summary>
	/// 時間待ち。
	/// 指定された時間待機し終了する。
	/// </summary>
	public class TimeWait : IBattleDirection
	{
		private Actor owner;
		private bool isPlaying;
		private float restSecond;
		private float settingSecond;
		private BattleDirectionTyming tyming;

		public float NormalizedTime
		{
			// Example: 2 seconds set with 0.5 seconds left gives 0.75.
			get { return 1.0f - (restSecond / settingSecond); }
		}

		public float RestSecond
		{
			get { return restSecond; }
		}

		public TimeWait(float waitSecond, Actor owner = null,
			BattleDirectionTyming tyming = BattleDirectionTyming.OnLastInActor)
		{
			settingSecond = waitSecond;
			restSecond = this.settingSecond;
			this.owner = owner;
			this.tyming = tyming;
		}

		public bool IsFinish()
		{
			return 0f >= this.restSecond;
		}

		public void Play()
		{
			this.isPlaying = true;
		}

		public void Update(float elapsedSecond)
		{
			if (!this.isPlaying)
			{
				return;
			}

			// Clamped so that RestSecond never goes negative and NormalizedTime stays at most 1.
			this.restSecond = Mathf.Max(0f, this.restSecond - elapsedSecond);
		}

		public float GetDirectionLength()
		{
			return this.settingSecond;
		}

		public Actor GetActor()
		{
			return this.owner;
		}

		public BattleDirectionTyming GetTyming()
		{
			return this.tyming;
		}
	}
}
