/*
 * Holds the PvP ranking dialog and the ranker entries it lists. PvPRanker copies rank, points and
 * converted user info out of a server ranking entry. Initialize wires the close and toggle
 * listeners and sets the league name. It also creates two cached ranker lists, registered in a
 * table by view type, and selects the top view without filling it. Open shows the dialog, records
 * a newer update time and rebuilds each cache from a non-empty incoming list. It then redraws the
 * current view if anything changed. ChangeType hands the chosen list to the table control,
 * focusing the player's own row in the around-user view.
 */
using System;
using System.Collections.Generic;
using DBaccessor;
using Message;
using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;


namespace Tiger.OutGame {
	/// <summary>
	/// PvPランキングの各順位ランカーを保持するクラス
	/// 
	/// 扱いやすいようにランカー情報を保持する
	/// </summary>
	public class PvPRanker : SortHandler<PvPRanker> {

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region private menber
		int _rank;
		int _point;

		Friend _userData;
		#endregion

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region constructor, destructor
		[Obsolete("デバッグ用、削除予定")]
		public PvPRanker(int rank, int point, Friend user) {
			_rank = rank;
			_point = point;
			_userData = user;
		}

		[Obsolete("デバッグ用、削除予定")]
		public PvPRanker(int rank, int point) {
			_rank = rank;
			_point = point;
			// This overload gives the ranker an empty Friend rather than null.
			_userData = new Friend();
		}

		/// <summary>
		/// 構築する
		/// </summary>
		/// <param name="data"></param>
		public PvPRanker(NwoLeaguerank data) {
			_rank = data.rank;
			_point = data.point;
			_userData = NetConvert.Convert(data.friend_info);
		}
		#endregion

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region property

		/// <summary>
		/// ランク
		/// </summary>
		public int Rank {
			get { return _rank; }
		}


		/// <summary>
		/// PvPランキングポイント
		/// </summary>
		public int Point {
			get { return _point; }
		}

		/// <summary>
		/// ユーザ情報
		/// </summary>
		public Friend UserData {
			get {
				return _userData;
			}
		}
		#endregion

	}


	/// <summary>
	/// PvPランキング画面の制御クラス
	/// 
	/// [ランキング画面フロー]
	/// ダイアログ表示
	/// →初回(Initialize関数呼び出し時)はトップランキング表示版で表示
	/// 　　現在の順位ボタン押下で取得済みの情報(空であれば全く無いメッセージ表示)を表示
	/// 
	/// [画面の外から操作する際のフロー]
	/// 1.SetActive(true)でダイアログ表示
	/// 2.Initialize(ランキング名称)初次化処理を実施
	/// 3.初期化後、Open()でダイアログを表示してランキング情報を適用する
	/// </summary>
	[Serializable]
	public class PvPRankingDialog {

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region private member
		[SerializeField]
		Type _currentType;


		/// <summary>
		/// Open does nothing while this is null, and Initialize hooks OnClose to its onClose event.
		/// </summary>
		[Space(10)]
		[SerializeField]
		DialogControl _dialog;

		[SerializeField]
		Text _leagueTitleText;

		[SerializeField]
		Text _lastUpdateTitleText;


		/// <summary>
		/// Clicking a toggle calls ChangeType for its type; the table is rebuilt only when
		/// switching away from the other type, so clicking the current one changes nothing.
		/// </summary>
		[Space(10)]
		[SerializeField]
		ButtonAdapter _topRankToggle;

		[SerializeField]
		ButtonAdapter _aroundUserRankToggle;

		[Space(10)]
		[SerializeField]
		PvPRankingTableControl _rankingTable;


		/// <summary>
		/// Set at the end of Initialize; it stops a second call from adding the listeners again and
		/// lets Open run.
		/// </summary>
		bool _isInitialized = false;

		Action _closeAction = null;
		/// <summary>
		/// Starts at DateTime.MinValue, so the first Open with any real time counts as an update
		/// and fills the caption.
		/// </summary>
		DateTime _lastUpdateTime;

