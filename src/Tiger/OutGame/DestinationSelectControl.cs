/*
 * Extends the character list dialog with a row of travel-time toggles and an amulet-use toggle,
 * used to choose which character goes to a destination and for how long. Open first syncs the
 * toggles to the given time index and opens the base dialog. It then notifies onChangeStageFunc
 * and onChangeUseItemFunc listeners with that index and the item flag, which is forced off when no
 * amulet is held. Start wires the same toggles to those notifications and adds
 * UpdateButtonByChangeChara to the base character-change list. The isOpening flag, set only while
 * Open runs, silences the selection sound as the initial state is applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DBaccessor;
using Message;
using Sound;

namespace Tiger.OutGame
{
    /// <summary>
    /// キャラ選択ダイアログ制御
    /// </summary>
    public class DestinationSelectControl : CharacterListDialogControl
    {
        [Serializable]
        public class StageTimeToggle
        {
            public Toggle   toggle;         // トグル
            public Text[]   label;          // 指定時間と表示テキスト
            public Text     getPt;          // 獲得ポイント
        }

        #region inspecterに作成する場所
        /// <summary>選択中の目的地の出力先(遷移時間)</summary>
        [SerializeField]
        private StageTimeToggle[]                       stageTimeToggles;       // 遷移時間トグル
        /// <summary>お守り使用のON、OFF</summary>
        [Space()]
        [SerializeField]
        private Toggle                                  amuletUse;              // お守りを使うトグル
        [SerializeField]
        private Button                                  amuletShop;             // ショップへ飛ぶ
        [SerializeField]
        private Text                                    amuletNum;              // お守り所持数の表示
        #endregion

        #region 変更通知関数群
        /// <summary>選択中の目的地の出力先(遷移時間)</summary>
        public delegate void OnChangeTime(uint timeId);
        [Space()]
        public List<OnChangeTime>              onChangeStageFunc = new List<OnChangeTime>();
        public delegate void OnChangeUseItem(bool useItem);
        /// <summary>
        /// Receives the effective amulet flag from Open and from every change of the amulet toggle.
        /// </summary>
        public List<OnChangeUseItem>           onChangeUseItemFunc = new List<OnChangeUseItem>();
        #endregion


        /// <summary>
        /// True only while Open runs; UpdateButtonByChangeChara reads it to skip the sound effect.
        /// </summary>
        private bool isOpening = false;

        //---------------------------------
        // パブリック関数(便利系)
        //---------------------------------
        /// <summary>
        /// ダイアログを開く(基底の挙動にplus)
        /// </summary>
        /// <param name="charaId">選択中のキャラId</param>
        /// <param name="useItem">お守りを使うか</param>
        /// <param name="timeId">選択中の遷移時間</param>
        public void Open(uint charaId = 0, bool useItem = false, uint timeId = 0)
        {
            isOpening = true;

            // Sets the confirm button before the dialog opens, so a charaId of 0 opens with
            // confirm disabled.
            UpdateButtonByChangeChara(charaId);

            if (ArrayExtentions.IsNullOrEmpty(stageTimeToggles) == false)
            {
                for (uint index = 0; index < stageTimeToggles.Length; index++)
                {
                    if (stageTimeToggles[index] == null ||
                        stageTimeToggles[index].toggle == null)
                    {
                        return;
                    }
                    // Exactly the toggle whose index equals timeId is switched on, and a timeId
                    // past the last toggle leaves all of them off. Once Start has run, switching a
                    // toggle on also fires its listener and thus ChangeTime.
                    stageTimeToggles[index].toggle.isOn = timeId == index;
                }
            }

            base.Open();

            ChangeChara(charaId);
            ChangeTime(timeId);

            Item amulet = GetAmulet();
            if (amuletNum != null)
            {
                amuletNum.text = (amulet == null ? 0 : amulet.count).ToString();
            }

            // The requested flag survives only with at least one amulet: true with a count of 0,
            // or with no amulet item at all, becomes false.
            useItem &= (amulet == null ? false : amulet.count > 0);
            ChangeUseItem(useItem);

            if (amuletUse != null)
            {
                // Setting isOn fires the toggle's onValueChanged, which calls ChangeUseItem again
                // when the value actually changes.
                amuletUse.isOn = useItem;
            }

            isOpening = false;
        }

        /// <summary>
        /// 選択中のキャラを設定
        /// </summary>
        /// <param name="charaId">行くフレンドのId 行かないのは０</param>
        public void SetSelectChara(uint charaId, List<uint> otherList)
        {
            if (ArrayExtentions.IsNullOrEmpty(charaDataList) == true)
            {
                return;
            }

            for (int charaDataIndex = 0; charaDataIndex < charaDataList.Count; charaDataIndex++)
            {
                // Only entries whose exact runtime type is DestinationSelectData are updated;
                // nulls and any subclass are skipped.
                if (charaDataList[charaDataIndex] == null ||
                    charaDataList[charaDataIndex].GetType() != typeof(DestinationSelectData))
                {
                    continue;
                }

                DestinationSelectData destinationSelectData = (DestinationSelectData)charaDataList[charaDataIndex];

                // otherListに含まれていたらグレーアウト
                bool otherIn = ArrayExtentions.IsNullOrEmpty(otherList) == false ?
                               otherList.Exists(target => target == destinationSelectData.charaUid) :
                               false;
                // Characters in otherList are drawn as selected but with the button disabled.
                // Example: with charaId 3 and otherList {5}, entry 5 gets SetSelect(true, false),
                // entry 3 gets (true, true), and every other entry gets (false, true).
                bool isSelect = otherIn == true ? true : destinationSelectData.charaUid == charaId;
                destinationSelectData.SetSelect(isSelect, !otherIn);
            }
        }


        /// <summary>
        /// 目的地をセット
        /// </summary>
        /// <param name="id">クエストID</param>
        public void SetStage(uint id)
        {
            for (int toggleIndex = 0; toggleIndex < stageTimeToggles.Length; toggleIndex++)
            {
                // At most five toggles are filled, indices 0 to 4, and each index is passed to the
                // TravelInfo lookups as the time slot for quest id.
                if (toggleIndex >= 5)
                {
                    break;
                }
                if (stageTimeToggles[toggleIndex] == null)
                {
                    continue;
                }
                Text[] timeTextArray = stageTimeToggles[toggleIndex].label;

                if (ArrayExtentions.IsNullOrEmpty(timeTextArray) == false)
                {
                    // The same formatted time is written to every label of this toggle.
                    string timeText = GetTimeText(DB.Instance.TravelInfo.get_elapseTime(id, toggleIndex));

                    for (int textIndex = 0; textIndex < timeTextArray.Length; textIndex++)
                    {
                        if (timeTextArray[textIndex] == null)
                        {
                            continue;
                        }
                        timeTextArray[textIndex].text = timeText;
                    }
                }
                if(stageTimeToggles[toggleIndex].getPt != null)
                {
                    ushort pt = DB.Instance.TravelInfo.get_girlpowers(id, toggleIndex);
                    // The point value is passed as the argument of the message text.
                    stageTimeToggles[toggleIndex].getPt.text = MessageManager.Instance.GetMessage( 9875,pt);
                }
            }
        }

        //---------------------------------
        // プライベート関数系処理
        //---------------------------------
        /// <summary>
        /// はじめの組み立て
        /// </summary>
        void Start()
        {
            if (amuletShop != null)
            {
                amuletShop.onClick.AddListener(GoShopScene);
            }

            if (amuletUse != null)
            {
                amuletUse.onValueChanged.AddListener(ChangeUseItem);
            }

            onChangeCharaFunc.Add(UpdateButtonByChangeChara);

            if(ArrayExtentions.IsNullOrEmpty(stageTimeToggles) == true)
            {
                return;
            }

            for (uint index = 0; index < stageTimeToggles.Length; index++)
            {
                if (stageTimeToggles[index] == null || 
                    stageTimeToggles[index].toggle == null)
                {
                    continue;
                }

                // Copied on each iteration because a C# for loop shares one variable across
                // iterations; capturing index directly would make every lambda see the final
                // value.
                uint timeIndex = index;
                stageTimeToggles[index].toggle.onValueChanged.AddListener(
                (onActive) =>
                {
                    // A toggle turning off is ignored, so only the newly chosen index is reported.
                    if (onActive == true)
                    {
                        ChangeTime(timeIndex);
                    }
                }
                );
            }
        }

        void UpdateButtonByChangeChara(uint id)
        {
            if (isOpening == false)
            {
                // The sound plays only for character changes made after opening, not for the state
                // applied inside Open.
                SoundManager.PlaySE(SOUNDSE.Defs.OK);
            }

            if (dialogControl == null ||
                dialogControl.confirmButton == null)
            {
                return;
            }

            // 未選択(0)は決定が押せない
            // それ以外は押せる
            dialogControl.confirmButton.interactable = id != 0;
        }

        void ChangeTime(uint id)
        {
            if (ArrayExtentions.IsNullOrEmpty(onChangeStageFunc) == true)
            {
                return;
            }

            for (int index = 0; index < onChangeStageFunc.Count; index++)
            {
                if (onChangeStageFunc[index] == null)
                {
                    return;
                }
                onChangeStageFunc[index](id);
            }
        }

        void ChangeUseItem(bool use)
        {
            if (ArrayExtentions.IsNullOrEmpty(onChangeUseItemFunc) == true)
            {
                return;
            }

            for (int index = 0; index < onChangeUseItemFunc.Count; index++)
            {
                if (onChangeUseItemFunc[index] == null)
                {
                    return;
                }
                onChangeUseItemFunc[index](use);
            }
        }

        string GetTimeText(uint time)
        {
            // 1時間以内
            if (time < 60)
            {
                // Values under 60 are shown as they are with one unit message. Otherwise integer
                // division by 60 drops the remainder, so 59 shows 59 and 90 shows 1.
                return time.ToString() + MessageManager.Instance.GetMessage(10384);
            }

            return (time / 60).ToString() + MessageManager.Instance.GetMessage(10383);
        }

        void GoShopScene()
        {
            if(GameControl.IsBlocked(gameObject) == true ||
               dialogControl == null)
            {
                return;
            }

            // The scene change is registered as a close listener before Close is called. When the
            // dialog reports its close, WalkControl.OnBack is pushed as the state to return to and
            // then the Shop scene is loaded.
            dialogControl.onClose.AddListener(
                (_) =>
                {
                    // お守りを買ったら帰ってくるように登録
                    HeaderControl.PushState(WalkControl.OnBack);

                    GameControl.GotoScene(
                        "Shop"
                        , true
                        , true
                        , false
                        , HeaderControl.StaminaType.Stamina
                        , 10003
                        , 15082
                        , true
                        , 15
                        , 100
                    );
                }
            );

            dialogControl.Close();
        }


        Item GetAmulet()
        {
            // List.Find returns null when the player holds no item with this uid; Open treats that
            // as a count of 0.
            return PlayerStatus.current.itemList.Find(target => target.info.uid == 170000);
        }
    }
}
