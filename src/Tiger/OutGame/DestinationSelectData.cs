/*
 * Adds a selection frame to one entry of the destination character list, and decides whether the
 * entry can be used from ownership and the caller's flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DBaccessor;
using Message;
using Sound;

namespace Tiger.OutGame
{
    /// <summary>
    /// 目的地セレクト用のデータ管理
    /// </summary>
    public class DestinationSelectData : CharacterListDialogData
    {
        [SerializeField]
        private GameObject selectObj;

        //---------------------------------
        // パブリック関数(便利系)
        //---------------------------------
        public void SetSelect(bool select, bool buttonActive = true)
        {
            // 選択の枠を表示
            if (selectObj != null)
            {
                selectObj.SetActive(select);
            }

            // 選択中は有効にする
            // 自分のキャラ以外はアクティブにしない
            bool charaAndButtonActive = charaHave && buttonActive;
            if (charaImage != null)
            {
                charaImage.color = charaAndButtonActive == true ? Color.white : Color.grey;
            }
            if (button != null)
            {
                button.interactable = charaAndButtonActive;
            }

            if (disable != null)
            {
                disable.SetActive(!charaAndButtonActive);
            }
        }
    }
}
