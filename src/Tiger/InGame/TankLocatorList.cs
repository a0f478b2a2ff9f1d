/*
 * Resolves locator uids and names to transforms inside one tank's hierarchy. The constructor walks
 * the hierarchy once and indexes every transform by GameObject name. FindByUid turns a uid into a
 * name, either straight from the TankLocator table or, above 100, through a per-team table, and
 * then looks that name up in the index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame {
	/// <summary>
	/// 戦車のロケーターオブジェクトを探す際に使用するオブジェクトです.
	/// </summary>
	public class TankLocatorList {
		private System.Collections.Generic.Dictionary<string, UnityEngine.Transform> locatableTransforms; // 位置決めに使えるロケータの一覧.
		private TeamID teamId = TeamID.Nil;

		/// <summary>
		/// Uids above 100 map to a pair of table uids chosen by the team's ToInt value. For uid 101
		/// and a team whose ToInt is 1, locator uid 15 is used.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<uint, uint[]>
		LocatorUidFromTeam = new Dictionary<uint, uint[]> {
			{ 101, new uint[] { 16, 15 } },
			{ 102, new uint[] { 11, 10 } },
		};
	
		public TankLocatorList(TeamID teamId, GameObject rootObject) {
			this.teamId = teamId;
			this.locatableTransforms = GenerateDictionary(rootObject);
		}

		public static bool IsFollowGround(int animationEventArg) {
			uint locatorUid = TankEvent.GetLocatorID(animationEventArg);
			return (0 != DBaccessor.DB.Instance.TankLocator.get_isFollowGround(locatorUid));
		}

		public UnityEngine.Transform Find(string locatorName) {
			UnityEngine.Transform locator = null;
			locatableTransforms.TryGetValue(locatorName, out locator);
			return locator;
		}
		public bool Find(int animationArg, out UnityEngine.Transform locator) {
			uint locatorUid = TankEvent.GetLocatorID(animationArg);
			return FindByUid(locatorUid, out locator);
		}
		public bool FindByUid(uint locatorUid, out UnityEngine.Transform locator) {
			locator = null;

			string locatorName = null;

			// 100以下（こちらを推奨します）
			if(100 >= locatorUid) {
				locatorName = DBaccessor.DB.Instance.TankLocator.get_name(locatorUid);
			}
			// 100より大きい（個別対応）
			else if(!TryGetLocatorNameForUniqueConditions(locatorUid, out locatorName)) {
				// Returns false only for uids above 100 with no team mapping, such as 103. For
				// other uids it returns true even when the name is missing and the locator comes
				// back null.
				return false;
			}

			locator = Find(locatorName);
			return true;
		}

		private bool TryGetLocatorNameForUniqueConditions(uint locatorId, out string dstLocatorName) {
			dstLocatorName = GetLocatorNameByTeamID(locatorId, teamId);
			return (!System.String.IsNullOrEmpty(dstLocatorName));
		}

		private static System.Collections.Generic.Dictionary<string, UnityEngine.Transform> GenerateDictionary(UnityEngine.GameObject root) {
			var transforms = new System.Collections.Generic.Dictionary<string, UnityEngine.Transform>();
			AddDictionary(transforms, root.transform);

			return transforms;
		}

		private static void AddDictionary(System.Collections.Generic.Dictionary<string, UnityEngine.Transform> dictionary, UnityEngine.Transform parent) {
			// Names are unique keys, so when two transforms share a name the first one visited
			// wins. The walk is depth-first, with parents before children.
			if(!dictionary.ContainsKey(parent.gameObject.name)) {
				dictionary.Add(parent.gameObject.name, parent);
			}

			var children = parent.GetChildren(true);
			for(int index = 0; index < children.Length; ++index) {
				AddDictionary(dictionary, children[index].transform);
			}
		}

		private static string GetLocatorNameByTeamID(uint uniqueConditionLocatorId, TeamID id) {
			var locator = DBaccessor.DB.Instance.TankLocator;
			uint[] locatorFromTeam = null;
			// 個別対応のロケータ ID はチーム別に取得する.
			if(LocatorUidFromTeam.TryGetValue(uniqueConditionLocatorId, out locatorFromTeam)) {
				var locatorUid = locatorFromTeam[id.ToInt()];
				return locator.get_name(locatorUid);
			}
			return null;
		}
	}
}
