/*
 * Drives one selectable school or team icon in member selection. Setup stores the owning control
 * and the ids, then loads a normal sprite and a selected sprite from asset bundles. Start hides
 * the image and the badge. The icon becomes visible only when the control calls SetSelect, which
 * also applies the stored new-badge flag. A click sends the stored ids back to the owning control.
 */
using AssetBundles;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class MemberSelectTeamIcon : MonoBehaviour
	{
        public Button button;

		public GameObject newBadge;

        public Image iconImage;

		private MemberSelectTeamIconControl teamIconControl;

		/// <summary>
		/// A schoolId of 0 makes SetTeamIcon skip loading, which leaves both sprites null.
		/// </summary>
		public uint schoolId { get; private set; }

		public uint teamId { get; private set; }

		public bool newBadgeActive { get; private set; }

		private Sprite notSelectIcon;

		private Sprite selectIcon;

		/// <summary>
		/// Scale applied to the image while the icon is selected; when it is not selected the scale
		/// is reset to one.
		/// </summary>
		[SerializeField]
		private Vector3 setScalse = new Vector3(1.2f, 1.2f, 1.2f);

		/// <summary>
		/// When false, SetSelect only reveals the image and the badge and never swaps the sprite or
		/// the scale.
		/// </summary>
		public bool selectChange;

		public IEnumerator Setup(MemberSelectTeamIconControl setTeamIconControl, uint setSchoolId, uint setTeamId, bool setNewBadgeActive)
		{
			// With a null control, nothing is stored or loaded, and the ids keep their defaults.
			if (setTeamIconControl != null)
			{
				this.teamIconControl = setTeamIconControl;
				this.schoolId = setSchoolId;
				this.teamId = setTeamId;
				this.newBadgeActive = setNewBadgeActive;

				// Setup finishes only after both sprite loads have completed.
				yield return this.StartCoroutine(SetTeamIcon());
			}
		}

		public void SetNewBadgeActive(bool active)
		{
			if (this.newBadge != null)
			{
				this.newBadge.SetActive(active);
			}
		}

        public void SetSelect(bool active)
		{
			if (this.iconImage != null)
			{
				if (this.selectChange)
				{
					this.iconImage.sprite = active ? this.selectIcon : this.notSelectIcon;

					this.iconImage.transform.localScale = (active) ? this.setScalse : Vector3.one;
				}
				// The image is enabled whether or not the icon is selected. This is where the
				// image becomes visible after Start hid it.
				this.iconImage.enabled = true;
				this.SetNewBadgeActive(this.newBadgeActive);
			}

		}

		private void Start() 
		{
			if (this.button != null)
			{
				this.button.onClick.AddListener(this.OnClick);
			}

			if (this.iconImage != null)
			{
				// The image stays hidden until SetSelect runs, even if the sprites have already
				// loaded.
				this.iconImage.enabled = false;
			}
			this.SetNewBadgeActive(false);
		}

		private void OnClick()
		{
			if (this.teamIconControl != null)
			{
				this.teamIconControl.SelectTeam(this.schoolId, this.teamId);
			}
		}

		private IEnumerator SetTeamIcon()
		{
			if (this.iconImage == null || this.schoolId == 0)
			{
				yield break;
			}

			uint notSelectIconResId = 0;
			uint selectIconResId = 0;

			// A nonzero teamId takes the icons from the team table; otherwise the school table is
			// used. For example, school 3 with team 0 reads row 3 of SchoolDef.
			if (this.teamId != 0)
			{
				notSelectIconResId = DBaccessor.DB.Instance.TeamDef.get_iconResId((int)teamId);
				selectIconResId = DBaccessor.DB.Instance.TeamDef.get_selectIconResId((int)teamId);
			}
			else
			{
				notSelectIconResId = DBaccessor.DB.Instance.SchoolDef.get_iconResId((int)schoolId);
				selectIconResId = DBaccessor.DB.Instance.SchoolDef.get_selectIconResId((int)schoolId);
			}

			// The loads run one after the other. A load that fails leaves its field untouched,
			// which is null on the first setup.
			yield return this.StartCoroutine(LoadSetSprite(notSelectIconResId, delegate (Sprite setSprite) { this.notSelectIcon = setSprite; }));
			yield return this.StartCoroutine(LoadSetSprite(selectIconResId, delegate (Sprite setSprite) { this.selectIcon = setSprite; }));

			if (this.iconImage != null)
			{
				this.iconImage.sprite = this.notSelectIcon;
			}
		}

        private IEnumerator LoadSetSprite(uint resId, System.Action<Sprite> setSprite)
		{
			// A resource id of 0 skips both the load and the callback.
			if (resId == 0)
			{
				yield break;
			}

			LoadAssetOperation loadAssetAsync = AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
			if (loadAssetAsync != null)
			{
                yield return new WaitUntil(loadAssetAsync.IsDone);

				Sprite sprite = loadAssetAsync.GetAsset<Sprite>();
				// A missing or wrongly typed asset ends the load without calling the callback.
				if (sprite == null)
				{
                    yield break;
				}

                setSprite(sprite);
			}
		}
	}
}
