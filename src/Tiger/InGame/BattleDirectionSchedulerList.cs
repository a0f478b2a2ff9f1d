/*
 * Groups the per-actor schedulers together with one independent scheduler for directions that have
 * no actor. MightPlay and Update go to the independent scheduler first and then to each actor
 * scheduler, with the same timeline second and elapsed time. IsExistsDirection is true if any of
 * them has waiting or playing entries. BattleDirectionTimeline creates actor schedulers on demand
 * through Find and Add.
 */
using System;
using System.Collections.Generic;

namespace Tiger.InGame
{
	/// <summary>
	/// 個別演出スケジュールクラスを管理する
	/// 個別演出スケジューラを更新すると紐づくアクターに演出が連鎖
	/// </summary>
	public class BattleDirectionSchedulerList : IDisposable
	{
		/// <summary>
		/// タイムライン独立なもの
		/// </summary>
		private BattleDirectionScheduler independentScheduler = new BattleDirectionScheduler();

		/// <summary>
		/// アクターと紐づいてるもの
		/// </summary>
		private Dictionary<Actor, BattleDirectionScheduler> schedulers = new Dictionary<Actor, BattleDirectionScheduler>();

		public BattleDirectionSchedulerList()
		{
		}

		public BattleDirectionScheduler IndependentScheduler
		{
			get { return independentScheduler; }
		}

		public void Dispose()
		{
			if (independentScheduler != null)
			{
				independentScheduler.Dispose();
				independentScheduler = null;
			}

			if (schedulers != null)
			{
				foreach (var scheduler in schedulers)
				{
					scheduler.Value.Dispose();
				}

				schedulers.Clear();
			}

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// スケジュールされたものが実行中か
		/// </summary>
		public bool IsExistsDirection()
		{
			if (independentScheduler.IsExistsDirections)
			{
				return true;
			}

			foreach (var scheduler in schedulers)
			{
				if (scheduler.Value.IsExistsDirections)
				{
					return true;
				}
			}

			return false;
		}

		public void MightPlay(float secondOnTimeline)
		{
			independentScheduler.MightPlay(secondOnTimeline);

			foreach (var tl in schedulers)
			{
				tl.Value.MightPlay(secondOnTimeline);
			}
		}

		public void Update(float elapsedSecond)
		{
			independentScheduler.Update(elapsedSecond);

			foreach (var tl in schedulers)
			{
				tl.Value.Update(elapsedSecond);
			}
		}

		/// <summary>
		/// 個別のスケジューラのオブジェクト生成
		/// </summary>
		public BattleDirectionScheduler Add(Actor actor)
		{
			// Dictionary.Add throws if the actor already has a scheduler, so callers check with
			// Find first, as GetTargetScheduler does.
			var result = new BattleDirectionScheduler();
			schedulers.Add(actor, result);
			return result;
		}

		public void Remove(Actor actor)
		{
			schedulers.Remove(actor);
		}

		public void Clear()
		{
			// The independent scheduler is emptied but kept, while the actor schedulers are
			// dropped entirely and get re-created on the next request for their actor.
			independentScheduler.Clear();
			schedulers.Clear();
		}

		/// <summary>
		/// Key = Dstのアクター
		/// </summary>
		public BattleDirectionScheduler Find(Actor actor)
		{
			// Returns null for an actor that has no scheduler yet.
			BattleDirectionScheduler value = null;
			schedulers.TryGetValue(actor, out value);
			return value;
		}

		// シーケンスをスキップすると演出にかかる時間がスキップをかけた時点から再生が開始されてしまう
		// 再生開始時間からスキップをかけた分の時間を減算して再生時間が0になるようにする
		public void ReductionSchedulerTime(float reductionTime)
		{
			// Only actor schedulers are shifted here; the independent scheduler keeps its start
			// seconds.
			foreach (var scheduler in schedulers)
			{
				scheduler.Value.ReductionStartSecond(reductionTime);
			}
		}
	}
}
