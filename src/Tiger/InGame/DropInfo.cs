using System.Collections.Generic;

using Tiger.OutGame;

namespace Tiger.InGame
{
	public class DropInfo
	{
		/// <summary>
		/// ドロップアイテム種別
		/// </summary>
		public enum DropItemType
		{
			Nil,
			Normal,
			Rare,
			Coin,
		}

		/// <summary>
		/// 設定されたアイテムテーブルのキーリスト
		/// (戦車を倒した順に追加されたキーを格納)
		/// </summary>
		private List<int> _dropKeyList;

		/// <summary>
		/// ドロップアイテムテーブル
		/// </summary>
		public Dictionary<int, List<DropItemType>> DropItemInfoTable { get; private set; }

		/// <summary>
		/// ドロップアイテム情報を設定
		/// </summary>
		public void Setup()
		{
			_dropKeyList = new List<int>();
			DropItemInfoTable = BattleData.current.CreateDropItemTable();
		}

		/// <summary>
		/// 戦車を倒した通知をする
		/// </summary>
		/// <param name="dropKey">戦車に設定されているドロップアイテムテーブルのキー</param>
		public List<DropItemType> TakeDown(int dropKey)
		{
			// 格納されたキーの場合はNull
			if (!TryAddDropKey(dropKey))
			{
				return null;
			}

			return CreateDropItemList(dropKey);
		}

		/// <summary>
		/// 新規のドロップキーの場合は格納する
		/// </summary>
		/// <param name="dropKey">検索キー</param>
		/// <returns>新規の場合はTrue、既存のキーの場合はFalse</returns>
		private bool TryAddDropKey(int dropKey)
		{
			if(_dropKeyList.Contains(dropKey))
			{
				return false;
			}
			_dropKeyList.Add(dropKey);
			return true;
		}

		/// <summary>
		/// 検索キーを元にドロップアイテムテーブルからアイテムリストを生成
		/// </summary>
		/// <param name="dropKey">検索キー</param>
		/// <returns></returns>
		private List<DropItemType> CreateDropItemList(int dropKey)
		{
			List<DropItemType> retList = new List<DropItemType>();
			// TryGetValue overwrites the new list, and an unknown key returns null, not an empty
			// list.
			if(!DropItemInfoTable.TryGetValue(dropKey, out retList))
			{
				return null;
			}

			return retList;
		}

		/// <summary>
		/// リザルトに戦車を倒したかどうかの情報を設定
		/// </summary>
		public void SendTakeDownTankInfo()
		{
			ResultData.current.SetTakeDownTankIdList(_dropKeyList);
		}
	}
}
