using System.Collections;
using System.Linq;
using Caltenex.WebNetwork;
using DBaccessor;
using Tiger.Common;
using UnityEngine;

namespace Tiger.OutGame
{
	/// <summary>
	/// Root of the Result scene. Holds the result panels and the button groups; each panel names the
	/// panel that follows it and the buttons shown under it.
	/// </summary>
	public class ResultControl : MonoBehaviour
	{
		[SerializeField]
		private ResultPanelBase _stageResultPanel;
		[SerializeField]
		private ResultPanelBase _pvpResultPanel;
		[SerializeField]
		private ResultPanelBase _firstClearPanel;
		[SerializeField]
		private ResultPanelBase _itemResultPanel;
		[SerializeField]
		private ResultPanelBase _eventResultPanel;

		[SerializeField]
		private CompositeAnimatorGroup _nextGroup;
		[SerializeField]
		private CompositeAnimatorGroup _retryFinishGroup;
		[SerializeField]
		private ButtonAdapter _retryButton;

		private ResultPanelBase _current;

		public ResultPanelBase FirstClearPanel { get { return _firstClearPanel; } }
		public ResultPanelBase ItemResultPanel { get { return _itemResultPanel; } }
		public ResultPanelBase EventResultPanel { get { return _eventResultPanel; } }
		public CompositeAnimatorGroup NextGroup { get { return _nextGroup; } }
		public CompositeAnimatorGroup RetryFinishGroup { get { return _retryFinishGroup; } }
		public ButtonAdapter RetryButton { get { return _retryButton; } }

		public bool NeedFirstClearResult { get { return ResultData.current.IsFirstClear; } }
		public bool NeedEventResult { get { return ResultData.current.EventResult != null; } }

		public ResultPanelBase CurrentPanel { get { return _current; } }

		IEnumerator Start()
		{
			var result = ResultData.current;
			// A won solo or room battle is settled here: the server is sent what the battle left in
			// ResultData, and its answer fills the panels.
			if (result.IsSingle || result.IsMulti)
			{
				bool finished = false;
				var stage = StageSelectRecord.current.Stage;
				bool wasCleared = stage != null && stage.IsCleared;
				result.SetupBeforeData(stage);
				if (LocalSaveData.Instance.IsTutorial())
				{
					yield return ApiControl.TutorialStageFinish(res => finished = true);
					LocalSaveData.Instance.SetTutorialProgress(1300);
				}
				else if (result.IsMulti)
				{
					var challenges = result.ChallengeList == null ? new int[0] : result.ChallengeList.ToArray();
					yield return ApiControl.MultiBattleFinish(MultiRoomSettings.current.StageId, DB.Instance.CommonKeyValue.IntValue(COMMONKEYVALUE.BATTLE_RESULT_WIN), challenges,
						result.TakeDownTankIdList.ToArray(), result.IsMultiHost, MultiRoomSettings.current.RoomName, result.MultiKpi_IsAliveSelf, res =>
						{
							result.SetFirstClear(IsFirstClear(wasCleared, res.response.replace));
							finished = true;
						});
				}
				else
				{
					uint stageId = StageSelectRecord.current.Stage == null ? 0 : StageSelectRecord.current.Stage.StageId;
					var challenges = result.ChallengeList == null ? new int[0] : result.ChallengeList.ToArray();
					yield return ApiControl.BattleFinish(stageId, DB.Instance.CommonKeyValue.IntValue(COMMONKEYVALUE.BATTLE_RESULT_WIN), challenges,
						result.TakeDownTankIdList.ToArray(), result.SingleKpi_AliveTeamCount, res =>
						{
							result.SetFirstClear(IsFirstClear(wasCleared, res.response.replace));
							finished = true;
						});
				}
				if (!finished)
				{
					yield break;
				}
				result.SetupAfterData();
				SetPanels(result, stage);
			}
			if (result.IsPvp)
			{
				yield return PvpFinish();
			}
			var first = result.IsPvp ? _pvpResultPanel : _stageResultPanel;
			if (first != null)
			{
				yield return ShowPanel(first);
			}
		}

