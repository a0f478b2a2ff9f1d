/*
 * The entry point for battle presentation: it owns the timeline and scheduler list and queues
 * factory output onto them. Add and AddRange chain directions from the current clock, and
 * AddRange1OnX starts every reaction array from the end of the action array. Separately, it keeps
 * a list of crashed actors whose screen out effect UpdateGlobal drives each frame and ClearCrash
 * stops. Clear must run before the first Update or request, since it is what hands the scheduler
 * list to the timeline.
 */
using System;
using System.Collections.Generic;
using Tiger.InGame.Directions;
using UnityEngine;

namespace Tiger.InGame
{
	public class BattleDirector : IDisposable
	{
		private List<Actor> crashedActors = new List<Actor>();

		private BattleDirectionTimeline timeline = new BattleDirectionTimeline();

		private BattleDirectionSchedulerList schedulerList = new BattleDirectionSchedulerList();

		public bool IsPlaying
		{
			get { return timeline.IsPlaying; }
		}

		public void Dispose()
		{
			if (crashedActors != null)
			{
				crashedActors.Clear();
				crashedActors = null;
			}

			if (timeline != null)
			{
				timeline.Dispose();
				timeline = null;
			}

			if (schedulerList != null)
			{
				schedulerList.Dispose();
				schedulerList = null;
			}

			GC.SuppressFinalize(this);
		}


		public void PlayCrash(Actor actor)
		{
			actor.PlayScreenOutDirection();
			// List.Add does not check for duplicates, so calling this twice for one actor lists it
			// twice.
			crashedActors.Add(actor);
		}

		public void ClearCrash()
		{
			for (int i = 0; i < crashedActors.Count; i++)
			{
				crashedActors[i].StopScreenOutDirection();
			}
			crashedActors.Clear();
		}

		public void ClearCrash(TeamID id)
		{
			// The loop runs backwards so that RemoveAt does not skip the entry after a removed
			// one.
			for (int i = crashedActors.Count - 1; 0 <= i; i--)
			{
				if (id != crashedActors[i].JoinTeam.teamId)
				{
					continue;
				}

				crashedActors[i].StopScreenOutDirection();
				crashedActors.RemoveAt(i);
			}
		}

		public void ClearCrash(Actor actor)
		{
			var obj = crashedActors.Find(x => x == actor);
			if (obj == null)
			{
				return;
			}

			obj.StopScreenOutDirection();
			crashedActors.Remove(obj);
		}

		public void UpdateGlobal(float elapsedSecond)
		{
			for (int i = 0; i < crashedActors.Count; i++)
			{
				crashedActors[i].UpdateDirection(elapsedSecond);
			}
		}

		/// <summary>
		/// スケジュール通りに演出を流すためにタイムラインを注視
		/// </summary>
		public void Update(float elapsedSecond)
		{
			timeline.Update(elapsedSecond);
		}

		/// <summary>
		/// 直前に並べられたもの + 自分 として今並んでほしい
		/// </summary>
		public void Add(IBattleDirection direction)
		{
			timeline.Request(direction);
		}

		public void AddRange(params IBattleDirection[] add)
		{
			timeline.Request(add);
		}

		/// <summary>
		/// actions第一引数の予見技演出開始時間を決定、その上でreactions第二引数目でまとめて予変換開始時間を決定
		/// </summary>
		public void AddRange1OnX(IBattleDirection[] actions,params IBattleDirection[][] reactions)
		{
			// The returned value is the end second of the last action, which becomes the base for
			// the reactions.
			float actionDirectableSecond = timeline.Request(actions);

			if (reactions == null)
			{
				return;
			}

			for (int i = 0; i < reactions.Length; i++)
			{
				if (reactions[i] == null)
				{
					continue;
				}
				// Each reaction array starts from the same second, so the arrays of different
				// units run side by side. Within one array, each direction is placed from the end
				// of the one before it.
				timeline.Request(actionDirectableSecond, reactions[i]);
			}
		}

		/// <summary>
		/// 扱っていた演出をすべてクリアか
		/// </summary>
		public void Clear()
		{
			schedulerList.Clear();
			timeline.Initialize(schedulerList);
		}

		//シーケンスをスキップすると演出にかかる時間がスキップをかけた時点から再生が開始されてしまうので
		//再生開始時間からスキップをかけた時間を減算して再生時間が0になるようにする
		public void CallbackFinishAction(float time)
		{
			// BattleDirectionFactory passes this method to Action_ExtraAttack, and the reported
			// time advances the timeline clock.
			timeline.ReductionSchedulerTime(time);
		}
	}
}
