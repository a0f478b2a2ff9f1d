/*
 * Mounts one crew character on a tank and opens or closes the tank's HatchCover, if it has one, to
 * match. MightMount stores the crew, asks it for its locator type and attaches it to a child
 * transform of the tank. Passing null behaves like Unmount and closes the cover.
 */
using UnityEngine;

namespace Tiger.InGame {
	/// <summary>
	/// 戦車内装備で使用するハッチを抽象化する.
	/// </summary>
	public class TankHatch {
		private static readonly string AttachLocatorPrefix = "chara_link01_";

		private IMountableCharacter crew;
		private uint tankInfoUid;
		private GameObject tank;
		private HatchCover cover;

		private enum Size {
			SS,
			S,
			M,
			L,
		}

		public TankHatch(GameObject tank, uint tankInfoUid) {
			this.tankInfoUid = tankInfoUid;
			this.tank = tank;
			this.cover = this.tank.GetComponent<HatchCover>();
			this.crew = null;
		}

		public void SetVisible(bool isVisible) {
			if(crew != null) {
				crew.SetVisible(isVisible);
			}
		}

		public void MightMount(IMountableCharacter mountCrew) {
			crew = mountCrew;
			if(crew != null) {
				crew.Mount(FindLocator(crew));
			}

			// カバー.
			if(null != cover) {
				cover.Open = (null != crew);
			}
		}
		public void Unmount() {
			crew = null;

			// カバー.
			if(null != cover) {
				cover.Open = false;
			}
		}

		private Transform FindLocator(IMountableCharacter crew) {
			return tank.transform.Find(GetAttachLocatorName(crew));
		}

		private string GetAttachLocatorName(IMountableCharacter crew) {
			MountLocator mountLocator = crew.GetLocatorType();
			if(mountLocator == MountLocator.BOCO) {
				return DBaccessor.DB.Instance.TankInfo.get_bocoAttachLocatorName(tankInfoUid);
			}
			else {
				// Non-BOCO types use the enum member name, so a type named X resolves to the child
				// chara_link01_X. That name is a path under the tank, and a missing child gives
				// null to Mount.
				return string.Format("{0}{1}", AttachLocatorPrefix, mountLocator.ToString());
			}
		}
	}
}
