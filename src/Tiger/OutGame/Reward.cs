/*
 * Represents one reward as an item group, a value within that group and a count. It resolves the
 * icon resource, name and detail text once, at construction, from the DB tables and
 * MessageManager. The static lookups switch on the item group, and each group reads its own table.
 * Combine merges the counts of rewards that have the same group and value.
 */
using DBaccessor;
using Caltenex.WebNetwork;
using Message;

namespace Tiger.OutGame
{
	public class Reward
	{
		private uint _group;
		private uint _value;
		private int _num;

		private uint _iconResId;
		private string _name;
		private string _detail;

		public Reward(uint uid)
		{
			// Reads the RewardInfo row for uid before checking whether uid is 0.
			var rewardInfo = DB.Instance.RewardInfo[uid];

			_group = rewardInfo.Group;
			_value = rewardInfo.Value;
			_num = rewardInfo.Num;


			// A uid of 0 skips GetData, leaving the icon at 0 and the name and detail null.
			if (uid != 0u)
			{
				GetData();
			}
		}

		public Reward(NwoContent data) : this((uint)data.group, data.id, data.num)
		{

		}

		/// <summary>
		/// GetData runs on every call, so display data always reflects the given group and value.
		/// </summary>
		public Reward(uint group, uint value, int num = 0)
		{
			_group = group;
			_value = value;
			_num = num;
			GetData();
		}

		public uint Group
		{
			get { return _group; }
		}

		public uint Value
		{
			get { return _value; }
		}

		public int Num
		{
			get { return _num; }
		}

		public uint IconResId
		{
			get { return _iconResId; }
		}

		public string Name
		{
			get { return _name; }
		}

		public string Detail
		{
			get { return _detail; }
		}

		public bool IsValid
		{
			get
			{
				switch (_group)
				{
					// UNKNOWN is never valid; EXP is valid only for its POPULAR or EXP values; any
					// other group needs a non-zero value.
					case ITEMGROUP.Defs.UNKNOWN:
						return false;
					case ITEMGROUP.Defs.EXP:
						return _value == EXPINFO.Defs.POPULAR || _value == EXPINFO.Defs.EXP;
					default:
						return !(_value == 0u);
				}
			}
		}

		public string DisplayString
		{
			get
			{
				// Formats message 12963 with Name and Num.
				return MessageManager.Instance.GetMessage(12963u, Name, Num);
			}
		}

		private void GetData()
		{
			_iconResId = GetIconResId(Group, Value);
			_name = GetName(Group, Value);
			_detail = GetDetailText(Group, Value);
		}

		public Item ToItem()
		{
			return new Item(Group, Value, Num);
		}

		public bool IsSame(Reward other)
		{
			// Only group and value are compared; counts are ignored, so (ITEM, 5, 1) and (ITEM, 5,
			// 9) count as the same reward.
			return _group == other.Group && _value == other.Value;
		}

		// itemgroup, rewaaradInfo.csvの第二引数.
		public static uint GetIconResId(uint itemGroup, uint rewardInfoValue)
		{
			switch (itemGroup)
			{
				case ITEMGROUP.Defs.ITEM:
					return DB.Instance.ItemInfo.icon(rewardInfoValue);
				case ITEMGROUP.Defs.CARD:
					return DB.Instance.CardInfo.CardIconId(rewardInfoValue);
				case ITEMGROUP.Defs.TANK:
					// NOTE: 現在は100番台しか存在しないので、フラットでいい
					return DB.Instance.TankInfo.TankGraphicId(rewardInfoValue);
				case ITEMGROUP.Defs.CHAR_EPISODE:
				case ITEMGROUP.Defs.GOLD:
				case ITEMGROUP.Defs.MATERIAL:
					// These groups share a single group-wide icon, whatever the value is.
					return DB.Instance.ItemGroup.icon(itemGroup);
				case ITEMGROUP.Defs.CHAR_COSTUME_HAIR:
					return DB.Instance.CostumeHair.iconResource(rewardInfoValue);
				case ITEMGROUP.Defs.CHAR_COSTUME_BODY:
					return DB.Instance.CostumeBody.iconResource(rewardInfoValue);
				case ITEMGROUP.Defs.EXP:
					// EXP uses the group's secondary icon for POPULAR and its main icon otherwise.
					return rewardInfoValue == EXPINFO.Defs.POPULAR ? DB.Instance.ItemGroup.icon_sub(itemGroup) : DB.Instance.ItemGroup.icon(itemGroup);
				case ITEMGROUP.Defs.REGAME:
					return DB.Instance.ItemGroup.icon(itemGroup);
				default:
					return 0u;
			}
		}