		// A stage not cleared before is cleared first by a win the answer records as cleared, whether or
		// not the stage gives a first clear's reward.
		static bool IsFirstClear(bool wasCleared, ApiStageFinish.Replace answer)
		{
			return !wasCleared && answer != null && answer.stage_info != null && answer.stage_info.is_cleared;
		}

		// The finish's answer on the panels: the experience and clear time, the first clear's rewards,
		// the bonuses and drops.
		void SetPanels(ResultData result, Stage stage)
		{
			var stagePanel = _stageResultPanel as StageResultPanelControl;
			if (stagePanel != null && stage != null)
			{
				stagePanel.SetInfo(stage, result.BeforeData, result.AfterData, result.BattleTime);
			}
			var firstClearPanel = _firstClearPanel as FirstClearPanelControl;
			if (firstClearPanel != null)
			{
				firstClearPanel.SetInfo(result.FirstClearRewardList.ToArray());
			}
			var itemPanel = _itemResultPanel as ItemResultPanelControl;
			if (itemPanel != null)
			{
				itemPanel.SetInfo(result.HostBonus.ToArray(), result.LuckBonusList.ToArray(), result.DropList.ToArray(), null);
			}
		}

		// Sends the PvP result (battle_result 0 = win) and hands the points of the answer to the PvP panel.
		private IEnumerator PvpFinish()
		{
			int getPoint = 0;
			ResultData.current.SetupBeforeData(StageSelectRecord.current.Stage);
			yield return ApiControl.PvPFinish(ResultData.current.IsWin ? 0 : 1, res =>
			{
				if (res.response.update != null) getPoint = res.response.update.add_point.GetValueOrDefault();
			});
			ResultData.current.SetupAfterData();
			ResultData.current.SetPvpResult(new ResultData.PvpResultData(getPoint, PvPData.CurrentPoint));
			var panel = _pvpResultPanel as PvpResultPanel;
			if (panel != null)
			{
				panel.SetInfo(ResultData.current.BeforeData, ResultData.current.AfterData, PvPData.CurrentLeague, getPoint, PvPData.CurrentPoint);
			}
		}

		/// <summary>
		/// The next button: hides the shown panel and shows the one it names.
		/// </summary>
		public void OnNext()
		{
			if (_current == null)
			{
				return;
			}
			var next = _current.GetNextPanel(this);
			if (next != null)
			{
				StartCoroutine(ShowPanel(next));
			}
			else
			{
				OnFinish();
			}
		}

		/// <summary>
		/// The finish button: back to the screen the battle was chosen on (the PvP screen, the
		/// multiplayer screen or the stage select), or to the title's talk after the tutorial battle.
		/// </summary>
		public void OnFinish()
		{
			if (LocalSaveData.Instance.IsTutorial())
			{
				TitleControl.tutorialEnd = true;
				GameControl.GotoScene("Title");
				return;
			}
			if (ResultData.current.IsPvp)
			{
				GameControl.GotoScene("PvPmain_002", true, true, false, HeaderControl.StaminaType.PvPTicket, 10008, 12496);
				return;
			}
			if (ResultData.current.IsMulti)
			{
				GameControl.GotoScene("MultiMain", true, true, false, HeaderControl.StaminaType.Stamina, 10007, 0, true, 15f, 100f, null);
				return;
			}
			GameControl.GotoScene("StageSelect_002");
		}

		private IEnumerator ShowPanel(ResultPanelBase panel)
		{
			if (_current != null)
			{
				var buttons = _current.GetButtonAnimator(this);
				if (buttons != null)
				{
					buttons.FadeOut();
				}
				yield return _current.Hide();
			}
			_current = panel;
			yield return panel.Show();
			var animator = panel.GetButtonAnimator(this);
			if (animator != null)
			{
				animator.FadeIn();
			}
		}
	}
}
