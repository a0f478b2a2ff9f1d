/*
 * Club settings editor: Init loads the mark table and sets mark, policy and approval toggles from
 * the player's current club. MakeResult later reads the toggles back into markId, policyType and
 * approvalType. Policy toggle index i stands for value 1001 + i, while an approval toggle's index
 * is its value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sound;
using Message;
using DBaccessor;

namespace Tiger
{
	namespace OutGame
	{
		public class ClubDetailEditControl : MonoBehaviour
		{
			public List<Toggle> tabToggle;
			public List<Toggle> markToggle;
			public List<Toggle> policyToggle;
			public List<Toggle> approvalToggle;

			public uint markId;
			public uint policyType;
			public uint approvalType;

			public ClubmarkTableControl clubmarkTableControl;

			public GuildControl guildControl;

			void Start()
			{
				List<List<Toggle>> tmp = new List<List<Toggle>>();
				// Only tab toggles get this handler, which plays the OK sound when a toggle turns
				// on.
				tmp.Add(tabToggle);

				foreach(List<Toggle> toggleList in tmp)
				{
					foreach(Toggle t in toggleList)
					{
						t.onValueChanged.AddListener((bool a) =>
						{
								if (a)
								{
									SoundManager.PlaySE(SOUNDSE.Defs.OK);
								}
						});
					}
				}
			}

			public void Init()
			{
				StartCoroutine(_Init());
			}

			IEnumerator _Init()
			{
				// Select can only find the mark once the table is filled, so this waits for
				// SetList2.
				yield return StartCoroutine(clubmarkTableControl.SetList2(guildControl.clubmarkList, PlayerStatus.current.club.club.mark_id));
				initToggle(tabToggle, 0);
				clubmarkTableControl.Select(PlayerStatus.current.club.club.mark_id);
                initToggle(policyToggle, PlayerStatus.current.club.club.policy_type, 1001);
				initToggle(approvalToggle, PlayerStatus.current.club.club.approval_type);
			}

			public void MakeResult()
			{
				markId = clubmarkTableControl.GetSelectionId();

				policyType = 1001;
				for (int i = 0; i < policyToggle.Count; i++)
				{
					if (policyToggle[i].isOn)
					{
						// The first toggle that is on wins; with none on, the default 1001 stays.
						policyType = 1001 + (uint)i;
						break;
					}
				}

				approvalType = 0;
				for (int i = 0; i < approvalToggle.Count; i++)
				{
					if (approvalToggle[i].isOn)
					{
						approvalType = (uint)i;
						break;
					}
				}
			}

			void initToggle(List<Toggle> toggleList, uint selected, uint startValue =0)
			{
				for (int i = 0; i < toggleList.Count; i++)
				{
					// Policy 1002 with start 1001 turns index 1 on; a value below startValue wraps
					// as uint, so no toggle turns on.
					toggleList[i].isOn = (i == selected - startValue ? true : false);
				}				
			}

		}
	}
}
