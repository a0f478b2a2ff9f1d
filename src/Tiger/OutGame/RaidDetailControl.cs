/*
 * Shows the detail dialog for one raid and runs the actions started from it. Show fills the dialog
 * through SetData, which stores the raid in the static target and its information record in
 * raidInfo. SetData also sets the cost markers, the support-request buttons and the sortie button,
 * then rebuilds the participant rows. Listeners wired in Start lead to support requests, the
 * reward view, BP recovery, or the sortie flow, which either confirms a battle start or offers
 * recovery items and the shop. Network calls run as coroutines held in apiCoroutine, and their
 * replies feed back into SetData or the raid list, while Update blinks the BP markers that a
 * sortie would spend.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Caltenex.WebNetwork;
using System.Collections.Generic;
using System.Linq;
using DBaccessor;
using static DBaccessor.SOUNDSE;
using Sound;
using Message;
using Tiger.Common;

namespace Tiger.OutGame
{
    public class RaidDetailControl : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance and keeps the last raid passed to SetData
        /// after the dialog closes; Relief, IsRelieved, both coroutines, Recovery and GotoGame read
        /// it.
        /// </summary>
        public static NwoRaid target = null;

        [SerializeField] private RaidListControl raidList = null;
        [SerializeField] private DialogControl dialog = null;
        [SerializeField] private RaidListBanner raidListBanner = null;
        [SerializeField] private GameObject[] needBpObject = null;
        [SerializeField] private Button infoButton = null;
        [SerializeField] private RaidRewardDialog rewardDialog = null;

        [Header("救援")]
        [SerializeField] private GameObject requestObj = null;
        [SerializeField] private ButtonAdapter requestFollowerButton = null;
        [SerializeField] private ButtonAdapter requestClubButton = null;
        [SerializeField] private ButtonAdapter requestAnyoneButton = null;

        [Header("参加者")]
        [SerializeField] private RaidJoinuser raidJoinuserBase = null;
        [SerializeField] private RectTransform raidJoinuserStage = null;
        [SerializeField] private Text raidNonJoinuserLabel = null;
        /// <summary>
        /// Rows cloned by SetupJoinuser; they are destroyed and cleared on each rebuild so rows
        /// from an earlier raid do not pile up.
        /// </summary>
        private List<RaidJoinuser> joinuserList = new List<RaidJoinuser>();

        [Header("汎用ダイアログ")]
        [SerializeField] private DialogControl errorDialog = null;
        [SerializeField] private DialogControl reliefDialog = null;

        [Header("BP")]
        [SerializeField] private DialogControl bpDialog = null;
        [SerializeField] private DialogControl bpCostDialog = null;
        [SerializeField] private Text beforeBPText = null;
        [SerializeField] private Text afterBPText = null;

        /// <summary>
        /// One marker per BP point; Update keeps index i visible when i &lt; nowBP and blinks the
        /// ones a sortie would spend.
        /// </summary>
        [SerializeField] private GameObject[] bpObj = null;
        [SerializeField] private float flashingTime = 0.5f;

        [Header("BP回復")]
        [SerializeField] private DialogControl bpRecoveryDialog = null;
        [SerializeField] private BPRecoverySet bpRecoverySet = null;
        [SerializeField] private BPRecoverySet bpFullRecoverySet = null;

        [Header("ボタン")]
        [SerializeField] private ButtonAdapter sortieButton = null;

        /// <summary>
        /// Stays null until the first SetData that passes its null checks; OnSortieButton does
        /// nothing while it is null.
        /// </summary>
        private NwoRaidInformation raidInfo = null;
        /// <summary>
        /// Taken from use_lp and only used to decide how many needBpObject entries are shown.
        /// </summary>
        private int costBp = 0;

        /// <summary>
        /// Blink state for Update: costBPDisplay flips each time timeCount reaches flashingTime,
        /// and nowBP and useBP are set in OnSortieButton before the cost dialog opens.
        /// </summary>
        private bool costBPDisplay = false;
        private float timeCount = 0;
        private uint nowBP = 0;
        private uint useBP = 0;

        /// <summary>
        /// Non-null while a request coroutine runs; Relief, OnSortieButton and Recovery start
        /// nothing while it is set, and each coroutine clears it after its request has been
        /// yielded.
        /// </summary>
        private Coroutine apiCoroutine = null;

        [SerializeField] private Color strBaseColor = Color.black;
        [SerializeField] private Color strWarningColor = Color.black;

        /// <summary>
        /// Returns without change when the dialog is missing or already active, so a second call
        /// while open keeps the shown raid; data is filled before the dialog becomes visible.
        /// </summary>
        public void Show(NwoRaid setData, NwoRaidInformation setRaidInfo, List<NwoRaidJoinuser> setJoinuser)
        {
            if (dialog == null || dialog.isActiveAndEnabled) return;
            SetData(setData, setRaidInfo, setJoinuser);
            dialog.Show();
        }

        public bool IsOpen()
        {
            return dialog != null ? dialog.isActiveAndEnabled : false;
        }

        /// <summary>
        /// Listeners are added once here, so they act on whatever raid SetData last stored rather
        /// than capturing one.
        /// </summary>
        private void Start()
        {
            ReliefInit();
            InitJoinuser();

            if (sortieButton != null)
            {
                sortieButton.onClick.AddListener(OnSortieButton);
            }

            if (infoButton != null)
            {
                infoButton.onClick.AddListener(() => { OnReward(); });
            }

            if (bpRecoverySet.button != null)
            {
                bpRecoverySet.button.onClick.AddListener(() => { Recovery(false); });
            }

            if (bpFullRecoverySet.button != null)
            {
                bpFullRecoverySet.button.onClick.AddListener(() => { Recovery(true); });
            }

            if (raidNonJoinuserLabel != null)
            {
                raidNonJoinuserLabel.text = GetMessage(15302);
            }

            if (rewardDialog != null)
            {
                // Pairs with OnReward, which disables the detail dialog's outside buttons while
                // the reward dialog is open.
                rewardDialog.dialog.onClose.AddListener((_) =>
                {
                    if (dialog != null)
                    {
                        dialog.SetActiveOutSideDialogButton(true);
                    }
                });
            }
        }

        /// <summary>
        /// Worked example: with nowBP 5 and useBP 2, markers 3 and 4 blink, 0 to 2 stay on and 5
        /// onward stay off; before any sortie both values are 0, so every marker is hidden.
        /// </summary>
        private void Update()
        {
            timeCount += Time.deltaTime;
            if (flashingTime > timeCount) return;
            timeCount = 0;

            // Markers are refreshed only on a blink tick, so a change to nowBP shows up at the
            // next tick at the latest.
            if (bpObj.IsNullOrEmpty()) return;

            costBPDisplay = !costBPDisplay;

            for (int i = 0; i < bpObj.Length; i++)
            {
                if (bpObj[i] == null) continue;

                if ((nowBP - useBP) <= i && i < nowBP)
                {
                    bpObj[i].SetActive(costBPDisplay);
                }
                else
                {
                    bpObj[i].SetActive(i < nowBP);
                }
            }
        }

        /// <summary>
        /// Any null argument leaves everything untouched. target and raidInfo are stored before the
        /// id checks, so a zero raidboss_base_id or battle_rival_param_id updates them but skips
        /// every UI refresh, including the participant rows.
        /// </summary>
        private void SetData(NwoRaid setData, NwoRaidInformation setRaidInfo, List<NwoRaidJoinuser> setJoinuser)
        {
            if (setData == null || setRaidInfo == null || setJoinuser == null) return;
            target = setData;
            raidInfo = setRaidInfo;

            uint raidBossBaseId = setRaidInfo.raidboss_base_id;
            if (raidBossBaseId == 0) return;
            uint battleRivalParamId = setRaidInfo.battle_rival_param_id;
            if (battleRivalParamId == 0) return;

            if (raidListBanner != null)
            {
                raidListBanner.Setup(target, null, null);
            }

            // The first costBp markers are shown and the rest hidden; for example, use_lp 3 shows
            // indices 0 to 2.
            costBp = setRaidInfo.use_lp;
            if (!needBpObject.IsNullOrEmpty())
            {
                for (int i = 0; i < needBpObject.Length; i++)
                {
                    if (needBpObject[i] == null) continue;
                    needBpObject[i].SetActive(i < costBp);
                }
            }

            // is_reino holds when the state matches any of three configured common-key values; it
            // hides the sortie button and, through is_owner, the request panel.
            bool is_reino = raidInfo.state == GetCommonKeyInt(34014)
                            || raidInfo.state == GetCommonKeyInt(34015)
                            || raidInfo.state == GetCommonKeyInt(34106);
            bool is_owner = !is_reino && raidInfo.is_owner;
            if (requestObj != null) requestObj.SetActive(is_owner);
            // Each request button stays usable only until that request has been made; the club
            // button also needs the player to have a club record. The buttons are updated only
            // when all three are assigned.
            if(is_owner && requestFollowerButton != null && requestClubButton != null && requestAnyoneButton != null)
            {
                requestFollowerButton.interactable = !raidInfo.support_request_follower;
                requestClubButton.interactable = !raidInfo.support_request_club && PlayerStatus.current.club != null && PlayerStatus.current.club.club != null;
                requestAnyoneButton.interactable = !raidInfo.support_request_general;
            }
            if (sortieButton != null)
            {
                sortieButton.gameObject.SetActive(!is_reino);
            }
            if (rewardDialog != null)
            {
                rewardDialog.Setup(setRaidInfo);
            }

            SetupJoinuser(setJoinuser);
        }

        /// <summary>
        /// Each button passes its own configured type value, and Relief ignores a type that
        /// resolves to 0.
        /// </summary>
        private void ReliefInit()
        {
            if (requestFollowerButton != null)
            {
                requestFollowerButton.onClick.AddListener(() => { Relief(GetCommonKeyInt(34016)); });
            }
            if (requestClubButton != null)
            {
                requestClubButton.onClick.AddListener(() => { Relief(GetCommonKeyInt(34017)); });
            }
            if (requestAnyoneButton != null)
            {
                requestAnyoneButton.onClick.AddListener(() => { Relief(GetCommonKeyInt(34018)); });
            }
        }

        /// <summary>
        /// A request already made shows an alert only. Otherwise the request coroutine starts only
        /// when the confirm dialog is accepted, and apiCoroutine is set at that point.
        /// </summary>
        private void Relief(int reliefType)
        {
            if (target == null || apiCoroutine != null || reliefType == 0)
            {
                return;
            }

            var Message = GetMessage(9817);

            if (IsRelieved(reliefType))
            {
                errorDialog.ShowAlertDialog(GetReliefName(reliefType) + GetMessage(9824), Message, "OK", null);
            }
            else
            {
                reliefDialog.ShowConfirmDialog(GetReliefName(reliefType) + GetMessage(9825), Message, "OK", "キャンセル", () =>
                    {
                        apiCoroutine = StartCoroutine(ReliefCoroutine(reliefType));
                    });
            }
        }

        /// <summary>
        /// Maps a request type to the matching flag on raidInfo; any type that matches none returns
        /// false.
        /// </summary>
        private bool IsRelieved(int reliefType)
        {
            if (target != null && reliefType != 0)
            {
                if (reliefType == GetCommonKeyInt(34016)) return raidInfo.support_request_follower;
                if (reliefType == GetCommonKeyInt(34017)) return raidInfo.support_request_club;
                if (reliefType == GetCommonKeyInt(34018)) return raidInfo.support_request_general;
            }

            return false;
        }

        /// <summary>
        /// Returns the label for the matching type, or null when none matches; callers append a
        /// further message to it.
        /// </summary>
        private string GetReliefName(int reliefType)
        {
            if (target != null || reliefType != 0)
            {
                if (reliefType == GetCommonKeyInt(34016)) return GetMessage(9826);
                if (reliefType == GetCommonKeyInt(34017)) return GetMessage(9827);
                if (reliefType == GetCommonKeyInt(34018)) return GetMessage(9828);
            }

            return null;
        }

        /// <summary>
        /// A reply carrying a replace record is passed through SetData, so the whole dialog,
        /// including request button states and participants, reflects the server's state;
        /// apiCoroutine is cleared whether or not the callback ran.
        /// </summary>
        private IEnumerator<object> ReliefCoroutine(int reliefType)
        {
            yield return ApiControl.RaidSupportrequest(target.raid_id, reliefType, (res) => {
                var record = res.response.replace;
                if (record == null) return;
                SetData(target, record.raid_information, record.join_user_list);
            });
            apiCoroutine = null;
        }

        /// <summary>
        /// The deck check comes before the busy and null guards, so an invalid deck always gets its
        /// alert.
        /// </summary>
        private void OnSortieButton()
        {
            if (CheckCurrentDeck() == false)
            {
                errorDialog.ShowAlertDialog(GetMessage(11692), GetMessage(18162), "OK", null);
                return;
            }

            if (raidInfo == null || apiCoroutine != null || bpDialog == null || bpRecoveryDialog == null || bpCostDialog == null)
            {
                return;
            }

            // In this configured state the battle is confirmed directly, with no BP comparison or
            // blinking.
            if (raidInfo.state == GetCommonKeyInt(34011))
            {
                bpDialog.ShowConfirmDialog(GetMessage(9819), GetMessage(9814), "OK", "キャンセル", GotoGame);

                return;
            }

            useBP = (uint)raidInfo.use_lp;
            // Prefers the raid list's BP count and falls back to current_lp when no list is
            // assigned.
            nowBP = raidList != null ? raidList.GetNowBp() : raidInfo.current_lp;

            // Example: nowBP 1 and useBP 3 show a need of 2 for item uid 32000 and 1 for item uid
            // 32001 before the shop-or-cancel dialog opens.
            if (nowBP < useBP)
            {
                UpdateItemDisplay(bpRecoverySet, 32000u, useBP - nowBP);
                UpdateItemDisplay(bpFullRecoverySet, 32001u, 1u);
                bpRecoveryDialog.ShowConfirmDialog(GetMessage(9820), GetMessage(15301), GetMessage(12940), "キャンセル", GotoShop);
            }
            else
            {
                // Setting timeCount to flashingTime makes the next Update tick at once, flipping
                // costBPDisplay to true so the spent markers show right away; for example, before
                // 5, after 3.
                costBPDisplay = false;
                timeCount = flashingTime;
                bpCostDialog.ShowConfirmDialog(GetMessage(9821) + useBP.ToString() + GetMessage(9822), GetMessage(9814), "OK", "キャンセル", GotoGame);

                if (beforeBPText != null) beforeBPText.text = nowBP.ToString();
                if (afterBPText != null) afterBPText.text = (nowBP - useBP).ToString();
            }
        }

        private bool CheckCurrentDeck()
        {
            // A deck passes when at least one team has a tank and at least one card.
            var Deck = PlayerStatus.current.currentDeck;

            if (Deck == null || Deck.team.IsNullOrEmpty())
            {
                return false;
            }

            bool isLegal = false; // デッキ適正チェック：カードが誰か一人は入ってたらOK

            for (int i = 0; i < Deck.team.Length; i++)
            {
                var Team = Deck.team[i];
                if (Team == null || Team.tank == null || Team.card.IsNullOrEmpty())
                {
                    continue;
                }
                else if (Team.card.All(c => c == null))
                {
                    continue;
                }
                else
                {
                    isLegal = true; // デッキ適正チェック：カードが誰か一人は入ってたらOK
                    break;
                }
            }

            return isLegal;
        }

        /// <summary>
        /// The parameter named target hides the static field here. The owned count is 0 when the
        /// item is missing. The warning colour shows when fewer than needed are owned, and the
        /// button is enabled whenever at least one is owned; both changes happen only when haveText
        /// is assigned.
        /// </summary>
        private void UpdateItemDisplay(BPRecoverySet target, uint id, uint recoveryBP = 1)
        {
            if (target == null) return;

            if (target.useText != null)
            {
                //アイテム必要数
                target.useText.text = GetMessage(9815) + recoveryBP.ToString();
            }
            if (target.haveText != null)
            {
                var item = PlayerStatus.current.itemList.Find(a => a.info.uid == id);

                int count = item != null ? item.count : 0;

                target.haveText.text = GetMessage(9816) + count.ToString();
                target.haveText.color = count < recoveryBP ? strWarningColor : strBaseColor;
                if (target.button != null)
                {
                    target.button.interactable = count > 0;
                }
            }
        }

        /// <summary>
        /// The request starts before the recovery dialog is closed; a missing dialog just skips the
        /// close.
        /// </summary>
        public void Recovery(bool allRecovery)
        {
            if (apiCoroutine != null || target == null) return;
            apiCoroutine = StartCoroutine(RecoveryCoroutine(allRecovery));
            if (bpRecoveryDialog == null) return;
            bpRecoveryDialog.Close(DialogControl.DialogResult.None);
        }

        /// <summary>
        /// Only the raid list is updated from the reply; nowBP here is refreshed on the next
        /// OnSortieButton.
        /// </summary>
        private IEnumerator<object> RecoveryCoroutine(bool allRecover)
        {
            yield return ApiControl.RaidRecover(target.raid_id, allRecover, (res) => {
                var record = res.response.replace;
                if (record == null || record.raid_information == null || raidList == null) return;

                raidList.BpUpdate(record.raid_information.current_lp, record.raid_information.full_recovery_time);
            });
            apiCoroutine = null;
        }

        /// <summary>
        /// Falls back to id 1 for the raid and the boss base when target or raidInfo is null. The
        /// stage is set before the request, and the Battle scene loads only inside the RaidStart
        /// callback, after the header state and image cache are cleared.
        /// </summary>
        private void GotoGame()
        {
            if (GameControl.IsBlocked(gameObject)) return;
            SoundManager.PlaySE(Defs.SE_1010);
            GameStatus.CurrentBattleMode = GameStatus.BattleMode.Raid;
            PlayerStatus.current.currentBattleFriend = null;

            long raidId = target != null ? target.raid_id : 1;
            uint raidBossBaseId = raidInfo != null ? raidInfo.raidboss_base_id : 1;
            StageSelectRecord.current.Stage = Stage.Create(DB.Instance.RaidBossBase.get_stageInfo(raidBossBaseId), Stage.PlayType.Raid);
            Debug.Log("OnRaid: " + StageSelectRecord.current.Stage, this);
            StartCoroutine(ApiControl.RaidStart(raidId, PlayerStatus.current.currentDeck.number, (res) => {
                Debug.Log("レイドバトル開始: " + raidId, this);
                HeaderControl.ClearState();
                ImageCache.Clear();
                GameControl.GotoScene("Battle", false, false, false, HeaderControl.StaminaType.Stamina, 0, 0, true, 15, 100);
            }));
        }

        /// <summary>
        /// The header state is cleared and RaidListControl.OnBack is pushed before loading the Shop
        /// scene.
        /// </summary>
        private void GotoShop()
        {
            if (GameControl.IsBlocked(gameObject)) return;
            HeaderControl.ClearState();
            HeaderControl.PushState(RaidListControl.OnBack);
            GameControl.GotoScene("Shop", true, true, false, HeaderControl.StaminaType.Stamina, 10003, 15082, true, 15, 100);
        }

        /// <summary>
        /// The template stays inactive so it never shows as a row; each clone is activated in
        /// SetupJoinuser.
        /// </summary>
        private void InitJoinuser()
        {
            if (raidJoinuserBase != null)
            {
                raidJoinuserBase.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Old rows are destroyed first. The empty label depends on the list, not on the rows made,
        /// so a list holding only null entries hides the label and creates no rows.
        /// </summary>
        private void SetupJoinuser(List<NwoRaidJoinuser> setJoinuser)
        {
            if (raidJoinuserBase == null || raidJoinuserStage == null) return;

            if (!joinuserList.IsNullOrEmpty())
            {
                for (int i = 0; i < joinuserList.Count; i++)
                {
                    if (joinuserList[i] == null) continue;
                    Destroy(joinuserList[i].gameObject);
                }
                joinuserList.Clear();
            }

            bool isExist = !setJoinuser.IsNullOrEmpty();
            if (raidNonJoinuserLabel != null)
            {
                raidNonJoinuserLabel.gameObject.SetActive(!isExist);
            }
            if (!isExist) return;

            for (int i = 0; i < setJoinuser.Count; i++)
            {
                if (setJoinuser[i] == null) continue;
                var buf = GameObject.Instantiate(raidJoinuserBase, raidJoinuserStage);
                buf.SetData(setJoinuser[i]);
                buf.gameObject.SetActive(true);
                joinuserList.Add(buf);
            }
        }

        /// <summary>
        /// The outside buttons stay disabled until the reward dialog's close listener from Start
        /// re-enables them.
        /// </summary>
        private void OnReward()
        {
            if (rewardDialog == null) return;
            rewardDialog.Show();
            if (dialog != null)
            {
                dialog.SetActiveOutSideDialogButton(false);
            }
        }

        /// <summary>
        /// Id 0 returns an empty string without a lookup.
        /// </summary>
        private string GetMessage(uint id)
        {
            if (id == 0) return string.Empty;
            return MessageManager.Instance.GetMessage(id);
        }

        /// <summary>
        /// Id 0 returns 0 without a lookup, and the request code treats 0 as no type.
        /// </summary>
        private int GetCommonKeyInt(uint id)
        {
            if (id == 0) return 0;
            return DB.Instance.CommonKeyValue.get_value_int(id);
        }

        /// <summary>
        /// Serializable so each recovery option's widgets can be set in the inspector; image and
        /// nameText are not written by this class.
        /// </summary>
        [System.Serializable]
        private class BPRecoverySet
        {
            public Image image;
            public Text nameText;
            public Text useText;
            public Text haveText;
            public Button button;
        }
    }
}
