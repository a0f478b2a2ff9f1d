/*
 * Represents an item or reward as a group, an id and a count, and looks up its ITEMINFO row only
 * for group 1; group 2 holds cash points. Items are built from a network record, whose setter
 * forces group 1 and copies id and count, from a database row, or from a group and id. Copies keep
 * the network record. Name and icon come from Reward by group and id, while type, price, max and
 * the other info-based properties need a group 1 item. Static helpers check ownership against
 * PlayerStatus and supply id sorting through SortHandler.
 */
using System;
using System.Collections.Generic;
using brivovio;
using Message;

namespace Tiger.OutGame {
	public class Item : SortHandler<Item> {
		/// <summary>
		/// Group 0 and id 0, so no info row is looked up.
		/// </summary>
		public static Item Empty = new Item(0, 0);

		// Item groups (ITEMGROUP) as the shop reads them. The hair front and face customizes are the
		// hair and body costumes they are checked against; the shop's switches list the groups in
		// table order, which puts the plain hair customize at group 5.
		public const int GROUP_CONSUMABLE = (int)DBaccessor.ITEMGROUP.Item;
		public const int GROUP_CASH = (int)DBaccessor.ITEMGROUP.CashPoint;
		public const int GROUP_CARD = (int)DBaccessor.ITEMGROUP.Card;
		public const int GROUP_TANK = (int)DBaccessor.ITEMGROUP.Tank;
		public const int GROUP_HAIR_CUSTOMIZE = (int)DBaccessor.ITEMGROUP.Scenario;
		public const int GROUP_HAIR_FRONT_CUSTOMIZE = (int)DBaccessor.ITEMGROUP.Clothes_Hair;
		public const int GROUP_FACE_CUSTOMIZE = (int)DBaccessor.ITEMGROUP.Clothes_Body;
		public const int GROUP_CARD_EXTEND = (int)DBaccessor.ITEMGROUP.ExtendCardList;
		public const int GROUP_TANK_EXTEND = (int)DBaccessor.ITEMGROUP.ExtendTankList;

		public Item(Caltenex.WebNetwork.NwoItem data) {
			this.data = data;
		}
		public Item(DBaccessor.ITEMINFO info) {
			this.info = info;
			item_id = info.uid;
			// Count stays at zero here.
			item_group = 1;
		}
		public Item(uint item_id, int count = 0) : this(1, item_id, count) {
		}
		public Item(uint item_group, uint item_id, int count = 0) {
			this.item_group = item_group;
			this.item_id = item_id;
			this.count = count;
			if (item_group == 1)
				this.info = DBaccessor.DB.Instance.ItemInfo[item_id];
		}
		public Item(Item other, int count) : this(other.item_group, other.item_id, count) {
			this.data = other.data;
			// Count is set again because assigning data above runs its setter, which replaces
			// count with the record's value. For example, copying a record of 10 with count 3
			// gives 3.
			this.count = count;
		}
		public Item(Item other) : this(other, other.count) {
		}

		private Caltenex.WebNetwork.NwoItem _data;
		public Caltenex.WebNetwork.NwoItem data {
			get { return _data; }
			set {
				_data = value;
				// A null record leaves id, group, count and info as they were.
				if (_data != null) {
					this.item_id = data.item_id;
					this.item_group = 1;
					this.count = data.value;
					this.info = DBaccessor.DB.Instance.ItemInfo[data.item_id];
				}
			}
		}
		public DBaccessor.ITEMINFO info;

		public uint item_group;
		public uint item_id;
		public int count;
		public int step;
		public uint frame_id;

		public static Item ForCashPoint() {
			return ForCashPoint(PlayerStatus.current.token.Value, 0);
		}
		public static Item ForCashPoint(int count, uint item_id = 0) {
			return new Item(2, item_id, count);
		}

		public override string ToString() {
			return string.Format("Item[{5}, {6}, {0}, {1}/{2}, {3}, {4}]", name, count, max, type, icon, item_group, item_id);
		}

		public string name {
			get {
				return Reward.GetName(item_group, item_id);
			}
		}
		public string detailText {
			get {
				return info.detail_text != 0 ? MessageManager.Instance.GetMessage(info.detail_text) : null;
			}
		}
		public int type {
			get { return info.type; }
		}
		public uint value {
			get { return info.value; }
		}
		public int price {
			get { return info.price; }
		}
		public int max {
			get { return (int)info.max; }
		}
		public uint attribute {
			get { return info.attribute; }
		}

		public float expBonus(Card card) {
			bool isBonus = attribute == card.AttributeTypeId;
			// Uses the CommonKeyValue float stored under key 2000 when the attributes match, and 1
			// otherwise.
			float rate = isBonus ? DBaccessor.DB.Instance.CommonKeyValue.FloatValue(2000) : 1.0f;
			return rate;
		}

		public static uint GameCoinMax {
			get {
				return DBaccessor.DB.Instance.ItemInfo[10000].max;
			}
		}

		public DBaccessor.ITEMGROUP ItemGroup {
			get {
				return DBaccessor.DB.Instance.ItemGroup [item_group];
			}
		}
		public uint icon {
			get {
				return Reward.GetIconResId(item_group, item_id);
			}
		}
		public uint mini_icon
        {
			get
			{
				uint id;
				// Group 1 uses its own row's mini icon, and groups 2, 8 and 9 use their group's.
				// Any other group, or a zero id, logs an error and falls back to the full icon.
				switch (item_group) {
				case 1:
					id = info.mini_icon;
					break;
				// アイテムグループ取得
				case 2:
				case 8:
				case 9:
					id = this.ItemGroup.mini_icon;
					break;
				default:
					id = 0;
					break;
				}

				if (id == 0) {
					UnityEngine.Debug.LogErrorFormat("mini_icon が見つかりません: {0}, {1}, {2}", item_group, item_id, name);
					id = icon;
				}

				return id;
			}
		}

		public static bool IsEnough(Item item) {
			switch (item.item_group) {
			case 1:
				var data = PlayerStatus.current.FindItem(item.item_id);
				return data.count >= item.count;
			case 2:
				// Id 0 is checked against total cash points and any other id against paid ones
				// only. For example, 100 paid out of 300 total fails a count of 200 when the id is
				// nonzero.
				if (item.item_id == 0)
					return PlayerStatus.current.totalCashPoint >= item.count;
				else
					return PlayerStatus.current.paidCashPoint >= item.count;
			default:
				return false;
			}
	    }

		static int CompareId(Item a, Item b) {
			return a.item_id.CompareTo(b.item_id);
		}
		public static int SortById(Item a, Item b)
		{
			Comparison<Item>[] func = {
				CompareId,
			};
			return func.MultiSort(a, b);
		}

		static Dictionary<string, Comparison<Item>> comparisons = new Dictionary<string, Comparison<Item>>() {
			{ "IdSort", SortById },
		};
		public static Comparison<Item> GetComparison(string name, bool isDescending = true) {
			if (!string.IsNullOrEmpty(name) && comparisons.ContainsKey(name)) {
				Comparison<Item> comp = comparisons[name];
				// Descending swaps the arguments, e.g. ids 3 and 7 compare as 7 against 3. A null
				// or unknown name returns null.
				return isDescending ? (a, b) => comp(b, a) : comp;
			}
			return null;
		}

		public override Comparison<Item> GetSorter(string sortName, bool isDescending) {
			return GetComparison(sortName, isDescending);
		}

		public static bool FilterByType(Item a, int type) {
			// Compares the UI list type mapped from info.type, so info must be set.
			return DBaccessor.DB.Instance.ItemTypeDef.get_ItemListUI(a.info.type) == type;
		}
	}
}
