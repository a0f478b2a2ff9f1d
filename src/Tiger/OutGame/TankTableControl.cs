/*
 * Shows the player's tanks as a sortable table and rebuilds the list for the current list mode.
 * Start restores the saved sort key and order from LocalSaveData, applies them, and then loads
 * player data. Every path ends in OnSort(TankSortRule), which picks the tanks to show, sets the
 * icon status type and button label, and calls SetSort. Sort changes from the dialog or the order
 * toggle are written to PlayerStatus.current.tankSort and saved locally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tiger.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// 戦車コマ配置。
	/// テーブルは作成時のサイズでインスタンス化されてて後から拡張できない。
	/// 2サイズ用意してサイズ毎のプレハブでインスタンス化する必要アリ。
	/// </summary>
	public class TankTableControl : GenericTableControl<TankIconControl, Tank>
	{
		/// <summary>
		/// タイトル。スキルか機能で上書きされることがある。
		/// </summary>
		public Text title;

		[Space]
		/// <summary>
		/// ソートボタン。
		/// </summary>
		public ButtonAdapter sortButton;

		/// <summary>
		/// ソート順設定コントロール。
		/// </summary>
		public Toggle sortOrderControl;

		/// <summary>
		/// ソートダイアログ。
		/// </summary>
		public DialogControl sortDialog;

		/// <summary>
		/// ソートグループ。
		/// </summary>
		public ToggleGroup sortGroup;

		/// <summary>
		/// 入れ替えボタン。
		/// </summary>
		public ButtonAdapter switchButton;

		/// <summary>
		/// 入れ替えアニメーター。
		/// </summary>
		public CompositeAnimatorGroup switchAnimator;

		/// <summary>
		/// ソートルール。
		/// </summary>
		TankSortRule sortRule
		{
			// The rule is the object held by PlayerStatus, so writes to its sortName and
			// isDescending persist there.
			get { return PlayerStatus.current.tankSort; }
		}

		/// <summary>
		/// 開始。
		/// </summary>
		void Start()
		{
			// ソート。
			sortDialog.onClose.AddListener(OnSort);
			sortButton.onClick.AddListener(sortDialog.Show);
			sortOrderControl.onValueChanged.AddListener(OnSortOrder);

			// ホームが押されたら確認する。
			if (PlayerStatus.current.currentTeam.dirty)
			{
				HeaderControl.PushHome(OnHomeDirty);
			}

			// 戦車の所持数制限。
			maxSize = PlayerStatus.current.tankMax;

			// ソート順位を初期化。
			if (string.IsNullOrEmpty(LocalSaveData.Instance.tank_sort))
			{
				// On first use, the saved key is seeded from the current rule.
				LocalSaveData.Instance.tank_sort = sortRule.sortName;
			}
			sortGroup.NotifyToggleOn(LocalSaveData.Instance.tank_sort);

			// The order listener is already attached, so if this changes isOn it can fire
			// OnSortOrder, which saves the value and sorts once more.
			sortOrderControl.isOn = LocalSaveData.Instance.tank_descending;

			// This sort runs before LoadData finishes; LoadData sorts again through OnLayout once
			// tankList is loaded.
			OnSort(LocalSaveData.Instance.tank_sort, LocalSaveData.Instance.tank_descending);

			// ロード。
			StartCoroutine(LoadData());
		}

		/// <summary>
		/// ロード。
		/// </summary>
		/// <returns></returns>
		IEnumerator LoadData()
		{
			// カードと戦車のロードが乗っているのでここで呼ばないと二重ロードになる。
			yield return PlayerStatus.current.LoadData();

			dataList = PlayerStatus.current.tankList;

			OnLayout();
		}

		/// <summary>
		/// レイアウト。
		/// </summary>
		public void OnLayout()
		{
			OnSort(sortRule);

			// ブロック解除。
			GameControl.SetBlockObject(null);
		}

		/// <summary>
		/// ホーム移行時、ソートが変化していたらダイアログ表示して保存するか確認する。
		/// </summary>
		void OnHomeDirty()
		{
			StartCoroutine(ConfirmOnHome());
		}

		/// <summary>
		/// 移行アナウンスの確認。
		/// </summary>
		/// <returns></returns>
		IEnumerator ConfirmOnHome()
		{
			if (!PlayerStatus.current.currentTeam.dirty)
			{
				yield break;
			}
		}

		/// <summary>
		/// ソートダイアログ閉じた。
		/// </summary>
		/// <param name="dlg"></param>
		void OnSort(DialogControl dlg)
		{ 
			// Only a Yes result applies; the first active toggle's name becomes the sort key.
			if (dlg.result == DialogControl.DialogResult.Yes)
			{
				var activeToggle = sortGroup.ActiveToggleFirst();

				LocalSaveData.Instance.tank_sort = activeToggle.name;
				LocalSaveData.Save();

				OnSort(LocalSaveData.Instance.tank_sort, LocalSaveData.Instance.tank_descending);
			}
		}

		/// <summary>
		/// ソート順変更。
		/// </summary>
		/// <param name="isDescending"></param>
		void OnSortOrder(bool isDescending)
		{
			Debug.Log("OnSortOrder: " + isDescending);

			sortRule.isDescending = isDescending;
			LocalSaveData.Instance.tank_descending = isDescending;
			LocalSaveData.Save();

			OnSort(sortRule);
		}

		/// <summary>
		/// ソート変更。
		/// </summary>
		/// <param name="sort">選択</param>
		/// <param name="descending">降順か</param>
		void OnSort(string sort, bool descending)
		{
			sortRule.sortName = sort;
			sortRule.isDescending = descending;

			OnSort(sortRule);
		}

		/// <summary>
		/// ソート。
		/// </summary>
		/// <param name="sort"></param>
		void OnSort(TankSortRule sort)
		{
			switch (LocalSaveData.Instance.listMode)
			{
			// 戦車売却用。
			case ListControl.ListMode.TankSale:
				Deck.CommitAll();
				// In sale mode, both the shown list and the current selection keep only tanks
				// whose canSale is true.
				dataList = PlayerStatus.current.tankList.FindAll(a => a.canSale);
				selectedList = selectedList.FindAll(a => a.canSale);
				break;

			// 戦車編成用
			case ListControl.ListMode.TankTeamEdit:
				PlayerStatus.current.arrangedDeck.Commit();

				var selectedTS = PlayerStatus.current.tankList;

				dataList = new List<Tank>();
				// The leading null gives an empty entry; choosing it makes StateTankTeamEdit set
				// targetTank to null.
				if (PlayerStatus.current.switchedTank != null)
				{
					// 編成から始める場合、初手は空をいれる
					dataList.Add(null);
				}
				dataList.AddRange(selectedTS);
				break;
				
			// 通常用。
			default:
				Deck.CommitAll();
				dataList = PlayerStatus.current.tankList;

				// In the default mode, the note of each tank in the list is cleared.
				dataList.ForEach(a => a.note = null);
				break;
			}

			Debug.LogWarning("dataList: " + dataList.Count);

			// ソートルールを定義。
			TankIconControl.SetStatusType(sort.sortName);

			// 切り替え。
			sortButton.text = sortGroup.GetToggleText(sort.sortName);
			SetSort(sort);
		}
	}
}