		/// <summary>
		/// Maps TopRankers and AroundUserRankers to the very list objects in the two fields below,
		/// so Open can clear and refill those lists and ChangeType sees the new contents without
		/// re-registering.
		/// </summary>
		Dictionary<Type, List<PvPRanker>> _rankersListTable;
		List<PvPRanker> _lastTopRankersList;
		List<PvPRanker> _lastAroundUserRankersList;
		#endregion

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region property

		public bool IsInitialized {
			get { return _isInitialized; }
		}

		#endregion

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region inner Type

		enum Type {
			/// <summary>
			/// 不明値
			/// </summary>
			None,

			/// <summary>
			/// トップランキング
			/// </summary>
			TopRankers,

			/// <summary>
			/// 近く者
			/// </summary>
			AroundUserRankers,


		}

		#endregion

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region public function

		/// <summary>
		/// ダイアログのアクティブを設定する
		/// </summary>
		/// <param name="isActive"></param>
		public void SetActive(bool isActive) {
			if (null != _dialog) {
				_dialog.gameObject.SetActive(isActive);
			}
		}

		/// <summary>
		/// 初期化する
		/// </summary>
		public void Initialize(string leagueName) {
			// A repeated call leaves listeners, lists and league name as they were.
			if (_isInitialized) {
				return;
			}

			// 閉じる際の操作
			if (null != _dialog) {
				_dialog.onClose.AddListener(this.OnClose);
			}

			// トグルが押されたら反応
			if (null != _topRankToggle) {
				this._topRankToggle.onClick.AddListener(() => {
					// The second argument is true only when switching views, which makes
					// ChangeType push the other list to the table.
					ChangeType(Type.TopRankers, (_currentType != Type.TopRankers));
				});
			}
			if (null != _aroundUserRankToggle) {
				this._aroundUserRankToggle.onClick.AddListener(() => {
					ChangeType(Type.AroundUserRankers, (_currentType != Type.AroundUserRankers));
				});
			}

			// 管理用のランキングリストの作成
			if (null == _lastTopRankersList) {
				_lastTopRankersList = new List<PvPRanker>();
			}
			if (null == _lastAroundUserRankersList) {
				_lastAroundUserRankersList = new List<PvPRanker>();
			}
			// Created once, holding references to the two lists made just above, so both fields
			// and the table always see the same entries.
			if (null == _rankersListTable) {
				_rankersListTable = new Dictionary<Type, List<PvPRanker>>();
				_rankersListTable.Add(Type.TopRankers, _lastTopRankersList);
				_rankersListTable.Add(Type.AroundUserRankers, _lastAroundUserRankersList);
			}

			// リーグ名の設定
			if (null != _leagueTitleText) {
				_leagueTitleText.text = leagueName;
			}

			// トップランキングで初期化
			ChangeType(Type.TopRankers, false);

			_isInitialized = true;

			return;
		}