		public static string GetName(uint itemGroup, uint rewardInfoValue)
		{
			uint resourceId = 0u;

			switch (itemGroup)
			{
				case ITEMGROUP.Defs.ITEM:
					resourceId = DB.Instance.ItemInfo.name(rewardInfoValue);
					return MessageManager.Instance.GetMessage(resourceId);
				case ITEMGROUP.Defs.EXP:
					resourceId = rewardInfoValue == EXPINFO.Defs.POPULAR ? 9763u : 9764u;
					return MessageManager.Instance.GetMessage(resourceId);
				case ITEMGROUP.Defs.CARD:
					var card = new Card(rewardInfoValue);
					return card.CardName;
				case ITEMGROUP.Defs.TANK:
					resourceId = DB.Instance.TankInfo.TankShortName(rewardInfoValue);
					return MessageManager.Instance.GetMessage(resourceId);
				case ITEMGROUP.Defs.CHAR_EPISODE:
					resourceId = DB.Instance.TalkInfo.EpTitle(rewardInfoValue);
					return MessageManager.Instance.GetMessage(resourceId);
				case ITEMGROUP.Defs.CHAR_COSTUME_HAIR:
					var charUidHair = DB.Instance.CostumeHair.charaUid(rewardInfoValue);
					var associatdeCharaNameHair = MessageManager.Instance.GetMessage(DB.Instance.CharacterInfo.name(charUidHair));
					var costumeNameHair = MessageManager.Instance.GetMessage(DB.Instance.CostumeHair.name(rewardInfoValue));
					// A costume name is message 13077 filled with the owning character's name and
					// the costume's name.
					return MessageManager.Instance.GetMessage(13077u, associatdeCharaNameHair, costumeNameHair);
				case ITEMGROUP.Defs.CHAR_COSTUME_BODY:
					var charUidBody = DB.Instance.CostumeBody.charaUid(rewardInfoValue);
					var associatdeCharaNameBody = MessageManager.Instance.GetMessage(DB.Instance.CharacterInfo.name(charUidBody));
					var costumeNameBody = MessageManager.Instance.GetMessage(DB.Instance.CostumeBody.name(rewardInfoValue));
					return MessageManager.Instance.GetMessage(13077u, associatdeCharaNameBody, costumeNameBody);
				case ITEMGROUP.Defs.GOLD:
				case ITEMGROUP.Defs.MATERIAL:
				case ITEMGROUP.Defs.REGAME:
					resourceId = DB.Instance.ItemGroup.name(itemGroup);
					return MessageManager.Instance.GetMessage(resourceId);
				default:
					// Groups without a case here get the literal text "Error".
					return "Error";
			}
		}

		public static string GetDetailText(uint itemGroup, uint rewardInfoValue)
		{
			uint resourceId = 0u;

			switch (itemGroup)
			{
				case ITEMGROUP.Defs.UNKNOWN:
					return string.Empty;
				case ITEMGROUP.Defs.ITEM:
					resourceId = DB.Instance.ItemInfo.detail_text(rewardInfoValue);
					return MessageManager.Instance.GetMessage(resourceId);
				case ITEMGROUP.Defs.EXP:
					// The EXP detail comes from the group row, so every EXP value gets the same
					// text.
					resourceId = DB.Instance.ItemGroup.DetailText(itemGroup);
					return MessageManager.Instance.GetMessage(resourceId);
				case ITEMGROUP.Defs.CARD:
				case ITEMGROUP.Defs.TANK:
				case ITEMGROUP.Defs.CHAR_EPISODE:
				case ITEMGROUP.Defs.CHAR_COSTUME_HAIR:
				case ITEMGROUP.Defs.CHAR_COSTUME_BODY:
					return string.Empty;
			}

			return string.Empty;
		}

		public static Reward Combine(Reward target, Reward[] others)
		{
			if (target == null)
			{
				return null;
			}

			// The target's own Num is not counted unless the target also appears in others; for
			// target (ITEM, 5, 2) and others [(ITEM, 5, 3), (ITEM, 5, 4), (GOLD, 1, 9)] the result
			// is (ITEM, 5, 7).
			var num = 0;

			// A null or empty others array gives a reward with count 0.
			if (!others.IsNullOrEmpty())
			{
				for (var i = 0; i < others.Length; i++)
				{
					var other = others[i];
					if (other == null || !other.IsSame(target))
					{
						continue;
					}

					num += other.Num;
				}
			}

			return new Reward(target.Group, target.Value, num);
		}

		public override string ToString()
		{
			return string.Format("Reward: {0}, {1}, {2}", _group, _value, _num);
		}
	}
}
