/*
 * Wraps one owned tank: its static spec row from the DB tank table, plus per-copy state such as
 * id, level, lock and new flags. A Tank can be built from a spec, a tank id, another Tank, or a
 * server NwoTank, whose setter copies the record's fields and resolves the spec. Display names go
 * through MessageManager. Stats are computed on each read: levelStatus interpolates between the
 * spec minimum and maximum by level, then adds that level's part bonuses from the TankPart table.
 * The Compare and SortBy functions fill a name-keyed table that GetComparison and GetSorter hand
 * out, reversed by default for descending order.
 */
using System;
using System.Collections.Generic;
using DBaccessor;
using Message;
using UnityEngine;
using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
	/// <summary>
	/// 戦車クラス
	/// </summary>
	public class Tank : SortHandler<Tank>
	{
		/* 静的な仕様データ */
		public DBaccessor.TANKINFO info;
		/// <summary>
		/// Per-copy identifier, used by isUnit for deck membership and by CompareId, whereas
		/// tank_id indexes the spec table.
		/// </summary>
		public long id;
		public uint tank_id;
		/// <summary>
		/// Starts at 1, so a Tank built from a spec alone is level 1; every write goes through the
		/// clamping level setter.
		/// </summary>
		private int _level = 1;
		public int expBase;
		public int expNext = 1000;
		/// <summary>
		/// Read only by CompareUnitNumber as the second key of SortByUnit; none of the constructors
		/// here set it.
		/// </summary>
		public int unitNumber;
		public bool isLock;
		public bool isNew;
		public string note;
		public bool isSelected;
		public int selectNumber;
		private NwoTank _data;

		public Tank(DBaccessor.TANKINFO info)
		{
			this.info = info;
		}

		/// <summary>
		/// Resolves the spec by indexing DB TankInfo with tank_id; id, level and flags keep their
		/// defaults, and the tank_id field itself is not assigned.
		/// </summary>
		public Tank(uint tank_id) : this(DBaccessor.DB.Instance.TankInfo[tank_id])
		{
		}

		/// <summary>
		/// Copies the spec and per-copy fields; level passes through the clamping setter, while
		/// data, unitNumber, expBase and expNext keep their defaults.
		/// </summary>
		public Tank(Tank other)
		{
			this.info = other.info;
			this.id = other.id;
			this.tank_id = other.tank_id;
			this.level = other.level;
			this.isLock = other.isLock;
			this.isNew = other.isNew;
			this.note = other.note;
			this.isSelected = other.isSelected;
			this.selectNumber = other.selectNumber;
		}

		public Tank(NwoTank data)
		{
			this.data = data;
		}

		/// <summary>
		/// Null-tolerant wrapper around the copy constructor.
		/// </summary>
		public static Tank Clone(Tank source)
		{
			if (source == null)
			{
				return null;
			}
			return new Tank(source);
		}

		public NwoTank data
		{
			get
			{
				return _data;
			}
			// Refreshes every per-copy field from the server record and resolves the spec through
			// the record's tank_id; selection is reset, so reassigning data drops any selection.
			set
			{
				_data = value;
				this.info = DBaccessor.DB.Instance.TankInfo[_data.tank_id];
				this.id = _data.id;
				this.tank_id = _data.tank_id;
				this.level = _data.level;
				this.isLock = _data.isLock;
				this.isNew = _data.isNew;
				this.isSelected = false;
				this.selectNumber = 0;
			}
		}

		public override string ToString()
		{
			return string.Format("Tank[{0}, lv{1}, {2}, seat={3}, new={4}]"
				, fullName, level, countryName, seat, isNew);
		}

		/// <summary>
		/// Builds a fresh lock/new snapshot on each read; TankDetailControl keeps one and later
		/// compares it with Equals to detect edits.
		/// </summary>
		public UniRx.Tuple<bool, bool> state
		{
			get
			{
				return new UniRx.Tuple<bool, bool>(isLock, isNew);
			}
		}

		/// <summary>
		/// True when any deck in the player's deck list, or the arranged deck if present, contains
		/// this id; it rescans on every read, so SortByUnit repeats the scan for each comparison.
		/// </summary>
		public bool isUnit
		{
			get
			{
				foreach (var deck in PlayerStatus.current.deckList)
				{
					Team team;
					if (deck.ExistsTank(id, out team))
					{
						return true;
					}
				}

				if (PlayerStatus.current.arrangedDeck != null)
				{
					Deck deck = PlayerStatus.current.arrangedDeck;
					Team team;
					if (deck.ExistsTank(id, out team))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// 売却可能かどうか
		/// </summary>
		public bool canSale
		{
			get
			{
				// Locked tanks and tanks placed in any deck cannot be sold.
				return !isLock && !isUnit;
			}
		}

		/// <summary>
		/// レベル
		/// </summary>
		public int level
		{
			get
			{
				return _level;
			}
			set
			{
				// Clamps into 1..maxLevel; with a max level of 50, writing 0 stores 1 and writing
				// 60 stores 50.
				_level = Mathf.Clamp(value, 1, maxLevel);
			}
		}

		/** 表示用 */

		/// <summary>
		/// フルネーム
		/// </summary>
		public string fullName
		{
			get
			{
				return MessageManager.Instance.GetMessage(info.TankName);
			}
		}

		/// <summary>
		/// 短縮名
		/// </summary>
		public string shortName
		{
			get
			{
				return MessageManager.Instance.GetMessage(info.TankShortName);
			}
		}

		/// <summary>
		/// 国籍名
		/// </summary>
		public string countryName
		{
			get
			{
				return MessageManager.Instance.GetMessage(info.Country);
			}
		}

		/// <summary>
		/// 重量クラス名
		/// </summary>
		public string weightName
		{
			get
			{
				return MessageManager.Instance.GetMessage(info.Weight);
			}
		}

		/// <summary>
		/// 装甲クラス名
		/// </summary>
		public string armorName
		{
			get
			{
				return MessageManager.Instance.GetMessage(info.Armor);
			}
		}

		/// <summary>
		/// 兵器クラス名
		/// </summary>
		public string weaponName
		{
			get
			{
				return MessageManager.Instance.GetMessage(info.Weapon);
			}
		}

		/// <summary>
		/// 解説文
		/// </summary>
		public string characteristics
		{
			get
			{
				return MessageManager.Instance.GetMessage(info.Characteristics);
			}
		}

		/// <summary>
		/// 画像リソースID
		/// </summary>
		public uint imageId
		{
			get
			{
				return info.TankGraphicId;
			}
		}

		/// <summary>
		/// 編成コスト
		/// </summary>
		public int cost
		{
			get
			{
				return info.Cost;
			}
		}

		/// <summary>
		/// 座席数
		/// </summary>
		public int seat
		{
			get
			{
				return info.Seat;
			}
		}

		/// <summary>
		///  売却価格
		/// </summary>
		public int price
		{
			get
			{
				return info.SellPrice;
			}
		}

		/// <summary>
		/// 割り振られている重量データ
		/// </summary>
		/// <value>The type of the weight.</value>
		private TANKWEIGHTTYPE weightType
		{
			get
			{
				return DBaccessor.DB.Instance.TankWeightType[info.weightType];
			}
		}

		/// <summary>
		/// 重量クラス
		/// </summary>
		public string className
		{
			get
			{
				return MessageManager.Instance.GetMessage(weightType.name);
			}
		}

		/// <summary>
		/// 職種
		/// </summary>
		public int schoolType
		{
			get
			{
				return info.SchoolType;
			}
		}

		public SCHOOLDEF SchoolDef
		{
			get { return DBaccessor.DB.Instance.SchoolDef[info.SchoolType]; }
		}

		/// <summary>
		/// 職種名
		/// </summary>
		public string schoolName
		{
			get { return MessageManager.Instance.GetMessage(SchoolDef.name); }
		}

		/// <summary>
		/// 職種アイコン
		/// </summary>
		public uint schoolIcon
		{
			get
			{
				return SchoolDef.iconResId;
			}
		}

		public uint AttributeType
		{
			get { return info.AttributeType; }
		}

		public string AttributeName
		{
			get
			{
				// 属性タイプから属性マスタデータを取得して名称を返す
				var nameID = DB.Instance.AttributeType.get_name(info.AttributeType);
				return Message.MessageManager.Instance.GetMessage(nameID);
			}
		}

		public uint AttributeIcon
		{
			get
			{
				return DB.Instance.AttributeType.get_icon(info.AttributeType);
			}
		}

		public DBaccessor.TANKPART part
		{
			get
			{
				// Part row for the current level.
				return GetPart(level);
			}
		}

		private DBaccessor.TANKPART GetPart(int targetLevel)
		{
			// Looks the row up by the spec's uid together with the level.
			return DBaccessor.DB.Instance.TankPart.Find(info.uid, targetLevel);
		}

		/// <summary>
		/// 最低HP
		/// </summary>
		public int hpMin
		{
			get
			{
				return info.HPMin;
			}
		}

		/// <summary>
		/// 最低攻撃
		/// </summary>
		public int attackMin
		{
			get
			{
				return info.AttackMin;
			}
		}

		/// <summary>
		/// 最低防御
		/// </summary>
		public int defenceMin
		{
			get
			{
				return info.DefenceMin;
			}
		}

		/// <summary>
		/// 最低リロード
		/// </summary>
		public int reloadMin
		{
			get
			{
				return info.ReloadMin;
			}
		}

		/// <summary>
		/// 最高HP
		/// </summary>
		public int hpMax
		{
			get
			{
				// The four max values come from the common key-value table and are shared by all
				// tanks, unlike the per-tank HPMax and similar fields the level curve uses.
				return CommonIntValue(9000u);
			}
		}

		/// <summary>
		/// 最高攻撃
		/// </summary>
		public int attackMax
		{
			get
			{
				return CommonIntValue(9001u);
			}
		}

		/// <summary>
		/// 最高防御
		/// </summary>
		public int defenceMax
		{
			get
			{
				return CommonIntValue(9002u);
			}
		}

		/// <summary>
		/// 最高リロード
		/// </summary>
		public int reloadMax
		{
			get
			{
				return CommonIntValue(9003u);
			}
		}

		/// <summary>
		/// HP
		/// </summary>
		public int hp
		{
			get
			{
				// Current-level value: the level curve plus the part bonus, as computed in
				// levelStatus.
				return levelStatus(level, 10000u);
			}
		}

		/// <summary>
		/// 攻撃
		/// </summary>
		public int attack
		{
			get
			{
				return levelStatus(level, 10001u);
			}
		}

		/// <summary>
		/// 防御
		/// </summary>
		public int defence
		{
			get
			{
				return levelStatus(level, 10002u);
			}
		}

		/// <summary>
		/// リロード
		/// </summary>
		public int reload
		{
			get
			{
				return levelStatus(level, 10003u);
			}
		}

		/// <summary>
		/// 全ステータス総合
		/// </summary>
		public int total
		{
			get
			{
				// Each term already includes part bonuses, so total changes whenever level
				// changes.
				return hp + attack + defence + reload;
			}
		}

		/// <summary>
		/// 最大レベル
		/// </summary>
		public int maxLevel
		{
			get
			{
				// Shared by all tanks; InterpolateValue reads the same key directly.
				return CommonIntValue(9004u);
			}
		}

		/// <summary>
		/// 最大レベルのHP
		/// </summary>
		public int maxLevelHp
		{
			get { return levelStatus(maxLevel, 10000u); }
		}

		/// <summary>
		/// 最大レベルの攻撃
		/// </summary>
		public int maxLevelAttack
		{
			get { return levelStatus(maxLevel, 10001u); }
		}

		/// <summary>
		/// 最大レベルの防御
		/// </summary>
		public int maxLevelDefence
		{
			get { return levelStatus(maxLevel, 10002u); }
		}

		/// <summary>
		/// 最大レベルのリロード
		/// </summary>
		public int maxLevelReload
		{
			get { return levelStatus(maxLevel, 10003u); }
		}

		/// <summary>
		/// 耐性付与効果数値取得
		/// </summary>
		/// <param name="badStatusIndex"></param>
		/// <returns></returns>
		public int GetResistBadStatus(uint badStatusIndex)
		{
			// Indexes the spec's resist table by badStatusIndex and places the value on the same
			// level curve as the base stats, without any part bonus.
			var effect = info.ResistBadEffect[badStatusIndex];
			int ret = InterpolateValue(effect.min, effect.max, level);
			return ret;
		}

		/// <summary>
		/// statusType does double duty: it selects which spec min/max pair to interpolate, and its
		/// common-table value is the RiseType matched against part entries. An unknown key leaves
		/// min and max at 0, so only the part bonus remains.
		/// </summary>
		private int levelStatus(int targetLevel, uint statusType)
		{
			int min = 0;
			int max = 0;
			switch (statusType)
			{
				case 10000:
					min = info.HPMin;
					max = info.HPMax;
					break;
				case 10001:
					min = info.AttackMin;
					max = info.AttackMax;
					break;
				case 10002:
					min = info.DefenceMin;
					max = info.DefenceMax;
					break;
				case 10003:
					min = info.ReloadMin;
					max = info.ReloadMax;
					break;
			}
			return InterpolateValue(min, max, targetLevel)
			+ GetTotalAdd(CommonIntValue(statusType), targetLevel);
		}

		/// <summary>
		/// パーツ追加の能力値
		/// </summary>
		/// <returns>The total add.</returns>
		/// <param name="type">Type.</param>
		/// <param name="targetLevel">Target level.</param>
		private int GetTotalAdd(int type, int targetLevel)
		{
			int total = 0;
			// Uses the part row for targetLevel, so the maxLevel stats use the max-level part row
			// rather than the current one.
			DBaccessor.TANKPART part = GetPart(targetLevel);
			// No part list means no bonus; each entry whose RiseType matches adds its OldTotal,
			// truncated to int.
			if (part.PartList != null)
			{
				for (int i = 0; i < part.PartList.Length; i++)
				{
					if (part.PartList[i].RiseType == type)
					{
						total += (int)part.PartList[i].OldTotal;
					}
				}
			}
			return total;
		}


		/// <summary>
		/// Linear interpolation across levels 1..max level, with truncation: for min 100, max 500,
		/// max level 10 and level 5, the rate is 4/9, 400 × 0.444 = 177.7 truncates to 177, and
		/// adding 100 gives 277. Level 1 yields min and the max level yields max.
		/// </summary>
		int InterpolateValue(int min, int max, int targetLevel)
		{
			int value = max - min;
			// 1f forces float division; integer division would make the rate 0 at every level
			// below the maximum.
			float level_rate = (targetLevel - 1) / (CommonIntValue(9004u) - 1f);
			int result = (int)(value * level_rate) + min;
			return result;
		}

		int CommonIntValue(uint id)
		{
			return DBaccessor.DB.Instance.CommonKeyValue.IntValue(id);
		}

		int intLock { get { return isLock ? 1 : 0; } }
		int intUnit { get { return isUnit ? 1 : 0; } }

		/// <summary>
		/// Uses CompareTo because the ids are long and their difference would not fit the int
		/// result.
		/// </summary>
		static int CompareId(Tank a, Tank b)
		{
			return a.id.CompareTo(b.id);
		}

		static int CompareLevel(Tank a, Tank b)
		{
			return a.level - b.level;
		}

		/// <summary>
		/// Booleans become 0/1 through intLock and intUnit, so in ascending order unlocked tanks
		/// come before locked ones.
		/// </summary>
		static int CompareLock(Tank a, Tank b)
		{
			return a.intLock - b.intLock;
		}

		static int CompareUnit(Tank a, Tank b)
		{
			return a.intUnit - b.intUnit;
		}

		static int CompareUnitNumber(Tank a, Tank b)
		{
			return a.unitNumber - b.unitNumber;
		}

		static int CompareCardNumber(Tank a, Tank b)
		{
			return a.info.CardID - b.info.CardID;
		}

		static int CompareSchool(Tank a, Tank b)
		{
			return a.info.SchoolType - b.info.SchoolType;
		}

		static int CompareTeam(Tank a, Tank b)
		{
			return a.info.TeamType - b.info.TeamType;
		}

		static int CompareHp(Tank a, Tank b)
		{
			return a.hp - b.hp;
		}

		static int CompareTotal(Tank a, Tank b)
		{
			return a.total - b.total;
		}

		static int CompareAttack(Tank a, Tank b)
		{
			return a.attack - b.attack;
		}

		static int CompareDefence(Tank a, Tank b)
		{
			return a.defence - b.defence;
		}

		static int CompareReload(Tank a, Tank b)
		{
			return a.reload - b.reload;
		}
		static int CompareCost(Tank a, Tank b)
		{
			return a.info.Cost - b.info.Cost;
		}
		static int CompareSeat(Tank a, Tank b)
		{
			return a.info.Seat - b.info.Seat;
		}

		/// <summary>
		/// Each SortBy passes its comparers to MultiSort in this listed order; every one except
		/// SortById ends with CompareCardNumber.
		/// </summary>
		public static int SortById(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareId,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		public static int SortByTeam(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareSchool,
				CompareTeam,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		public static int SortByLevel(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareLevel,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		public static int SortByLock(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareLock,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		/// <summary>
		/// Deck membership first, then unitNumber, then card number.
		/// </summary>
		public static int SortByUnit(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareUnit,
				CompareUnitNumber,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		public static int SortByHp(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareHp,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		public static int SortByTotal(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareTotal,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		public static int SortByAttack(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareAttack,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		public static int SortByDefence(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareDefence,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		public static int SortByReload(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareReload,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		public static int SortByCost(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareCost,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		public static int SortBySeat(Tank a, Tank b)
		{
			Comparison<Tank>[] comps =
			{
				CompareSeat,
				CompareCardNumber,
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		/// <summary>
		/// Maps sort names used by UI code, such as "LevelSort" in TankDetailControl, to the
		/// ascending comparers.
		/// </summary>
		static Dictionary<string, Comparison<Tank>> comparisons = new
			Dictionary<string, Comparison<Tank>>() {
			{ "IdSort", SortById },
			{ "TeamSort", SortByTeam },
			{ "LevelSort", SortByLevel },
			{ "LockSort", SortByLock },
			{ "HPSort", SortByHp },
			{ "TotalSort", SortByTotal },
			{ "AttackSort", SortByAttack },
			{ "DefenceSort", SortByDefence },
			{ "ReloadSort", SortByReload },
			{ "UnitSort", SortByUnit },
			{ "CostSort", SortByCost },
			{ "SeatSort", SortBySeat  },
		};

		/// <summary>
		/// Returns null for an empty or unknown name. Descending is the default and is made by
		/// swapping the arguments, so the card-number tie-breaker is reversed too.
		/// </summary>
		public static Comparison<Tank> GetComparison(string name, bool isDescending = true)
		{
			if (!string.IsNullOrEmpty(name) && comparisons.ContainsKey(name))
			{
				var comp = comparisons[name];

				return isDescending
					? new Comparison<Tank>((a, b) => comp(b, a))
					: comp;
			}
			return null;
		}

		/// <summary>
		/// Fulfils the SortHandler hook by delegating to the static table.
		/// </summary>
		public override Comparison<Tank> GetSorter(string sortName, bool isDescending)
		{
			return GetComparison(sortName, isDescending);
		}
	}
}
