/*
 * Shows a team's stats as two pages of text controls, with HP, attack and defense on the Main page
 * and reload and critical rate on the Sub page, and a button flips between the pages. Initialize
 * builds the table that maps each mode to its texts and hooks up the button. SetTeam then stores
 * the team, fills each assigned text with a MessageManager message, the team's value and the value
 * from ToExceptLeader(), and shows the Main page. _activeStatusText holds whichever texts are
 * currently shown, so a mode change hides exactly those before showing the next page. Initialize
 * has to run before SetTeam or a button press, since both read the table and the list it creates.
 */
using System;
using System.Collections.Generic;
using Message;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
	[Serializable]
	public class TeamStatusTextControl {
#pragma warning disable 414
		/// <summary>
		/// None has no entry in the table, and while it is current the switch button does nothing.
		/// </summary>
		private enum StatusMode {
			None,
			Main,
			Sub
		}

		[SerializeField]
		private StatusMode _statusMode;

		/// <summary>
		/// Filled once by Initialize; texts left unassigned in the Inspector are not added, so a
		/// page can hold fewer texts than it lists.
		/// </summary>
		private Dictionary<StatusMode, List<StatusTextControl>> _statusModeTable;
		private List<StatusTextControl>                         _activeStatusText;

		[SerializeField]
		private StatusTextControl _hpText;

		[SerializeField]
		private StatusTextControl _attackText;

		[SerializeField]
		private StatusTextControl _defenseText;

		[SerializeField]
		private StatusTextControl _reloadText;

		[SerializeField]
		private StatusTextControl _criticalText;

		[SerializeField]
		private Button _switchStatusButton;

		private Team _team;

		/// <summary>
		/// 初期化します
		/// </summary>
		public void Initialize() {
			// Only the first call builds the table and the list; the listener below is added on
			// every call.
			if (_statusModeTable == null) {
				_statusModeTable = new Dictionary<StatusMode, List<StatusTextControl>>();
				_statusModeTable.Add(StatusMode.Main, new List<StatusTextControl>());
				RegisterStatusMode(StatusMode.Main, _hpText);
				RegisterStatusMode(StatusMode.Main, _attackText);
				RegisterStatusMode(StatusMode.Main, _defenseText);
				_statusModeTable.Add(StatusMode.Sub, new List<StatusTextControl>());
				RegisterStatusMode(StatusMode.Sub, _reloadText);
				RegisterStatusMode(StatusMode.Sub, _criticalText);
				_activeStatusText = new List<StatusTextControl>();
			}

			if (_switchStatusButton != null) {
				_switchStatusButton.onClick.AddListener(OnSwitchStatus);
			}
		}

		public void SetTeam(Team team) {
			_team = team;
			// With a team, ApplyData has already shown the Main page, so this call stops at the
			// guard in SetStatusMode. With a null team, ApplyData returns early and only this call
			// shows Main.
			ApplyData();
			SetStatusMode(StatusMode.Main);
		}

		private void RegisterStatusMode(StatusMode                               mode, StatusTextControl text) {
			if (text == null) {
				return;
			}

			List<StatusTextControl> activeStatus = null;
			if (_statusModeTable.TryGetValue(mode, out activeStatus)) {
				activeStatus.Add(text);
			}
		}

		/// <summary>
		/// チームの情報を表示へ反映します
		/// </summary>
		private void ApplyData() {
			if (_team == null) {
				return;
			}

			if (_hpText != null) {
				var messageObj  = MessageManager.Instance.GetMessage(10015);
				// SetData receives the message, the whole team's value and the value from
				// ToExceptLeader(); the other four stats follow the same pattern.
				_hpText.SetData(messageObj, _team.HP, _team.ToExceptLeader().HP);
			}

			if (_attackText != null) {
				var messageObj  = MessageManager.Instance.GetMessage(10016);
				_attackText.SetData(messageObj, _team.Attack, _team.ToExceptLeader().Attack);
			}

			if (_defenseText != null) {
				var messageObj  = MessageManager.Instance.GetMessage(10017);
				_defenseText.SetData(messageObj, _team.Defense, _team.ToExceptLeader().Defense);
			}

			if (_reloadText != null) {
				var messageObj  = MessageManager.Instance.GetMessage(10018);
				_reloadText.SetData(messageObj, _team.Reload, _team.ToExceptLeader().Reload);
			}

			if (_criticalText != null) {
				var messageObj  = MessageManager.Instance.GetMessage(10019);
				_criticalText.SetData(messageObj, _team.CriticalRate, _team.ToExceptLeader().CriticalRate);
			}

			SetStatusMode(StatusMode.Main);
		}

		/// <summary>
		/// ステータス切り替えボタンを押したときの処理です
		/// </summary>
		private void OnSwitchStatus() {
			if (_switchStatusButton == null) {
				return;
			}

			ChangeStatusMode();
		}

		/// <summary>
		/// ステータス表示モードを切り替えます
		/// </summary>
		private void ChangeStatusMode() {
			// Unless it is set in the Inspector, _statusMode stays None until SetTeam has run, so
			// presses before that are ignored.
			if (_statusMode == StatusMode.None) {
				return;
			}

			// Main becomes Sub and Sub becomes Main.
			var next = (_statusMode == StatusMode.Main) ? StatusMode.Sub : StatusMode.Main;
			SetStatusMode(next);
		}

		/// <summary>
		/// ステータスモードを変更します
		/// </summary>
		/// <param name="next"></param>
		private void SetStatusMode(StatusMode next) {
			// Setting the current mode again is skipped once its texts are shown, so the texts are not hidden and re-shown.
			if (_statusMode == next && _activeStatusText.Count > 0) {
				return;
			}

			// Hides the current page and forgets it first; SetActiveObjects then refills
			// _activeStatusText with the texts it turns on.
			RefleshStatus();
			List<StatusTextControl> nextStatus = null;
			if (_statusModeTable.TryGetValue(next, out nextStatus)) {
				SetActiveObjects(nextStatus, true);
			}
			// If next has no table entry, nothing is shown, yet the mode is still recorded.
			_statusMode = next;
		}

		/// <summary>
		/// 表示中のステータスをきれいにします
		/// </summary>
		private void RefleshStatus() {
			SetActiveObjects(_activeStatusText, false);
			_activeStatusText.Clear();
		}

		/// <summary>
		/// 与えられたオブジェクトのアクティブ状態を変更します。
		/// </summary>
		/// <param name="statusObjects"></param>
		/// <param name="isActive"></param>
		private void SetActiveObjects(List<StatusTextControl> statusObjects, bool isActive) {
			if (ArrayExtentions.IsNullOrEmpty(statusObjects)) {
				return;
			}
			// Null entries are skipped. Only activation appends to _activeStatusText.
			// RefleshStatus passes that same list with false, because appending to it while
			// walking it would keep raising Count.
			for (var i = 0; i < statusObjects.Count; i++) {
				if (statusObjects[i] != null) {
					statusObjects[i].gameObject.SetActive(isActive);
					if (isActive) {
						_activeStatusText.Add(statusObjects[i]);
					}
				}
			}
		}
	}
}
