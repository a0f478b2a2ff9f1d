/*
 * Holds the directions of one actor, or of the independent track, against the clock shared by the
 * timeline. Add keeps pending entries sorted by start second and raises EstimatedEndSecond.
 * MightPlay starts the entries whose start has been reached and moves them to the playing list,
 * and Update advances the playing entries and drops the finished ones. BattleDirectionTimeline
 * reads EstimatedEndSecond to place OnLastInActor directions after this actor's last one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame
{
	/// <summary>
	/// 個別(アクター)の演出の時間管理
	/// </summary>
	public class BattleDirectionScheduler : IDisposable
	{
		private List<BattleDirectionTimelineData> m_directions;
		private List<BattleDirectionTimelineData> m_nowPlayings;

		public BattleDirectionScheduler()
		{
			this.m_directions = new List<BattleDirectionTimelineData>();
			this.m_nowPlayings = new List<BattleDirectionTimelineData>();
			// EstimatedEndSecond only grows, through Add, and only Clear resets it;
			// ReductionStartSecond does not lower it.
			EstimatedEndSecond = 0f;
		}

		public float EstimatedEndSecond { get; private set; }

		/// <summary>
		/// This is true while anything is waiting or playing;
		/// BattleDirectionSchedulerList.IsExistsDirection combines it over all schedulers.
		/// </summary>
		public bool IsExistsDirections
		{
			get { return 0 < m_directions.Count || 0 < m_nowPlayings.Count; }
		}

		public void Dispose()
		{
			if (m_directions != null)
			{
				for (int i = 0; i < m_directions.Count; i++)
				{
					m_directions[i].Dispose();
				}

				m_directions.Clear();
				m_directions = null;
			}

			if (m_nowPlayings != null)
			{
				for (int i = 0; i < m_nowPlayings.Count; i++)
				{
					m_nowPlayings[i].Dispose();
				}

				m_nowPlayings.Clear();
				m_nowPlayings = null;
			}

			GC.SuppressFinalize(this);
		}

		public void Clear()
		{
			m_directions.Clear();
			m_nowPlayings.Clear();
			EstimatedEndSecond = 0f;
		}

		/// <summary>
		/// タイムライン上での時間を渡すと該当分時間の演出へ到達(演出の開始)
		/// </summary>
		public void MightPlay(float secondOnTimeline)
		{
			int count = m_directions.Count;
			if (count <= 0)
			{
				return;
			}

			int playCount = 0;
			// Because m_directions is sorted ascending by StartSecond, the entries that have been
			// reached form a prefix, so removing the first playCount entries removes exactly the
			// ones just started. Example: starts of 0, 1 and 3 at second 1.5 start two entries and
			// leave the 3 entry pending.
			for (int i = 0; i < count; i++)
			{
				if (m_directions[i].IsExecutable(secondOnTimeline) == false)
				{
					continue;
				}
				m_directions[i].Play();
				m_nowPlayings.Add(m_directions[i]);
				playCount++;
			}

			if (0 < playCount)
			{
				m_directions.RemoveRange(0, playCount);
			}
		}

		public void Update(float elapsedSecond)
		{
			int count = m_nowPlayings.Count;
			if (count <= 0)
			{
				return;
			}

			//固定長から実行中な演出を巡回
			for (int i = 0; i < count; i++)
			{
				// Finished entries are removed only after every entry has been updated, so indices
				// stay stable during this loop.
				m_nowPlayings[i].Update(elapsedSecond);
			}

			//演出の終了
			m_nowPlayings.RemoveAll(t => t.IsFinish());
		}

		/// <summary>
		/// 渡した演出をタイムスケジュール登録
		/// <param name="data">開始時刻の検査済みデータ</param>
		/// </summary>
		public void Add(BattleDirectionTimelineData data)
		{
			m_directions.Add(data);
			// Sorting after each insert keeps the prefix order that MightPlay relies on. Entries
			// with equal start seconds compare as equal, and List.Sort does not keep their
			// insertion order.
			m_directions.Sort();

			EstimatedEndSecond = Mathf.Max(EstimatedEndSecond, data.CalculateEndSecond());
		}

		// シーケンスをスキップすると演出にかかる時間がスキップをかけた時点から再生が開始されてしまう
		// 再生開始時間からスキップをかけた分の時間を減算して再生時間が0になるようにする
		public void ReductionStartSecond(float time)
		{
			// Pending and playing entries shift by the same amount, and the clamp at 0 keeps the
			// pending list in non-decreasing order.
			for (int i = 0; i < m_directions.Count; i++)
			{
				m_directions[i].ReductionStartSecond(time);
			}

			for (int i = 0; i < m_nowPlayings.Count; i++)
			{
				m_nowPlayings[i].ReductionStartSecond(time);
			}
		}
	}
}
