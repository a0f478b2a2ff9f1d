/*
 * Runs the mission screen. It sets up four MissionTableControl tabs with tab types 1 to 4, a
 * mission detail dialog with a reward icon and a try button, and an item detail dialog for
 * rewards. The static current field lets mission icons reach this instance. TryGetData gives each
 * table the player's missions for its tab. OnTry turns a mission's try-button type into a scene
 * change or a stage-detail layer.
 */
using DBaccessor;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class MissionTabControl : MonoBehaviour
    {
        /// <summary>
        /// Null until Start runs; after that, it points to the last instance whose Start ran.
        /// </summary>
        public static MissionTabControl current;

        public MissionTableControl dailyMissionTable;

        public MissionTableControl weeklyMissionTable;

        public MissionTableControl freeMissionTable;

        public MissionTableControl eventMissionTable;

        [Space, Header("MissionDetail")]
        public DialogControl missionDetailDialog;

        public MissionIconControl missionDetail;

        [SerializeField]
        private RewardIconControl _missionRewardDetail;

        [SerializeField]
        private Text _missionRewardName;

        [SerializeField]
        private ButtonAdapter _missionTryButton;

        [Header("ItemDetail")]
        public DialogControl itemDetailDialog;

        public ToggleGroup tabToggle;

        [SerializeField]
        private RewardIconControl _rewardDetailIcon;

        [SerializeField]
        private Text _rewardName;

        [SerializeField]
        private Text _rewardDetail;

        private LayerControl _stageDetailLayer;

        private void Start()
        {
            current = this;

            // The tab types are assigned here, and the tables read them in OnEnable. A table whose
            // OnEnable runs before this Start uses its serialized tabType instead.
            this.dailyMissionTable.tabType = 1;
            this.weeklyMissionTable.tabType = 2;
            this.freeMissionTable.tabType = 3;
            this.eventMissionTable.tabType = 4;

            if (this._missionRewardDetail != null)
            {
                // Both listeners read missionDetail.mission at click time, so they act on the
                // mission the detail dialog last showed.
                this._missionRewardDetail.Button.onClick.AddListener(() => ShowDetailDialog(this.missionDetail.mission.reward));
            }
            if (this._missionTryButton != null)
            {
                this._missionTryButton.onClick.AddListener(() => OnTry(this.missionDetail.mission));
            }

            // The StageDetail scene is loaded into this layer later by ShowStageDetail.
            this._stageDetailLayer = gameObject.AddOnceComponent<LayerControl>();
            this._stageDetailLayer.sceneName = "StageDetail";
        }

        public static bool TryGetData(uint tabType, out List<Mission> dataList)
        {
            //ミッション情報が空なら空のリストを返す
            if (PlayerStatus.current.missionList.IsNullOrEmpty())
            {
                // dataList is always assigned, so callers can read its Count even when false is
                // returned.
                dataList = new List<Mission>();
                return false;
            }

            //ミッション情報があるなら、表示更新
            if (!PlayerStatus.current.missionList.IsNullOrEmpty())
            {
                // A tab with no matching missions still returns true, with an empty list.
                dataList = PlayerStatus.current.missionList.FindAll(m => m.tabType == tabType);

                dataList.ForEach(a => Debug.Log("mission: "+a));
                return true;
            }

            dataList = new List<Mission>();
            return false;
        }

        private void InitContent (ScrollRect scrollView, MissionIconControl template)
		{
            var objects = scrollView.content.GetComponentsInChildren<MissionIconControl>();
        }

        public void ShowDetailDialog(Mission mission)
        {
            if (mission == null || this.missionDetailDialog == null) return;

            if (this.missionDetail != null)
            {
                this.missionDetail.mission = mission;
            }
            if (this._missionRewardDetail != null)
            {
                this._missionRewardDetail.Reward = mission.reward;
            }
            if (this._missionRewardName != null)
            {
                this._missionRewardName.text = mission.reward.Name;
            }
            if (this._missionTryButton != null)
            {
                // The button is shown when the mission's try button is active, and it is clickable
                // only for types that can act now.
                this._missionTryButton.gameObject.SetActive(mission.isActiveTryButton);
                this._missionTryButton.interactable = mission.isInteractableTryButton;
            }
            this.missionDetailDialog.Show();
        }

        public void ShowDetailDialog(Reward reward)
        {
            if (reward == null) return;

            if (this._rewardDetailIcon != null)
            {
                this._rewardDetailIcon.Reward = reward;
            }
            if (this._rewardName != null)
            {
                this._rewardName.text = reward.Name;
            }
            if (this._rewardDetail != null)
            {
                this._rewardDetail.text = reward.Detail;
            }
            this.itemDetailDialog.Show();
        }

        public void OnOpen()
        {
            this.tabToggle.gameObject.SetActive(true);
            // Only toggles that are on are returned, and just their check graphics are
            // reactivated.
            var toggles = this.tabToggle.ActiveToggles().ToList();
            toggles.ForEach(t =>
            {
                if (t.graphic != null)
                {
                    t.graphic.gameObject.SetActive(true);
                }
            });
        }

        public void OnClose()
        {
            this.tabToggle.gameObject.SetActive(false);
            // All four tables are disabled, so each one reloads its data in OnEnable when it is
            // shown again.
            this.dailyMissionTable.gameObject.SetActive(false);
            this.weeklyMissionTable.gameObject.SetActive(false);
            this.freeMissionTable.gameObject.SetActive(false);
            this.eventMissionTable.gameObject.SetActive(false);
        }

        private void OnTry(Mission mission)
        {
            // The check is repeated at click time because the mission's state can change after the
            // dialog opened.
            if (mission == null || !mission.isInteractableTryButton)
            {
                return;
            }
            switch (mission.tryButtonType)
            {
            case (uint)MissionClearType.TryButtonTypeEn.STORY:
                // ストーリー対戦
				HeaderControl.ClearState();
				Tiger.Common.BattleMode.Instance.SetMode((uint)Tiger.Common.BattleMode.EN_MODE.STORY);
				// STORY and MULTO go to the same stage-select scene and differ only in the battle
				// mode set just before.
				GameControl.GotoScene("StageSelect_002", true, true, false, HeaderControl.StaminaType.Stamina, 10000u, 0u, false, 15f, 100f, null);
                break;

            case (uint)MissionClearType.TryButtonTypeEn.MULTO:
                // マルチプレイ
				HeaderControl.ClearState();
                Tiger.Common.BattleMode.Instance.SetMode((uint)Tiger.Common.BattleMode.EN_MODE.MULTI);
				GameControl.GotoScene("StageSelect_002", true, true, false, HeaderControl.StaminaType.Stamina, 10000u, 0u, false, 15f, 100f, null);
                break;

            case (uint)MissionClearType.TryButtonTypeEn.ENEMYLIST:
                // 挑むステージが出せる場合はそこに遷移。指定したミッションクリアでプレイアブルになるため
                Stage enableSortieStage = mission.EnableSortieStage;
                // ENEMYLIST stays in this scene and opens the stage detail over the mission dialog
                // instead of changing scene.
                if (enableSortieStage != null && enableSortieStage.EnableSortie)
                {
                    missionDetailDialog.closingCancel = true;
                    this.StartCoroutine(this.ShowStageDetail(enableSortieStage));
                }
                break;

            case (uint)MissionClearType.TryButtonTypeEn.FREEMATCH:
				// フリー対戦
				HeaderControl.ClearState();
                // FREEMATCH changes scene without setting a battle mode first.
                GameControl.GotoScene("MultiMain", true, true, false, HeaderControl.StaminaType.Stamina, 10006u, 0u, true, 15f, 100f, null);
                break;
            }
        }

        private IEnumerator ShowStageDetail(Stage stage)
        {
            if (this._stageDetailLayer == null) yield break;

            yield return this._stageDetailLayer.Load<StageDetailControl>();
            var detail = this._stageDetailLayer.GetRootComponent<StageDetailControl>();
            // The coroutine quits if the loaded scene has no StageDetailControl at its root.
            if (detail == null) yield break;

            detail.gameObject.SetActive(true);
            // HeaderControl.ClearState is passed to the stage detail as its callback.
            yield return detail.Open( stage, HeaderControl.ClearState );
        }
    } // class MissionTabControl
}
