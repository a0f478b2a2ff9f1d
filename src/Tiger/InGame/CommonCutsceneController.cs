/*
 * Binds battle objects to a cutscene prefab as its actors, plays it, and puts the objects back
 * when it is torn down. Initialize finds the Cutscene under the prefab and hooks its finish event
 * to the caller's callback. SetActor assigns a transform to the actor track group at the given
 * index and can first record the transform's parent and local pose. Destroy unhooks and stops the
 * cutscene, then restores every recorded transform. Play with no cutscene found calls the finish
 * callback at once, so the caller's flow still moves on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CinemaDirector;

namespace Tiger.InGame
{
	// The actor tracks of a common cutscene, in track group order.
	public static class CommonCutsceneAccessor
	{
		/// <summary>
		/// The values are indexes into the cutscene's track groups; SetBgTransform casts SKYDOME to
		/// 5 and FIELD to 6.
		/// </summary>
		public enum ActorTypeEntry
		{
			TANK_1,
			TANK_2,
			TANK_3,
			TANK_4,
			TANK_5,
			SKYDOME,
			FIELD,
		}
	}

	/// <summary>
	/// Plays a cutscene prefab with battle objects as its actors, and puts them back when it is
	/// destroyed.
	/// </summary>
	public class CommonCutsceneController
	{
		/// <summary>
		/// The pose a transform had before the cutscene took it over; Destroy writes it back.
		/// </summary>
		private struct Backup
		{
			public Transform transform;
			public Transform parent;
			public Vector3 localPosition;
			public Quaternion localRotation;
		}

		private Cutscene cutscene;
		private Action onFinish;
		private List<Backup> backups = new List<Backup>();

		public void Initialize(GameObject cutscenePrefab, Action onFinish)
		{
			this.cutscene = cutscenePrefab.GetComponentInChildren<Cutscene>();
			this.onFinish = onFinish;
			if (null != cutscene)
			{
				cutscene.CutsceneFinished += OnCutsceneFinished;
			}
		}

		public void SetActor(Transform actor, int trackIndex, bool isRestore)
		{
			if (isRestore)
			{
				// The backup is taken before the cutscene check, so the transform is put back by
				// Destroy even when no cutscene was found.
				backups.Add(new Backup { transform = actor, parent = actor.parent, localPosition = actor.localPosition, localRotation = actor.localRotation });
			}
			if (null == cutscene)
			{
				return;
			}
			TrackGroup[] groups = cutscene.GetTrackGroups();
			// A track index past the groups, or a group that is not an actor track, leaves the
			// actor unbound without any error.
			if (trackIndex < groups.Length && groups[trackIndex] is ActorTrackGroup)
			{
				((ActorTrackGroup)groups[trackIndex]).Actor = actor;
			}
		}

		public void SetBgTransform(Transform background, bool isSkydome)
		{
			var entry = isSkydome ? CommonCutsceneAccessor.ActorTypeEntry.SKYDOME : CommonCutsceneAccessor.ActorTypeEntry.FIELD;
			// Only the skydome is recorded for restoring; the field is bound without a backup.
			SetActor(background, (int)entry, isSkydome);
		}

		public void Play()
		{
			if (null == cutscene)
			{
				OnCutsceneFinished(this, null);
				return;
			}
			cutscene.Play();
		}

		public bool IsPlaying()
		{
			return null != cutscene && Cutscene.CutsceneState.Inactive != cutscene.State;
		}

		public void Destroy()
		{
			if (null != cutscene)
			{
				// Unhooking before Stop means no finish event raised by stopping reaches the
				// callback.
				cutscene.CutsceneFinished -= OnCutsceneFinished;
				cutscene.Stop();
				cutscene = null;
			}
			foreach (Backup backup in backups)
			{
				// A transform destroyed in the meantime compares equal to null in Unity and is
				// skipped.
				if (null == backup.transform)
				{
					continue;
				}
				backup.transform.SetParent(backup.parent, false);
				backup.transform.localPosition = backup.localPosition;
				backup.transform.localRotation = backup.localRotation;
			}
			backups.Clear();
			// With the callback dropped, any later finish event does nothing.
			onFinish = null;
		}

		private void OnCutsceneFinished(object sender, CutsceneEventArgs e)
		{
			if (null != onFinish)
			{
				onFinish();
			}
		}
	}
}
