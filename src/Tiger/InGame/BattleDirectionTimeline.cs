/*
 * Keeps the clock shared by all direction schedulers and decides when each requested direction
 * starts. Request chains the given directions: each starts at the later of the running time and
 * what its timing asks for (the actor's last end, the whole timeline's last end, or now), and the
 * next one is placed from where it ends. Update advances the clock, then starts reached directions
 * and updates playing ones through BattleDirectionSchedulerList. Initialize must run before Update
 * or Request, because both use the list it stores.
 */
using System;
using UnityEngine;

namespace Tiger.InGame
{
	/// <summary>
	/// バトルの演出のスケジューラ
	/// 実行中の演出が1つでも存在すると演出中
	/// </summary>
	public class BattleDirectionTimeline : IDisposable
	{
		/// <summary>
		/// 演出の実行時間計測
		/// </summary>
		private float directionSecond;

		/// <summary>
		/// 演出の予見終了時間
		/// </summary>
		private float estimatedEndSecond;

		/// <summary>
		/// 演出スケジューラリスト
		/// </summary>
		private BattleDirectionSchedulerList schedulers;

		public BattleDirectionTimeline()
		{
		}

		public bool IsPlaying
		{
			// A null list means the timeline is not yet initialized or already disposed, and is
			// reported as not playing.
			get { return schedulers == null ? false : schedulers.IsExistsDirection(); }
		}

		public void Dispose()
		{
			if (schedulers != null)
			{
				schedulers.Dispose();
				schedulers = null;
			}

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 演出スケジューラリストの参照渡し
		/// </summary>
		/// <param name="schedulers"></param>
		public void Initialize(BattleDirectionSchedulerList schedulers)
		{
			directionSecond = 0f;
			estimatedEndSecond = 0f;
			this.schedulers = schedulers;
		}

		public void Update(float elapsedSecond)
		{
			directionSecond += elapsedSecond;
			// MightPlay runs before Update, so a direction started this frame also receives this
			// frame's elapsed time.
			schedulers.MightPlay(directionSecond);
			schedulers.Update(elapsedSecond);
		}

		/// <summary>
		/// 単純に演出を今から並べて開始してほしい
		/// </summary>
		public float Request(params IBattleDirection[] directions)
		{
			return Request(directionSecond, directions);
		}

		/// <summary>
		/// 演出スケジューラが対象とする演出時間を短縮する
		/// </summary>
		/// <param name="time"></param>
		public void ReductionSchedulerTime(float time)
		{
			// Advancing the clock, instead of moving start seconds, makes every pending direction,
			// independent ones included, reach its start sooner by time. Example: with the clock
			// at 2 and a pending start of 5, a reduction of 3 starts it on the next Update.
			directionSecond += time;
		}

		/// <summary>
		/// 指定時刻を基準にそれぞれの演出のキューイング演出がある場合は、内側の戻り値
		/// </summary>
		public float Request(float directableSecond, params IBattleDirection[] directions)
		{
			// Example: the clock is 2, and an OnLastInActor direction of length 1 has an actor
			// whose scheduler ends at 3.5. It starts at 3.5, so the next direction is placed from
			// 4.5, and 4.5 is returned if it was the last one.
			for (int i = 0; i < directions.Length; i++)
			{
				AddDirection(directions[i], ref directableSecond, directions[i].GetTyming());
			}

			return directableSecond;
		}

		private void AddDirection(IBattleDirection direction, ref float directableSecond, BattleDirectionTyming tyming)
		{
			var scheduler = GetTargetScheduler(direction.GetActor());

			//予見時間の配慮(directableSecondの時間よりスケジューラ管理下の演出時間が長い)
			var influenceSecond = GetDirectableSecond(scheduler, tyming);

			//最大値を演出の開始時間と決定(Max)
			directableSecond = Mathf.Max(directableSecond, influenceSecond);

			//演出を積む
			var obj = new BattleDirectionTimelineData();
			obj.Initialize(direction, directableSecond);

			//積んだ場所で予見時間は更新？
			scheduler.Add(obj);

			//次に対する時刻、次の予見時間は予見された時刻;
			directableSecond = obj.CalculateEndSecond();

			// This maximum covers every scheduler and is what OnLastOfAll waits for.
			estimatedEndSecond = Mathf.Max(estimatedEndSecond, directableSecond);
		}

		/// <summary>
		/// actorと紐づいた個別スケジューラ
		/// </summary>
		private BattleDirectionScheduler GetTargetScheduler(Actor actor)
		{
			BattleDirectionScheduler result = null;

			//アクターへの紐づけがないなら独立したタイムラインの管理者
			if (actor == null)
			{
				result = schedulers.IndependentScheduler;
			}
			else
			{
				//紐づいた管理者が登録されているか
				result = schedulers.Find(actor);

				//アクターは登場するタイミングで生成される場合は、この分岐ありで
				//現状は登録されてないとおかしい、基本アクターは紐づけなし？
				if (result == null)
				{
					// A scheduler is created lazily on an actor's first request.
					result = schedulers.Add(actor);
				}
			}

			return result;
		}

		/// <summary>
		/// この時刻以降始められる時刻引数時間を算出
		/// logをとって分かったこと、進みだすと実行時間が伸びていくのは仕様がわからないのが問題
		/// </summary>
		private float GetDirectableSecond(BattleDirectionScheduler scheduler, BattleDirectionTyming tyming)
		{
			// A timing not listed returns 0, so the Max in AddDirection keeps the incoming
			// directableSecond.
			float estimatedEndSecond = 0f;

			switch (tyming)
			{
				case BattleDirectionTyming.OnLastInActor:
					estimatedEndSecond = scheduler.EstimatedEndSecond;
					break;
				case BattleDirectionTyming.OnLastOfAll:
					// Taking the Max with the clock keeps an OnLastOfAll direction from starting
					// in the past once every estimated end has passed.
					estimatedEndSecond = Mathf.Max(this.estimatedEndSecond, directionSecond);
					break;
				case BattleDirectionTyming.JustInTime:
					estimatedEndSecond = directionSecond;
					break;
				default:
					break;
			}

			return estimatedEndSecond;
		}
	}
}
