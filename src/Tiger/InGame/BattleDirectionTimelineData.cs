/*
 * Pairs one IBattleDirection with its start second on the timeline and forwards Play, Update and
 * IsFinish to it. Schedulers sort these entries by StartSecond through CompareTo and use
 * IsExecutable to decide when to start them. CalculateEndSecond gives the start plus the
 * direction's length, which feeds the estimated ends.
 */
using System;
using UnityEngine;

namespace Tiger.InGame
{
	/// <summary>
	/// 演出時間とその時刻に再生する演出
	/// </summary>
	public class BattleDirectionTimelineData : IComparable<BattleDirectionTimelineData>, IDisposable
	{
		private IBattleDirection Direction { get; set; }

		/// <summary>
		/// 演出の開始時間
		/// </summary>
		public float StartSecond { get; private set; }

		/// <summary>
		/// Directionの紐づくターゲット(演出タイムライン項目である場合は、null)
		/// </summary>
		public Actor Actor
		{
			get { return Direction == null ? null : Direction.GetActor(); }
		}

		public void Dispose()
		{
			// After Dispose, Actor and CalculateEndSecond still return values, but Play, Update
			// and IsFinish need the direction and must not be called.
			Direction = null;
			GC.SuppressFinalize(this);
		}

		public void Initialize(IBattleDirection direction, float startSecondOnTimeline)
		{
			Direction = direction;
			StartSecond = startSecondOnTimeline;
		}

		/// <summary>
		/// 現在の演出時間を順序して演出を開始すべきか確認するために送る
		/// </summary>
		public bool IsExecutable(float secondOnTimeline)
		{
			return StartSecond <= secondOnTimeline;
		}

		public void Play()
		{
			Direction.Play();
		}

		public void Update(float elapsedSecond)
		{
			Direction.Update(elapsedSecond);
		}

		public bool IsFinish()
		{
			return Direction.IsFinish();
		}

		/// <summary>
		/// 時刻スケジュール上でこの演出が終わるであろう時間
		/// </summary>
		public float CalculateEndSecond()
		{
			return Direction == null ? StartSecond : StartSecond + Direction.GetDirectionLength();
		}

		public int CompareTo(BattleDirectionTimelineData other)
		{
			if (other == null)
			{
				// A null other sorts before this entry.
				return 1;
			}

			return this.StartSecond.CompareTo(other.StartSecond);
		}

		public void ReductionStartSecond(float time)
		{
			// Zero or negative amounts are ignored, and the start is clamped at 0. Example: a
			// start of 1.5 reduced by 2 becomes 0.
			if (0 < time)
			{
				this.StartSecond -= time;
				if (this.StartSecond < 0f)
				{
					this.StartSecond = 0f;
				}
			}
		}
	}
}
