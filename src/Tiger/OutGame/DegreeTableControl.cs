/*
 * Runs a scrollable list of titles. After player data loads, SetInitState wires the buttons,
 * merges master-table titles into the player's list and applies the saved sort. A reactive
 * selected title drives the preview icon and enables the change button. Each filter or change
 * re-runs the layout, which marks the selected icon and the currently set icon. SetInitState
 * depends on PlayerStatus.current being loaded first, which Initialize guarantees by waiting on
 * LoadData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Caltenex;
using Caltenex.WebNetwork;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


namespace Tiger.OutGame
{


/// 称号一覧コントローラ
///
public class DegreeTableControl : GenericTableControl<DegreeIconControl, Degree>
{


	/// 現在設定中称号アイコン
	///
	[Header ("Degree")]
	public    DegreeIconControl currentDegreeIcon;

	/// 選択した称号アイコン
	///
	public    DegreeIconControl selectedDegreeIcon;


	/// 称号変更ボタン
	///
	public                        ButtonAdapter changeButton;


	/// 称号一覧ソートボタン
	///
	[Header ("Sort")]
	public                    ButtonAdapter sortButton;

	/// 称号一覧ソートダイアログ
	///
	public                    DialogControl sortDialog;

	/// 称号一覧ソートトグルグループ
	///
	public                    ToggleGroup   sortGroup;

	/// ソート内容
	///
	private                   Dictionary<string, SortType> _iconSortTable = new Dictionary<string, SortType>{
		{ "AllSort",        SortType.All        },
		{ "AcquiredSort",   SortType.Acquired   },
		{ "UnacquiredSort", SortType.Unacquired },
	};

	/// ソートルール
	///
	private DegreeSortRule         sortRule     => PlayerStatus.current.degreeSort;

	/// 選択された称号
	///
	private ReactiveProperty<Degree> selectedDegree = new ReactiveProperty<Degree> ();

	/// 開始処理
	///
	private void Start()
	{
		StartCoroutine (Initialize ());
	}

	/// 初期化
	///
	private IEnumerator Initialize ()
	{
		yield return PlayerStatus.current.LoadData ();
		SetInitState ();
	}

	/// 状態を設定する
	///
	private void SetInitState ()
	{
		onSelect.AddListener (OnSelect);
		changeButton.onClick.AddListener (OnChange);
		sortButton.onClick.AddListener (sortDialog.Show);
		sortDialog.gameObject.SetActive (false);
		sortDialog.OnNext (OnSort);
		currentDegreeIcon.degree = PlayerStatus.current.currentDegree.Value;

		// 選択された称号
		selectedDegree.Subscribe (a => {
			selectedDegreeIcon.degree = a;
		});
		selectedDegree
			.Select (a => a != null && a.isOpen && a != currentDegreeIcon.degree)
			.SubscribeToInteractable (changeButton.targetButton);
		dataList = UpdateDegreeList ();
		// maxSize counts the whole merged list, so the size text reads opened titles over all
		// titles, whatever filter is active.
		maxSize  = dataList.Count;
		// Restores the saved sort choice on the toggles, then builds the filtered list from it.
		sortGroup.NotifyToggleOn (sortRule.sortName);
		OnSort (sortRule);
		Refresh ();
	}

	/// 開いている称号の数
	///
	private int openCount => PlayerStatus.current.degreeList.Count (a => a.isOpen);

	/// サイズ表示文字列のフォーマット
	/// {0}: リスト数
	/// {1}: 最大数
	///
	protected override string SizeTextFormat => $"{openCount}/{maxSize}";

	/// アイコン配置する
	///
	public void OnLayout ()
	{
		StartCoroutine (OnLayoutCoroutine ());
	}

	/// アイコン配置する
	///
	private IEnumerator OnLayoutCoroutine ()
	{
		// スクロール位置を一番上にする
		yield return SetScroll (1);

		// Every icon is cleared first so only the icons matching the selected and set titles end
		// up marked.
		iconList.ForEach (a => {
			SetSelected (a, false);
			a.isSet = false;
		});
		var currentSelectedIcon = FindIcon (selectedDegreeIcon.degree);
		if (currentSelectedIcon != null) {
			currentSelectedIcon.isSelected = true;
		}
		var currentSetIcon = FindIcon (currentDegreeIcon.degree);
		if (currentSetIcon != null) {
			currentSetIcon.isSet = true;
		}
	}

	/// ソート処理
	///
	private void OnSort ()
	{
		var toggle = sortGroup.ActiveToggleFirst();
		Debug.Log ("OnSort: " + toggle);
		sortRule.sortName = toggle.name;
		OnSort (sortRule);
	}

	/// ソート処理
	///
	private void OnSort (DegreeSortRule sort)
	{
		Debug.Log ("OnSort: " + sort);
		var data = PlayerStatus.current.degreeList;
		// The indexer throws if sortName is not one of the three table keys.
		switch (_iconSortTable[sort.sortName]) {
			case SortType.Acquired:
				// FindAll builds a new filtered list, while the All case assigns the player's list
				// itself.
				dataList = data.FindAll (a => a.isOpen);
				break;
			case SortType.Unacquired:
				dataList = data.FindAll (a => !a.isOpen);
				break;
			case SortType.All:
			default:
				dataList = data;
				break;
		}
		sortButton.text = sortGroup.GetToggleText(sortRule.sortName);
		OnLayout ();
	}

	/// 選択時
	///
	private void OnSelect (DegreeIconControl icon)
	{
		selectedDegree.Value = icon.degree;
		iconList.ForEach (a => {
			SetSelected (a, false);
		});
		SetSelected (icon, true);
	}

	/// 選択状態を変更する
	///
	private void SetSelected (DegreeIconControl icon, bool isOn)
	{
		icon.isSelected = isOn;
	}

	/// 指定した称号のアイコンを取得する
	///
	private DegreeIconControl FindIcon (Degree degree)
	{
		if (degree == null) {
			return null;
		}
		// Matches by degreeId rather than by reference, so a different Degree object with the same
		// id still finds its icon.
		return iconList.Find (a => a.degree != null && a.degree.degreeId == degree.degreeId);
	}

	/// アンロックされた称号
	///
	private void RenumberDegree ()
	{
		OnLayout ();
	}

	/// 称号変更処理
	///
	private void OnChange ()
	{
		Debug.Log ("OnChange: " + selectedDegree.Value);
		// The shown current title changes before the server request is sent.
		currentDegreeIcon.degree = selectedDegree.Value;
		StartCoroutine (SetDegree (selectedDegree.Value));
	}

	/// 称号を設定する
	///
	private IEnumerator SetDegree (Degree degree)
	{
		yield return ApiControl.UserDegree (degree.degreeId, (res) => {
			// 二重リクエスト禁止
			changeButton.interactable = false;
			OnLayout ();
		});
	}

	/// DegreeInfo.tableから称号リストを抽出
	///
	/// PlayerStatus.degreeList と DegreeInfo.table のリストの差分を
	/// PlayerStatus.degreeList に追加して返却する
	///
	List<Degree> UpdateDegreeList ()
	{
		var list = PlayerStatus.current.degreeList;
		var tableList = DBaccessor.DB.Instance.DegreeInfo.GetAllUid();
		for (int i=0, l=tableList.Length; i<l; i++) {
			var uid = tableList[i];
			// Ids equal to 0 are skipped.
			if (uid == 0) {
				continue;
			}
			var item = list.Find (d => d.degreeId == uid);
			if (item != null) {
				continue;
			}
			// Ids missing from the player's list are added as unopen. For example, with table ids
			// {0, 3, 5} and a player list holding only 5, id 3 is appended as unopen and id 0 is
			// ignored.
			item = new Degree (uid, false);
			list.Add (item);
		}
		// The player's list is modified and sorted in place with Degree's default ordering, and
		// that same list is returned.
		list.Sort ();
		return list;
	}

	/// ソート一覧定義
	///
	enum SortType {
		All,
		Acquired,
		Unacquired,
	}
}


}