		/// <summary>
		/// 指定の情報でダイアログを表示する
		/// </summary>
		/// <remarks>
		/// ランキング情報については最後に取得したものを保持するので、ダイアログ表示時にランキング情報の取得をして貰う必要は無い
		/// </remarks>
		/// <param name="lastUpdateTime"></param>
		/// <param name="newTopRankersList"></param>
		/// <param name="newAroundUserRankersList"></param>
		public void Open(
			DateTime lastUpdateTime,
			List<NwoLeaguerank> newTopRankersList,
			List<NwoLeaguerank> newAroundUserRankersList
		) {
			// Before Initialize, or with no dialog, the call returns without showing anything or
			// storing the data.
			if (null == _dialog
			 || false == _isInitialized) {
				// 初期化前なので、処理終了
				return;
			}

			// 先にダイアログを表示する
			this._dialog.Show();

			// データを更新したか
			bool isUpdated = false;

			// 最終更新日時の適用
			if (lastUpdateTime > this._lastUpdateTime) {
				// Only a strictly later time counts: an equal or older time leaves the stored time
				// and caption unchanged, while the first call replaces MinValue and formats
				// message 12513 with the new time.
				isUpdated = true;
				_lastUpdateTime = lastUpdateTime;

				// 表示する
				string lastUpdateMessageFormat = MessageManager.Instance.GetMessage(12513);
				_lastUpdateTitleText.text = string.Format(lastUpdateMessageFormat, _lastUpdateTime);
			}

			// トップランキングの適用
			if (false == newTopRankersList.IsNullOrEmpty()) {
				// データを更新する
				isUpdated = true;

				// 毎回クリアしてデータを作る
				_lastTopRankersList.Clear();
				// Reached only for a non-empty list; a null or empty one skips this block, so the
				// dialog keeps showing entries from an earlier Open.
				for (int index = 0; index < newTopRankersList.Count; index++) {
					// 情報を組む
					_lastTopRankersList.Add(new PvPRanker(newTopRankersList[index]));
				}
			}

			// 周辺ランキングの適用
			if (false == newAroundUserRankersList.IsNullOrEmpty()) {
				// データを更新する
				isUpdated = true;

				// 毎回クリアしてデータを作る
				_lastAroundUserRankersList.Clear();
				// Same rebuild as the top list, and likewise skipped for null or empty input.
				for (int index = 0; index < newAroundUserRankersList.Count; index++) {
					// 情報を組む
					_lastAroundUserRankersList.Add(new PvPRanker(newAroundUserRankersList[index]));
				}
			}

			// 現在のタイプのランキング画面を表示する
			ChangeType(_currentType, isUpdated);

			// 表示完了
			return;
		}

		/// <summary>
		/// 閉じられたタイミングで呼んでほしい処理をセットする
		/// </summary>
		/// <param name="action"></param>
		public void SetCloseAction(Action action) {
			// Replaces any earlier action; only one close action is kept.
			_closeAction = action;
			return;
		}

		#endregion

		//============================================================================================================
		//============================================================================================================
		//============================================================================================================
		#region private function

		/// <summary>
		/// ダイアログが閉じられた
		/// </summary>
		/// <param name="dlg"></param>
		void OnClose(DialogControl dlg) {
			// 閉じられた際のイベントが貼ってあれば呼ぶ
			if (null != _closeAction) {
				// Runs from the dialog's onClose event registered in Initialize.
				this._closeAction();
			}
		}

		/// <summary>
		/// 表示するランキングのタイプを変更する
		/// </summary>
		/// <param name="nextType"></param>
		void ChangeType(Type nextType, bool updateList = true) {
			// 不明値は処理しない
			if (Type.None == nextType) {
				// None is ignored before _currentType is touched, so the current view stays
				// selected.
				return;
			}

			// With false only the selected type changes, and the table keeps showing what it had.
			if (updateList) {
				// ランキングのリストを二変更する
				List<PvPRanker> targetRankers = null;
				// The list is pushed even when empty, so the table is cleared and shows the
				// no-data text chosen below.
				if (null != _rankingTable
					&& this._rankersListTable.TryGetValue(nextType, out targetRankers)) {
					// Empty lists get a per-type message, 12638 for the top view and 12639 for the
					// around-user view.
					if (targetRankers.IsNullOrEmpty()) {
						// ランキング情報がない場合
						_rankingTable.NoDataText = (Type.TopRankers == nextType) ? 
								MessageManager.Instance.GetMessage(12638) : 
								MessageManager.Instance.GetMessage(12639);
					}

					// ユーザのデータか否かのフォーカス用にindex検索
					int focusIconIndex = 0;
					// The top view always uses index 0 and starts at the top; only the around-user
					// view searches for the player's row.
					if (Type.AroundUserRankers == nextType) {
						// FindIndex gives -1 when the player's id is in no entry; the table
						// control scrolls only for an index above 0, so both -1 and 0 leave the
						// list at the top.
						focusIconIndex = targetRankers.FindIndex(
							(PvPRanker ranker) =>
							{
								return ((null != ranker.UserData) && (ranker.UserData.friendId == PlayerStatus.current.playerIdValue));
							}
						);
					}

					_rankingTable.SetData(targetRankers, focusIconIndex);
				}
			}

			// タイプを適用する
			_currentType = nextType;

			// 変更完了
			return;
		}

		#endregion

	}


}
