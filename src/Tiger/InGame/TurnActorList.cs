/*
 * Holds the set of actors that take turns, with no duplicates or nulls. Every method does nothing
 * until Initialize creates the list, and again after Dispose drops it. AddToAll appends the actors
 * to a caller's list in registration order without clearing that list. The extension lets callers
 * check a reference that may be null.
 */
using System;
using System.Collections.Generic;

namespace Tiger.InGame {
	/// <summary>
	/// 全員の行動リストを持つ
	/// </summary>
	public class TurnActorList : IDisposable {
		private System.Collections.Generic.List<Actor> actors;

		public void Initialize() {
			if(this.actors == null) {
				this.actors = new System.Collections.Generic.List<Actor>(10);
			}

			this.Clear();
		}

		public void Register(Actor actor) {
			if(!IsAvailable() || actor == null) {
				return;
			}

			if(this.actors.Contains(actor)) {
				return;
			}

			this.actors.Add(actor);
		}

		public void Remove(Actor actor) {
			if(!IsAvailable() || actor == null) {
				return;
			}

			this.actors.Remove(actor);
		}

		public void Clear() {
			if(!IsAvailable()) {
				return;
			}

			this.actors.Clear();
		}

		public void AddToAll(System.Collections.Generic.List<Actor> addTo) {
			if(!IsAvailable() || addTo == null) {
				return;
			}

			addTo.AddRange(this.actors);
		}

		public bool IsAvailable() {
			return !(null == this.actors);
		}

		public void Dispose() {
			if(this.actors != null) {
				this.actors.Clear();
				this.actors = null;
			}
		}
	}

	public static class TurnActorListExtensions {
		public static bool IsAvailableList(this TurnActorList self) {
			return (self != null && self.IsAvailable());
		}
	}
}
