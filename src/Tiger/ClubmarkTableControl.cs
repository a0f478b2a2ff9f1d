/*
 * Club mark table that fills its icons from a Clubmark list and tracks selection through each
 * icon's toggle. SetList2 deactivates and reactivates the scroll view, waits for ResetList, then
 * selects the given mark. GetSelectionId reports the first toggled-on mark, or 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Message;
using DBaccessor;

namespace Tiger
{
	namespace OutGame
	{
		public class ClubmarkTableControl : GenericTableControl<ClubmarkIconControl, Clubmark>
		{
            public List<Clubmark> clubmarkList;
            public void SetList(List<Clubmark> _clubmarkList, uint mark_id = 0)
            {
                // Fire-and-forget form; callers that must wait use SetList2 directly.
                base.StartCoroutine(this.SetList2(_clubmarkList, mark_id));
            }

            public IEnumerator SetList2(List<Clubmark> _clubmarkList, uint mark_id)
            {
                this.scrollView.gameObject.SetActive(false);
                this.scrollView.gameObject.SetActive(true);
                yield return base.ResetList(_clubmarkList);
                this.Select(mark_id);
                yield break;
            }

            public void Select(uint mark_id = 0)
            {
                for (int i = 0; i < this.dataList.Count; i++)
                {
                    // Mark 0 turns only the first icon on; otherwise each icon with that mark is
                    // turned on and the rest off. The loop runs to dataList.Count but indexes
                    // iconList, so iconList must be at least that long.
                    if (mark_id != 0u)
                    {
                        this.iconList[i].isOn = (this.iconList[i].clubmark.mark_id == mark_id);
                    }
                    else
                    {
                        this.iconList[i].isOn = (i == 0);
                    }
                }
            }

            public uint GetSelectionId()
            {
                for (int i = 0; i < this.iconList.Count; i++)
                {
                    bool isOn = this.iconList[i].isOn;
                    if (isOn)
                    {
                        return this.iconList[i].clubmark.mark_id;
                    }
                }
                return 0u;
            }

            /// <summary>
            /// Turns only the first icon on; Unity also calls a method with this name in the editor
            /// when the component is added or reset.
            /// </summary>
            public void Reset()
            {
                for (int i = 0; i < this.iconList.Count; i++)
                {
                    this.iconList[i].isOn = (i == 0);
                }
            }

		}
	}
}
