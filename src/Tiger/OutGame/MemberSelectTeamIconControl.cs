/*
 * Builds and manages a row of team icons cloned from a template under iconStage. SetupIconArray
 * destroys any earlier icons and creates one clone per entry. It waits for each clone's Setup in
 * turn and then marks the first entry as selected. A click on an icon reaches memberSelectControl
 * through SelectTeam. SetSelectTeamDisplay highlights the icon whose school and team ids both
 * match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.OutGame
{
	public class MemberSelectTeamIconControl : MonoBehaviour
	{
		[System.Serializable]
		public class TeamIcons
		{
			public MemberSelectTeamIcon[] icons;
		}

		public MemberSelectControl memberSelectControl;

		public GameObject[] newBadgeForAll;

		public MemberSelectTeamIcon iconBase;

		public Transform iconStage;

		/// <summary>
		/// Set once any entry carries a new flag. Nothing here clears it, so later SetupIconArray
		/// calls cannot switch the shared badges back off.
		/// </summary>
		private bool existNew;

		private List<MemberSelectTeamIcon> iconList;

		private void Start()
		{
			this.SetNewBadgeForAll(false);
			if (this.iconBase != null)
			{
				// The template stays inactive, so only the clones appear; each clone is activated
				// after it is instantiated.
				this.iconBase.gameObject.SetActive(false);
			}
		}

		public void SelectTeam(uint schoolId, uint teamId)
        {
			if (this.memberSelectControl != null)
			{
				this.memberSelectControl.SetSelectTeam(schoolId, teamId);
			}
        }

		public void SetSelectTeamDisplay(uint schoolId, uint teamId)
		{
			// アイコンリストが空だったら処理を行わない
			if (iconList.IsNullOrEmpty()) return;

			for(int i=0 ; i<iconList.Count ; i++)
			{
				if (iconList[i] == null)
				{
					continue;
				}

				// An icon counts as selected only when both ids match. For example, an icon for
				// school 3 and team 0 is not selected by school 3 and team 5.
				iconList[i].SetSelect(iconList[i].schoolId == schoolId && iconList[i].teamId == teamId);
			}
		}

        public struct SetTeamIconData
        {
			public uint schoolUid;
			public uint teamUid;
            public bool newFlag;
        }

        public IEnumerator SetupIconArray(List<SetTeamIconData> setTeamList)
        {
			// If the template or the stage is missing, or the list is empty, the call does nothing
			// and the existing icons stay.
			if (this.iconBase != null && this.iconStage != null && !setTeamList.IsNullOrEmpty())
			{
				if (iconList != null)
				{
					/// 再度アイコンリストをセットする場合は、現在のリストのアイコンを破壊してクリアする。
					for(int i=0 ; i<iconList.Count ; ++i)
					{
						if (iconList[i] == null)
						{
							continue;
						}
						Destroy(iconList[i].gameObject);
					}
					iconList.Clear();
				}
				else
				{
					iconList = new List<MemberSelectTeamIcon>();
				}

				for (int i=0 ; i<setTeamList.Count ; i++)
				{
					MemberSelectTeamIcon iconBuff = Object.Instantiate(this.iconBase, this.iconStage);
                    iconBuff.gameObject.SetActive(true);
					
					// Each icon's Setup is awaited before the next clone is made, so the total
					// wait is the sum of all the sprite loads.
					yield return StartCoroutine( iconBuff.Setup(
														setTeamIconControl: this
														, setSchoolId: setTeamList[i].schoolUid
														, setTeamId: setTeamList[i].teamUid
														, setNewBadgeActive: setTeamList[i].newFlag ) );

                    if (!existNew)
                    {
                        if (setTeamList[i].newFlag)
                        {
							// 上位にNew！？マーク表示
							this.SetNewBadgeForAll(true);
							this.existNew = true;
						}
                    }

					this.iconList.Add(iconBuff);
				}

				// The first entry becomes the initial selection.
				this.SetSelectTeamDisplay(setTeamList[0].schoolUid, setTeamList[0].teamUid);
			}
        }

		/// <summary>
		/// teamリストのnewアイコンを表示非表示切替
		/// </summary>
		/// <param name="active">表示非表示フラグ</param>
        private void SetNewBadgeForAll(bool active)
		{
			if (this.newBadgeForAll == null)
			{
				return;
			}

			for(int i=0 ; i<this.newBadgeForAll.Length; i++)
			{
				if (this.newBadgeForAll[i] == null)
				{
					// A null element ends the loop, so badges after it are left unchanged.
					return;
				}

				this.newBadgeForAll[i].SetActive(active);
			}
		}
	}
}
