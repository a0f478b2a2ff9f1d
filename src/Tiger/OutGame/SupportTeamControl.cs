/*
 * Friend-team list for picking one team as battle support, built on GenericTableControl. Init
 * clears the selection and rebuilds the rows through ResetList. It then wires each row's select
 * and card buttons, shows the status columns and calls onEnd once. iconSelect keeps at most one
 * row selected and mirrors it in currentBattleFriend. OnSort re-sorts through SetSortCoroutine and
 * then either selects the top row or re-marks the row that holds currentBattleFriend. A row's card
 * button opens cardDisplay with the team leader and pushes a header state, which the close button
 * pops again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tiger.EvdevanJackpot;
using DBaccessor;
using Message;

using System.Collections;


namespace Tiger.OutGame
{
	public class SupportTeamControl : GenericTableControl<DeckFriendTeamControl, FriendTeam>
	{
		public ButtonAdapter switchButton;
		public ButtonAdapter cardCloseButton;
		public bool isSkill = false;

		public FriendTeamSortRule sortRule = new FriendTeamSortRule("Rank", false);

		public FriendTeam currentBattleFriend { get; set; }

		private const int kFriendIndex = 4;

		[Header("Card Display")]
		public SimpleCardDisplay cardDisplay;

		private void Start()
		{
			switchButton.onClick.AddListener(OnSwitch);
			// The template is hidden, and any rows left under content are destroyed with iconList
			// cleared, so the list stays empty until Init.
			template.gameObject.SetActive(false);
			
			content.GetChildren().ForEach(a =>
			{
				Destroy(a);
			});
			iconList.Clear();
            
            cardCloseButton.onClick.AddListener(() =>
            {
                // The close button is disabled until a card opens again, so a second press cannot
                // pop the header state twice.
                cardCloseButton.interactable = false;
                HeaderControl.PopState();
                cardDisplay.Close();
            });
        }
        
        /// <summary>
        /// フレンド初期化
        /// </summary>
        /// <param name="friendTeamList">フレンドチーム配列</param>
        public void Init(List<FriendTeam> friendTeamList, Action onEnd = null)
        {
            currentBattleFriend = null;
            StartCoroutine(UpdateFriendTeamList(friendTeamList, onEnd));
        }

        /// <summary>
        /// フレンドチーム配列更新
        /// </summary>
        /// <param name="friendTeamList">フレンドチーム配列</param>
        IEnumerator UpdateFriendTeamList(List<FriendTeam> friendTeamList, Action onEnd)
        {
            yield return StartCoroutine(ResetList(friendTeamList));
                        
            iconList.ForEach(icon =>
            {
                icon.selectButton.onClick.AddListener(() =>
                {
                    // The Toggle's isOn is read at click time, so each row's selectButton needs a
                    // Toggle on the same object.
                    bool isOn = icon.selectButton.GetComponent<Toggle>().isOn;
                    Debug.Log("選択ボタンが押されました。FriendTeam = " + icon + ", isOn = " + isOn);
                    iconSelect(icon, isOn);
                });
                icon.cardButton.onClick.AddListener(() =>
                {
                    Debug.Log("カードボタンが押されました。FriendTeam = " + icon);

                    HeaderControl.PushState(cardDisplay.Close);
                    cardCloseButton.interactable = true;
                    
                    cardDisplay.SetCardData(icon.friendTeam.team.Leader, true);
                    cardDisplay.SetModel(icon.friendTeam.team.Leader.info.CharacterType);
                    cardDisplay.Open();
                });
            });

            // isSkill is reset to false, so each refresh starts on the status view whatever was
            // switched before.
            isSkill = false;
            switchSkillOrStatus();

            if (onEnd != null)
            {
                onEnd();
            }
        }

        private void iconSelect(DeckFriendTeamControl icon, bool isOn)
        {
            icon.SetSelect(sortRule, isOn);
            icon.selectButton.GetComponent<Toggle>().isOn = isOn;

            // Selecting a row clears every other row. Deselecting clears only currentBattleFriend
            // and leaves the other rows as they are.
            if (isOn)
            {
                currentBattleFriend = icon.friendTeam;
                iconList.ForEach(f =>
                {
                    if (f != icon)
                    {
                        f.SetSelect(sortRule, false);
                        f.selectButton.GetComponent<Toggle>().isOn = false;
                    }
                });
            }
            else
            {
                currentBattleFriend = null;
            }
        }

		private void OnSwitch()
		{
			isSkill = !isSkill;

			switchSkillOrStatus();
		}

		private void switchSkillOrStatus()
		{
			for (int i = 0; i < iconList.Count; i++)
			{
				iconList[i].skillInfo.gameObject.SetActive(isSkill);
				iconList[i].statusInfo.gameObject.SetActive(!isSkill);
			}
		}

        public void OnSort( FriendTeamSortRule _sortRule, bool isSelectTop = false)
        {
            StartCoroutine( _OnSort(_sortRule, isSelectTop) );
        }

        IEnumerator _OnSort(FriendTeamSortRule _sortRule, bool isSelectTop)
        {
            sortRule = _sortRule;
            yield return SetSortCoroutine(sortRule);

            // Deselecting each row sets currentBattleFriend to null, and selecting row 0 then sets
            // it to the top team. An empty list leaves it null.
            if (isSelectTop)
            {
                foreach (var fr in iconList)
                {
                    iconSelect(fr, false);
                }
                if (iconList.Count > 0)
                {
                    iconSelect(iconList[0], true);
				}
			}else
			{
				//先に首リストを表示内容選択済みだった時は選択済みを外す
				iconList.ForEach(f => f.SetSelect( sortRule, f.friendTeam == currentBattleFriend ) );
			}
		}
	}
}
