/*
 * Wraps one card's master record (CARDINFO) together with, when present, the server-side NwoCard
 * state, and derives the card's names, stats, level caps, upgrade eligibility and skills from
 * them. Most properties look up DB.Instance tables on every access instead of caching, so their
 * results follow whatever info, level and limit_level currently hold. Setting data copies the
 * server fields in a fixed order and then rebuilds the SkillArray. SkillArray and Skill read and
 * write the card's skill_level array. The static comparers and filters feed SortHandler through
 * GetSorter and GetFilter.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;
using DBaccessor;
using Message;

namespace Tiger.OutGame
{
	/// <summary>
	/// Plugs into SortHandler&lt;Card&gt; by overriding GetSorter and GetFilter, which resolve
	/// string names to the static comparers and filters below.
	/// </summary>
	[Serializable]
	public class Card : SortHandler<Card>
	{
		// Card roles as CardInfo numbers them (isClover is role 0).
		public enum CardRole
		{
			Clover = 0,
		}

		#region 静的メソッド

		/// <summary>
		/// Maps sort names to ascending comparers. GetComparison reads from this table, and any
		/// name not listed here yields a null comparer.
		/// </summary>
		static Dictionary<string, System.Comparison<Card>> comparisons = new Dictionary<string, System.Comparison<Card>>
		{
			{"IdSort", SortById},
			{"TeamSort", SortByTeam},
			{"LevelSort", SortByLevel},
			{"LockSort", SortByLock},
			{"RareSort", SortByRarity},
			{"HPSort", SortByHp},
			{"AttackSort", SortByAttack},
			{"DefenceSort", SortByDefence},
			{"ReloadSort", SortByReload},
			{"UnitSort", SortByUnit},
			{"BookIdSort", SortByBookId},
			{"LuckSort", SortByLuck},
			{"TypeSort", SortByType}
		};

		/// <summary>
		/// Maps rarity filter strings to the integer Rarity values they match. FilterByRarity drops
		/// strings that are not keys here.
		/// </summary>
		private static Dictionary<string, int> rarityValue = new Dictionary<string, int>
		{
			{"Rare01", 1},
			{"Rare02", 2},
			{"Rare03", 3},
			{"Rare04", 4},
			{"Rare05", 5},
		};

		/// <summary>
		/// Maps attribute filter strings to the AttributeType ids they match, in the same way that
		/// rarityValue is used for rarity.
		/// </summary>
		private static Dictionary<string, int> attributeValue = new Dictionary<string, int>
		{	{"Type01", 1},
			{"Type02", 2},
			{"Type03", 3},
			{"Type04", 4},
			{"Type05", 5},
		};

		/// <summary>
		/// The long id, and the uint card_id, CharacterType and AttributeTypeId below, use
		/// CompareTo because subtracting them would not produce an int. The int fields use
		/// subtraction, which returns the signed difference rather than only -1, 0 or 1.
		/// </summary>
		static int CompareId(Card a, Card b) {return a.id.CompareTo(b.id);}
		static int CompareLevel(Card a, Card b) {return a.level - b.level;}
		/// <summary>
		/// intLock is 1 when locked, so in ascending order locked cards come after unlocked ones.
		/// </summary>
		static int CompareLock(Card a, Card b) {return a.intLock - b.intLock;}
		/// <summary>
		/// intUnit recomputes isUnit, so each comparison scans every deck.
		/// </summary>
		static int CompareUnit(Card a, Card b) {return a.intUnit - b.intUnit;}
		static int CompareUnitNumber(Card a, Card b) { return a.unitNumber - b.unitNumber; }
		static int CompareCardNumber(Card a, Card b) {return a.card_id.CompareTo(b.card_id);}
		static int CompareCharacter(Card a, Card b) {return a.CharacterType.CompareTo(b.CharacterType);}
		/// <summary>
		/// Both school and team compare through CharacterInfo, which is a DB lookup on each call.
		/// </summary>
		static int CompareSchool(Card a, Card b) {return a.CharacterInfo.school - b.CharacterInfo.school;}
		static int CompareTeam(Card a, Card b) {return a.CharacterInfo.original_team - b.CharacterInfo.original_team;}
		static int CompareRarity(Card a, Card b) {return a.Rarity - b.Rarity;}
		static int CompareHp(Card a, Card b) {return a.HP - b.HP;}
		static int CompareAttack(Card a, Card b) {return a.Attack - b.Attack;}
		static int CompareDefence(Card a, Card b) {return a.Defence - b.Defence;}
		static int CompareReload(Card a, Card b) {return a.Reload - b.Reload;}
		static int CompareBookId(Card a, Card b) {return a.info.BookID - b.info.BookID;}
		static int CompareLuck(Card a, Card b) { return a.luck - b.luck; }
		static int CompareType(Card a, Card b) { return a.AttributeTypeId.CompareTo(b.AttributeTypeId);}

		public static int SortById(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareId
			);
		}

		public static int SortByTeam(Card a, Card b)
		{
			// Sorts by school, then by original team, then by character, with card number as the
			// final comparer.
			return BasicExtentions.MultiSort(
				a, b,
				CompareSchool,
				CompareTeam,
				CompareCharacter,
				CompareCardNumber
			);
		}

		public static int SortByLevel(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareLevel,
				CompareCardNumber
			);
		}

		public static int SortByLock(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareLock,
				CompareCardNumber
			);
		}

		public static int SortByRarity(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareRarity,
				CompareCardNumber
			);
		}

		public static int SortByHp(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareHp,
				CompareCardNumber
			);
		}

		public static int SortByAttack(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareAttack,
				CompareCardNumber
			);
		}

		public static int SortByDefence(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareDefence,
				CompareCardNumber
			);
		}

		public static int SortByReload(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareReload,
				CompareCardNumber
			);
		}

		public static int SortByUnit(Card a, Card b)
		{
			// Sorts by deck membership, then by unitNumber, then by card number.
			return BasicExtentions.MultiSort(
				a, b,
				CompareUnit,
				CompareUnitNumber,
				CompareCardNumber
			);
		}

		public static int SortByBookId(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareBookId,
				CompareCardNumber
			);
		}

		public static int SortByLuck(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareLuck,
				CompareCardNumber
			);
		}

		public static int SortByType(Card a, Card b)
		{
			return BasicExtentions.MultiSort(
				a, b,
				CompareType,
				CompareCardNumber
			);
		}

		/// <summary>
		/// Returns null for an empty or unknown name. For descending order it swaps the arguments:
		/// for "LevelSort" with a.level 5 and b.level 3, the ascending result is 2 (a after b),
		/// while the descending lambda calls comp(b, a) and gets -2, so a comes first.
		/// </summary>
		public static System.Comparison<Card> GetComparison( string name, bool isDescending = true)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			if (!comparisons.ContainsKey(name))
				return null;
			System.Comparison<Card> comp = comparisons[name];
			return isDescending ? (a, b) => comp(b, a) : comp;
		}

		/// <summary>
		/// isDescending has no default here, so callers always choose the direction.
		/// </summary>
		public override System.Comparison<Card> GetSorter(string sortName, bool isDescending)
		{
			return GetComparison( sortName, isDescending );
		}

		public static bool FilterByRarity(Card a, params string[] names)
		{
			// Strings that are not in rarityValue are ignored. If none of the strings is known,
			// every card passes. For example, {"Rare04", "xyz"} becomes {4}, so only cards with
			// Rarity 4 pass.
			int[] pattern = names.Where(n => rarityValue.ContainsKey(n)).Select(n => rarityValue[n]).ToArray();
			if (pattern.Length == 0)
				return true;
			return pattern.Any(b => b == a.Rarity);
		}

		public static bool FilterByAttribute(Card a, params string[] names)
		{
			// Works like FilterByRarity but matches against info.AttributeType, again letting
			// every card through when no name is recognised.
			int[] pattern = names.Where(n => attributeValue.ContainsKey(n)).Select(n => attributeValue[n]).ToArray();
			if (pattern.Length == 0)
				return true;
			return pattern.Any(b => b == a.info.AttributeType);
		}

		public static bool FilterByUsable(Card target, Card a)
		{
			// A card passes when it is a different owned card from target (compared by id), is not
			// locked and is in no deck.
			return a.id != target.id && !a.isLock && !a.isUnit;
		}

		/// <summary>
		/// The returned predicate captures filterValues, so a later change to that array changes
		/// the filter's result. Any filter name other than "Rarity" or "Type" returns null.
		/// </summary>
		public override Predicate<Card> GetFilter(string filterName, string[] filterValues)
		{
			Debug.LogFormat(
				"GetFilter: {0}, {1}",
				filterName,
				filterValues.Dump<string>()
			);
			switch (filterName)
			{
			case "Rarity": return a => FilterByRarity(a, filterValues);
			case "Type": return a => FilterByAttribute(a, filterValues);
			default: return null;
			}
		}
		#endregion
		#region コンストラクタ


		/// <summary>
		/// Holds one entry per skill slot: index 0 is the extra attack and 1 to 5 are the numbered
		/// skills, as the data setter fills them. Skill uses level L to pick row L-1, so the
		/// default of 1 selects the first row.
		/// </summary>
		public int[] skill_level = { 1, 1, 1, 1, 1, 1 };

		[Range(1, 30)]
		int _level = 1;

		public Card()
		{
		}

		/// <summary>
		/// A card built from a master record has id 0 and no NwoCard. The SkillArray is created
		/// after level is set.
		/// </summary>
		public Card(DBaccessor.CARDINFO info)
		{
			this.info = info;
			this.card_id = info.uid;
			this.level = 1;
			this.skill = new SkillArray( this );
			_prevCardId = DBaccessor.DB.Instance.CardInfo.get_PrevCardId(card_id);
		}
		public Card(uint card_id) : this(DBaccessor.DB.Instance.CardInfo[card_id]) { }

		/// <summary>
		/// Assigning data first runs its setter, which re-derives every field from the shared
		/// NwoCard object. The lines after it then overwrite those fields with other's current
		/// values, so changes made locally, such as AddExp, are kept. skill_level is copied into
		/// this card's own array rather than shared. isSelected and selectNumber are carried over,
		/// unlike in the setter. unitNumber, note and pos are not copied.
		/// </summary>
		public Card(Card other)
		{
			this.data = other.data;
			this.info = other.info;
			this.id = other.id;
			this.card_id = other.card_id;
			this.level = other.level;
			this.exp = other.exp;
			this.isLock = other.isLock;
			this.isNew = other.isNew;
			this.isUnknown = other.isUnknown;
			this.luck = other.luck;
			this.limit_level = other.limit_level;
			// Copies the cached prevCardID instead of looking it up again.
			this._prevCardId = other.prevCardID;
			other.skill_level.CopyTo(this.skill_level, 0);
			this.skill = new SkillArray( this );
			this.isSelected = other.isSelected;
			this.selectNumber = other.selectNumber;
		}

		/// <summary>
		/// With a null argument the setter returns early and info stays unset.
		/// </summary>
		public Card(NwoCard data)
		{
			this.data = data;
		}

		NwoCard _data;

		public NwoCard data
		{
			get { return _data; }
			set
			{
				_data = value;
				if (_data == null)
					return;
				// info and level must be set before exp, because ExpMin reads the experience table
				// using info.ExpTableId and the current level.
				this.info = DB.Instance.CardInfo[_data.card_id];
				this.id = _data.id;
				this.card_id = _data.card_id;
				this.level = _data.level;
				// The server exp is relative to the start of the current level, so it is converted
				// to a running total here. If ExpMin for the level is 400 and _data.exp is 30, exp
				// becomes 430.
				this.exp = ExpMin + _data.exp;
				this.isLock = _data.is_lock;
				this.isNew = _data.is_new;
				this.luck = _data.luck_level;
				this.limit_level = _data.limit_break_level;
				// The order of this array fixes the slot meaning that Skill.index relies on: extra
				// attack first, then skills 1 to 5.
				this.skill_level = new[]{
					_data.extra_attack_level,
					_data.skill_1_level,
					_data.skill_2_level,
					_data.skill_3_level,
					_data.skill_4_level,
					_data.skill_5_level
				};
				// Rebuilt after skill_level is replaced so that the skills read the new levels.
				this.skill = new SkillArray( this );
				this.isSelected = false;	// これは状態なので初期化
				this.selectNumber = 0;
				_prevCardId = DBaccessor.DB.Instance.CardInfo.get_PrevCardId(card_id);
			}
		}

		public override string ToString() {
			return string.Format(
				"Card[No{0}, {1}, ☆{2}+{3}, lv{4}/{8}/{15}, cos={5}, lock={6}, new={7}, limit={9}, skill={10}/{11}/{12}/{13}, luck={14}]",
				card_id,
				CapName,
				info.Rarity,
				info.RarityPlus,
				level,
				HasCostume,
				isLock, 
				isNew,
				LevelMax,
				limit_level,
				skill_level[0],
				skill_level[1],
				skill_level[2],
				skill_level[3],
				luck,
				LevelMaxLimit
			);
		}

		#endregion
		#region カード情報

		/// <summary>
		/// Nearly every derived property dereferences info. The parameterless constructor leaves it
		/// unset.
		/// </summary>
		public DBaccessor.CARDINFO info;
		/// <summary>
		/// The owned-card id that identifies this copy in decks, in luck and extra-attack checks
		/// and in FilterByUsable. card_id is the master record id shared by all copies.
		/// </summary>
		public long id;
		public uint card_id;
		/// <summary>
		/// Total accumulated experience, not the amount within the current level.
		/// </summary>
		public int exp;
		public int unitNumber;
		public bool isLock;
		public bool isNew;
		public bool isUnknown;
		public string note;
		public int pos;
		public int luck;
		public bool isSelected;
		public int selectNumber;

		#endregion

		/// <summary>
		///     ロック、新規取得の状態
		/// </summary>
		public UniRx.Tuple<bool, bool> state { get { return new UniRx.Tuple<bool, bool>(isLock, isNew); } }


		#region キャプション

		/// <summary>
		/// A nameId of 0 marks a card without a caption. CardName and CardGashaName use it to
		/// choose between two message ids.
		/// </summary>
		public bool isNoCap { get { return this.info.nameId == 0; } }

		public string CapName
		{
			get
			{
				return MessageBuilder.GetMessage(this.info.nameId);
			}
		}

		public string CardName
		{
			get
			{
				// isNoCap selects which of the two message ids is formatted. Caption, character
				// name and rarity are supplied as arguments.
				return MessageBuilder.GetMessage(isNoCap, 9719, 9718, CapName, this.CharacterName, Rarity);
			}
		}

		public string CardGashaName
		{
			get
			{
				return MessageBuilder.GetMessage(isNoCap, 9721, 9720, CapName, this.CharacterName);
			}
		}
		#endregion

		#region 属性
		public uint AttributeTypeId { get { return info.AttributeType; } }
		/// <summary>
		/// Looked up on each access, so every attribute property below performs its own DB read.
		/// </summary>
		DBaccessor.ATTRIBUTETYPE AttributeType { get { return DB.Instance.AttributeType[info.AttributeType]; } }
		public uint AttributeIcon { get { return this.AttributeType.icon; } }
		public uint DeckBackground { get { return this.AttributeType.deckBackground; } }
		public string AttributeName { get { return MessageManager.Instance.GetMessage(this.AttributeType.name); } }
		#endregion
		#region 役割
		public uint Role { get { return info.Role; } }
		#endregion
		#region 学校
		/// <summary>
		/// School and team come from the character's record, not the card's.
		/// </summary>
		public int SchoolType { get { return DB.Instance.CharacterInfo[CharacterType].school; } }
		public SCHOOLDEF SchoolDef { get { return DB.Instance.SchoolDef[SchoolType]; } }
		public string SchoolName
		{
			get
			{
				// Any exception from the lookup or the message fetch falls back to "SchoolType:"
				// plus the number.
				try
				{
					return MessageManager.Instance.GetMessage(SchoolDef.name);
				}
				catch
				{
					return "SchoolType:" + SchoolType;
				}
			}
		}
		public uint SchoolIcon { get { return SchoolDef.iconResId; } }
		#endregion
		#region チーム
		public int TeamType { get { return DB.Instance.CharacterInfo[CharacterType].original_team; } }

		public string TeamName
		{
			get
			{
				// The same fallback pattern as SchoolName, producing "TeamType:" plus the number.
				try
				{
					return MessageManager.Instance.GetMessage(
						DB.Instance.TeamDef.get_name(this.TeamType)
					);
				}
				catch
				{
					return "TeamType:" + TeamType;
				}
			}
		}
		#endregion
		#region アイコン類

		/// <summary>
		/// Both frames depend on the attribute and the rarity together.
		/// </summary>
		public uint CardIconFrame { get { return DB.Instance.AttributeType.get_card_icon_frame(AttributeTypeId, Rarity); } }
		public uint CardImageFrame { get { return DB.Instance.AttributeType.get_card_image_frame(AttributeTypeId, Rarity); } }
		public uint CardRoleIcon { get { return DB.Instance.CardRoleDef.get_cardIcon(Role); } }

		


		#endregion

		#region レベル

		/// <summary>
		/// The setter stores any value without clamping. The Range attribute on _level does not
		/// bound assignments made in code.
		/// </summary>
		public int level
		{
			get { return _level; }
			set
			{
				_level = value;
			}
		}
		#endregion

		#region キャラクター

		public uint CharacterType { get { return info.CharacterType; } }

		CHARACTERINFO CharacterInfo { get { return DB.Instance.CharacterInfo[CharacterType]; } }

		public uint faceImage { get { return CharacterInfo.icon; } }

		public uint bodyImage
		{
			get { return CharacterInfo.full_length_Image; }
		}

		/// <summary>
		/// クローバーカード（マネー）
		/// </summary>
		public bool isClover { get { return info.Role == 0; } }

		public string CharacterName
		{
			get
			{
				// Clover cards take their name from the rarity definition's cloverName instead of
				// the character record.
				if (isClover)
				{
					var name = CardRarity.cloverName;
					return Message.MessageManager.Instance.GetMessage(name);
				}
				else
				{
					var name = CharacterInfo.name;
					return Message.MessageManager.Instance.GetMessage(name);
				}
			}
		}

		/// <summary>
		/// 身体部位の衣装情報
		/// </summary>
		public uint CostumeBodyType { get { return info.CostumeBodyType; } }

		/// <summary>
		/// 髪型衣装情報
		/// </summary>
		public uint CostumeHairType { get { return info.CostumeHairType; } }


		/// <summary>
		/// 衣装のある派生カードか
		/// </summary>
		public bool HasCostume { get { return CostumeBodyType != 0 || CostumeHairType != 0; } }

		/// <summary>
		/// 衣装のアイコン
		/// </summary>
		public uint CostumeIcon
		{
			get
			{
				// Looks up the body costume even when HasCostume is false.
				var body = DB.Instance.CostumeBody[CostumeBodyType];
				return body.iconResource;

			}
		}

		#endregion

		#region 売却価格
		public int coinPrice { get { return info.coinPrice; } }
		public int rareMedalPrice { get { return info.rareMedalPrice; } }
		#endregion

		#region レアリティ

		public int Rarity { get { return info.Rarity; } }
		public int RarityPlus { get { return info.RarityPlus; } }
		private DBaccessor.CARDRARITYDEF CardRarity { get { return DBaccessor.DB.Instance.CardRarityDef[this.Rarity]; } }
		#endregion

		#region 限界突破

		/// <summary>
		/// The getter caps the stored value at the rarity's limit_max, while the setter stores it
		/// raw. A stored 5 with a limit_max of 4 reads as 4. Negative values are not raised.
		/// </summary>
		public int limit_level
		{
			get
			{
				return Math.Min(this._limit_level, this.CardRarity.limit_max);
			}
			set
			{
				this._limit_level = value;
			}
		}

		int _limit_level;

		public int displayLimitLevel
		{
			get
			{
				// When RarityPlus is nonzero and limit_level is not negative, this returns the
				// fixed value 4. For example, RarityPlus 1 with limit_level 2 shows 4.
				if (this.limit_level < 0 || this.info.RarityPlus == 0)
					return this.limit_level;
				else
					return 4;
			}
		}

		/// <summary>
		/// 最大限界突破
		/// </summary>
		public int limitMax
		{
			get
			{
				return this.CardRarity.limit_max;
			}
		}

		/// <summary>
		/// 転生先となるカードID、無い場合は0
		/// </summary>
		public uint nextCardID { get { return this.info.NextCardID; } }

		/// <summary>
		/// Set by the master-record constructor and the data setter, and copied by the copy
		/// constructor. It is not refreshed if info is assigned directly.
		/// </summary>
		uint _prevCardId;

		/// <summary>
		/// 自分が転生先となっているカードID、無い場合は0
		/// </summary>
		public uint prevCardID
		{
			get
			{
				return _prevCardId;
			}
		}

		#endregion

		#region レベル

		/// <summary>
		/// 初期レベル
		/// </summary>
		public int LevelMin { get { return this.info.LevelMin; } }

		/// <summary>
		/// 限界突破による最大レベル
		/// </summary>
		public int LevelMax
		{
			get
			{
				// A negative limit level reports a cap of 0. Otherwise the rarity's limit_level
				// table is indexed by the current limit level, so limit_level 2 reads
				// CardRarity.limit_level[2].
				if (this.limit_level < 0)
					return 0;
				else
				{
					return this.CardRarity.limit_level[this.limit_level];
				}
			}
		}

		/// <summary>
		/// 限界突破できるカードの限界レベル
		/// </summary>
		public int LevelMaxLimit
		{
			get
			{
				// The highest cap for the rarity across all limit levels. InterpolateValue uses it
				// as the top of the stat range.
				return DB.Instance.CardRarityDef.GetLimitLevelMax(this.Rarity);
			}
		}

		/// <summary>
		/// 幸運値の上限
		/// </summary>
		public int LuckMax { get { return this.CardRarity.luck_max; } }

		/// <summary>
		/// 最大レベルか
		/// </summary>
		public bool isLevelMax { get { return this.level == this.LevelMax; } }

		/// <summary>
		/// レベルアップ可能か
		/// </summary>
		public bool canLevelUp { get { return !this.isLevelMax; } }

		/// <summary>
		/// 限界突破の上限に達しているか
		/// </summary>
		public bool isLimitMax { get { return this.limit_level == this.CardRarity.limit_max; } }

		/// <summary>
		/// 限界突破可能か
		/// </summary>
		public bool canLimitUp { get { return !this.isLimitMax && this.isLevelMax; } }

		/// <summary>
		/// 転生可能か（NWで確認）
		/// </summary>
		public bool canRarityUp { get { return this.info.NextCardID != 0 && this.isLimitMax && this.isLevelMax; } }

		/// <summary>
		/// 引数のカードを使用して、幸運値を上げられるか 使用回数も考慮（NWで確認）
		/// </summary>
		/// <param name="card">使用しようとしているカード</param>
		public bool CanLuckUp(Card card, int add = 0)
		{
			// add counts uses already queued, so with luck 3, add 1 and LuckMax 4 the check 4 >= 4
			// refuses. A card can never be used on itself, as matched by id.
			if (this.luck + add >= this.LuckMax || card.id == this.id)
				return false;

			// Accepted when both cards share a master id, or when either card's nextCardID is the
			// other's card_id.
			if (this.card_id == card.card_id || this.nextCardID == card.card_id || this.card_id == card.nextCardID)
			{
				return true;
			}
			else if (card.info.Role == 0)
			{
				// For role-0 cards only the listed card ids qualify. The first group needs equal
				// rarity, and the second also accepts any target whose Rarity is 5.
				if (card.card_id == 30000003 || card.card_id == 20000001 || card.card_id == 30000001)
					return card.Rarity == this.Rarity;
				else if (card.card_id == 40000003 || card.card_id == 40000001)
					return card.Rarity == this.Rarity || 5 == this.Rarity;
			}
			// Role-0 cards outside the listed ids, and unrelated cards, are rejected.
			return false;
		}


		/// <summary>
		/// 引数のカードを使用して、奥義を上げられるか 使用回数も考慮（NWで確認）
		/// </summary>
		/// <param name="card">使用しようとしているカード</param>
		public bool CanExtraAttackUp(Card card, int add = 0)
		{
			// Each skill[0] access builds a new Skill. The check refuses when the extra attack
			// would reach its maximum after add pending uses, when the card is the same owned
			// card, or when the slot has skill id 0.
			if (this.skill[0].skillLevel + add >= this.skill[0].skillLevelMax ||
				card.id == this.id ||
				this.skill[0].skillId == 0)
				return false;

			if (this.card_id == card.card_id || this.nextCardID == card.card_id || this.card_id == card.nextCardID)
			{
				return true;
			}
			else if (card.info.Role == 0)
			{
				// Same shape as CanLuckUp, but with a different set of role-0 card ids.
				if (card.card_id == 30000003 || card.card_id == 30000002)
					return card.Rarity == this.Rarity;
				else if (card.card_id == 40000003 || card.card_id == 40000002)
					return card.Rarity == this.Rarity || 5 == this.Rarity;
			}
			return false;
		}

		#endregion

		#region ユニット

		/// <summary>
		/// ユニットに含まれているか
		/// </summary>
		public bool isUnit
		{
			get
			{
				// Membership is checked by owned id in every deck in deckList, then in
				// arrangedDeck if one exists.
				for (int i = 0; i < PlayerStatus.current.deckList.Count; i++)
				{
					Deck deck = PlayerStatus.current.deckList[i];
					Team team;
					if (deck.ExistsCard(this.id, out team))
					{
						return true;
					}
				}

				if (PlayerStatus.current.arrangedDeck != null)
				{
					var arrangedDeck = PlayerStatus.current.arrangedDeck;
					Team arrangedTeam;
					if (arrangedDeck.ExistsCard(this.id, out arrangedTeam))
					{
						return true;
					}
				}

				return false;
			}
		}

		#endregion

		#region お気に入り

		/// <summary>
		/// お気に入りかどうか
		/// </summary>
		public bool isFavorite
		{
			get
			{
				// Compares favoriteCard's current Value with this instance using ==.
				return PlayerStatus.current.favoriteCard.Value == this;
			}
		}
		#endregion

		/// <summary>
		/// 売却可能かどうか
		/// </summary>
		public bool canSale { get { return !isLock && !isUnit && !isFavorite; } }

		/// <summary>
		/// ぺにかど
		/// </summary>
		public bool isPenny
		{
			get
			{
				// Requires Rarity 3 or lower, an exp of exactly 0 and canSale. Because the data
				// setter adds ExpMin, exp can only be 0 when the level's minimum and the server
				// exp are both 0.
				return this.Rarity <= 3 && this.exp == 0 && canSale;
			}
		}

		#region 経験値
		/// <summary>
		/// Found by the card's experience table id and current level. Each experience property
		/// below repeats this lookup.
		/// </summary>
		CARDEXPTABLE ExpTable { get { return DB.Instance.CardExpTable.Find(this.info.ExpTableId, level); } }

		/// <summary>
		/// 次のレベルまでの必要熟練度
		/// </summary>
		public int NextExp { get { return this.ExpTable.NextExp; } }

		/// <summary>
		/// このレベルに到達する（レベル最大なら最大レベルまでに必要な）経験値
		/// </summary>
		public int SumExp { get { return ExpTable.SumExp; } }

		/// <summary>
		/// このレベルに到達する（レベル最大なら最大レベルまでに必要な）残りの経験値
		/// </summary>
        public int RemainExp { get { return Mathf.Max(SumExp - exp, 0); } }    

		/// <summary>
		/// 現在のレベルの最低熟練度
		/// </summary>
		public int ExpMin { get { return this.ExpTable.ExpMin(); } }

		/// <summary>
		/// 次のレベルまでの経験値比率 [0~1)
		/// </summary>
		public float NextExpRatio { get { return this.isLevelMax ? 1 : this.ExpTable.ExpRatio(this.exp); } }

		#endregion

		#region レベルアップ

		/// <summary>
		/// アイテムを経験値に変換して加算（ボーナス加算）
		/// </summary>
		public float ConvertToExp(params Item[] item)
		{
			// Sums value × step × expBonus for each item as a float. An empty argument list gives
			// 0.
			return item.Sum(a => a.value * a.step * a.expBonus(this));
        }

		/// <summary>
		/// 経験値から現在のレベルを返す
		/// </summary>
		int ExpToLevel(int exp)
		{
			// The level found for exp is bounded by LevelMax, so excess experience does not push
			// the level past the current cap.
			return DB.Instance.CardExpTable.FindForExp(this.info.ExpTableId, exp, this.LevelMax).Level;
		}

		/// <summary>
		/// 経験値を加算し、レベルを更新する
		/// </summary>
		/// <param name="plusExp">加算する経験値</param>
		public void AddExp(float plusExp)
		{
			// The float is truncated toward zero when added. level is then recomputed from the new
			// total, so level always follows exp.
			this.exp = (int)(this.exp + plusExp);
			this.level = this.ExpToLevel(this.exp);
		}


		#endregion

		#region パラメータ

		public int TotalPower
		{
			// Block is not included in the total.
			get { return HP + Attack + Defence + Reload + Critical; }
		}

		public int HP
		{
			get { return this.InterpolateValue(this.info.HPMin, this.info.HPMax); }
		}

		public int Attack
		{
			get { return this.InterpolateValue(this.info.AttackMin, this.info.AttackMax); }
		}

		public int Defence
		{
			get { return this.InterpolateValue(this.info.DefenceMin, this.info.DefenceMax); }
		}

		public int Reload
		{
			get { return this.InterpolateValue(this.info.ReloadMin, this.info.ReloadMax); }
		}

		public int Critical
		{
			get { return this.InterpolateValue(this.info.CriticalMin, this.info.CriticalMax); }
		}

		public int Block
		{
			get { return this.InterpolateValue(this.info.BlockMin, this.info.BlockMax); }
		}

		public int GetResistBadStatus(uint badStatusIndex)
		{
			// Each bad-status entry supplies its own min and max, which are interpolated like the
			// other stats.
			var resist = this.info.ResistBadEffect[badStatusIndex];
			return this.InterpolateValue(resist.min, resist.max);
		}


		/// <summary>
		/// レベルmin~maxの中で線形補間した値を得る。
		/// </summary>
		private int InterpolateValue(int min, int max)
		{
			int range = max - min;
			// The fraction runs from LevelMin up to LevelMaxLimit, not up to the current LevelMax,
			// so a card at its present cap below the rarity's top cap stays short of the max stat.
			// Because this is float division, an equal LevelMin and LevelMaxLimit gives a
			// non-finite t rather than an exception.
			float t = (float)(this.level - this.LevelMin) / (float)(this.LevelMaxLimit - this.LevelMin);

			// With min 100, max 300, LevelMin 1, LevelMaxLimit 81 and level 41, t is 0.5 and the
			// result is 200. The product is truncated before min is added.
			int result = (int)(range * t) + min;

			return result;
		}

		#endregion

		#region 進化用
		public CARDEVOLUTION CardEvolution(bool limit_up)
		{
			// With limit_up true, the evolution entry is chosen by the current limit level;
			// otherwise by the rarity's limit_max.
			var level = limit_up ? this.limit_level : this.CardRarity.limit_max;

			var id = this.info.evolutionItem[level];
			return DB.Instance.CardEvolution[id];
		}
		#endregion

		#region ソート用

		/// <summary>
		/// ロック中の場合は1を返す（ソート用）
		/// </summary>
		private int intLock { get { return this.isLock ? 1 : 0; } }
		/// <summary>
		/// ユニット中の場合は1を返す（ソート用）
		/// </summary>
		private int intUnit { get { return this.isUnit ? 1 : 0; } }

		#endregion

		#region カードスキル

		/// <summary>
		/// Rebuilt by the constructors and the data setter. It holds only a back-reference to this
		/// card.
		/// </summary>
		public SkillArray skill;

		public class SkillArray : System.Collections.IEnumerable
		{

			public SkillArray(Card card)
			{
				this.card = card;
			}

			Card card;

			/// <summary>
			/// Builds a new Skill on each access, so nothing is cached. Level changes go straight
			/// into card.skill_level.
			/// </summary>
			public Skill this[int index]
			{
				get
				{
					//max count = 6
					return new Skill(card, index);
				}
			}

			/// <summary>
			/// Converts the title enum to its integer slot index.
			/// </summary>
			public Skill this[CARDSKILLTITLEDEF.Defs type]
			{
				get
				{
					return this[(int)type];
				}
			}

			public Skill[] GetActiveSkill()
			{
				// Enumerable.Range(1, 2) yields indices 1 and 2. Only the slots whose skillDef
				// entry is nonzero are returned.
				return Enumerable.Range(1, 2)
					.Where(a => card.info.skillDef[a] != 0)
					.Select(a => this[a])
					.ToArray();
			}

			public int Length
			{
				get
				{
					//get max count
					return card.info.skillDef.Length + card.info.passive.Length;
				}
			}

			public System.Collections.IEnumerator GetEnumerator()
			{
				for (int i = 0; i < this.Length; ++i)
				{
					yield return this[i];
				}
			}

			/// <summary>
			/// Values are cast from BATTLEACTIONPARAM.category in Skill.skillCategory.
			/// </summary>
			public enum SkillCategory
			{
				Nil,     //NOT SETTING
				Passive, //Passive 
				Active,  //Active
				Extra   //other
			}
		}



		/// <summary>
		/// カードスキル詳細
		/// </summary>
		public class Skill
		{
			/// <summary>
			/// card, index, skill, skillTitle and levelUpName are public fields and can be
			/// reassigned by callers.
			/// </summary>
			public Card card;
			public int index;
			public BATTLEACTIONPARAM skill;
			CARDSKILLDEF skillDef;

			public string skillTitle;

			public string levelUpName;

			/// <summary>
			/// Indices 0 to 2 read info.skillDef and 3 to 5 read info.passive[index - 3]. Any
			/// higher index returns early, leaving skill, skillDef and the titles unset.
			/// </summary>
			public Skill(Card card, int index)
			{
				this.card = card;
				this.index = index;

				//受動、能動の定義はそれぞれ1つになる前提の設計なので、受動は3、能動は2
				if (index < 3) //active & extra
				{
					skillDef = DB.Instance.CardSkillDef[card.info.skillDef[index]];
				}
				else if (index - 3 < 3) //passive
				{
					skillDef = DB.Instance.CardSkillDef[card.info.passive[index - 3].skillSet];
				}
				else //not valid
				{
					return;
				}

				var skillLevel = this.skillLevel;
				// The card's level for the slot picks the row: level 3 uses skillDef.skill[2].
				var skillId = skillDef.skill[skillLevel - 1];

				skill = DB.Instance.BattleActionParam[skillId];

				// The title and level-up name depend only on the slot index, not on the skill.
				this.skillTitle = Message.MessageManager.Instance.GetMessage(
					DB.Instance.CardSkillTitleDef.get_title(index)
				);

				this.levelUpName = Message.MessageManager.Instance.GetMessage(
					DB.Instance.CardSkillTitleDef.get_levelup(index)
				);
			}

			public override string ToString()
			{
				return string.Format(
					"Card.Skill[{0}, {1}, Lv{2}/{3}, {4}, {5}, {6}({7}), BattleSkillDef={8}({9})]",
					index,
					skillId,
					skillLevel,
					skillLevelMax,
					skillTitle,
					skillName,
					skillCategory,
					(int)skillCategory,
					skillType,
					BattleSkillDef.uid
				);
			}

			public uint skillId { get { return this.skill.uid; } }

			/// <summary>
			/// 分類
			/// </summary>
			public SkillArray.SkillCategory skillCategory { get { return (SkillArray.SkillCategory)skill.category; } }

			/// <summary>
			/// アイコンID
			/// </summary>
			public uint skillIcon { get { return this.skill.skill_icon; } }

			/// <summary>
			/// 技の種類ID（システムデプのスキルID）
			/// </summary>
			public uint skillType { get { return this.skill.battle_skill_def; } }

			/// <summary>
			/// スキル種別
			/// </summary>
			BATTLESKILLDEF BattleSkillDef { get { return DB.Instance.BattleSkillDef[this.skill.battle_skill_def]; } }

			/// <summary>
			/// スキルレベル表示用の絵
			/// </summary>
			public uint largeIcon { get { return BattleSkillDef.battle_skill_icon; } }

			/// <summary>
			/// スキル名
			/// </summary>
			public string skillName
			{
				get
				{
					// An id of 0 gives null rather than a message lookup. skillFlavor below
					// follows the same rule.
					return this.skill.skill_name == 0 ? null : Message.MessageManager.Instance.GetMessage(this.skill.skill_name);
				}
			}

			/// <summary>
			/// スキル説明
			/// </summary>
			public string skillFlavor
			{
				get
				{
					return this.skill.skill_flavor == 0 ? null : Message.MessageManager.Instance.GetMessage(this.skill.skill_flavor);
				}
			}

			/// <summary>
			/// スキルレベル
			/// </summary>
			public int skillLevel
			{
				get
				{
					// Reads and writes the card's shared array. Setting it does not change this
					// Skill's skill row, which was chosen at construction.
					return this.card.skill_level[this.index];
				}
				set
				{
					this.card.skill_level[this.index] = value;
				}
			}


			/// <summary>
			/// スキルレベルMAX
			/// </summary>
			public int skillLevelMax
			{
				get
				{
					// Slot 0 and slots 1 to 2 read their caps from separate CommonKeyValue
					// entries. Passive slots are capped at 1.
					if (isExtraSkill)
					{
						return DB.Instance.CommonKeyValue.IntValue(24002);
					}
					if (isActiveSkill)
					{
						return DB.Instance.CommonKeyValue.IntValue(24001);
					}
					return 1;
				}
			}

			/// <summary>
			/// 奥義かどうか
			/// </summary>
			public bool isExtraSkill { get { return this.index == 0; } }

			/// <summary>
			/// 能動スキルかどうか
			/// </summary>
			public bool isActiveSkill { get { return this.index >= 1 && this.index < 3; } }

			/// <summary>
			/// 奥義OR能動スキル（レベルアップ対象）
			/// </summary>
			public bool isActiveOrExtraSkill { get { return this.isExtraSkill || this.isActiveSkill; } }

		}

		#endregion

	}

}
