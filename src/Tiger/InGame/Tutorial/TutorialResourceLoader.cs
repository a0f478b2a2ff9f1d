/*
 * Loads the tutorial's two prefabs by resource uid. SetLoadTargets records both ids and requests
 * them, CreateEntity later fetches the loaded objects into a TutorialResourceEntity, and Clear
 * resets both ids to Nil, so CreateEntity depends on SetLoadTargets having run first.
 */
using UnityEngine;

namespace Tiger.InGame.Tutorial
{
	public class TutorialResourceLoader : ResourceLoader<TutorialResourceEntity>
	{
		private struct TutorialResourceReference
		{
			public uint servicePrefabUID;
			public uint cursorPrefabUID;
		}

		private TutorialResourceReference reference;


		public void SetLoadTargets()
		{
			this.reference.cursorPrefabUID = 279901u;
			this.reference.servicePrefabUID = 279900u;
			this.MightRequest<GameObject>(reference.servicePrefabUID);
			this.MightRequest<GameObject>(reference.cursorPrefabUID);
		}

		public override TutorialResourceEntity CreateEntity()
		{
			var data = new TutorialResourceEntity();
			data.servicePrefab = this.GetEntity<GameObject>(reference.servicePrefabUID);
			data.cursorPrefab = this.GetEntity<GameObject>(reference.cursorPrefabUID);
			return data;
		}

		protected override void Clear()
		{
			this.reference.servicePrefabUID = ResourceLoader<TutorialResourceEntity>.Nil;
			this.reference.cursorPrefabUID = ResourceLoader<TutorialResourceEntity>.Nil;
		}
	}
}
