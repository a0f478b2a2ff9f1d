// Stand-in for the game server's record of what a player owns (cards, tanks, characters, items,
// decks, cash points, titles, album, costumes, talks) and its profile, with the grants and spends
// the actions make: each change is kept in the user and written into the call's response sections
// in the shapes the game's Api* classes read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		public int level = 1;
		public int exp;
		// Stamina as it was at last_update_at; it recovers one point per CommonKeyValue 5000 seconds.
		public int stamina;
		public long last_update_at;
		public string comment = "";
		public int user_birthday;
		public uint degree_id;
		public int friend_coin;
		public int max_card_available;
		public int max_tank_available;
		public long fav_card_id;
		public NwoCashpoint cash_point = new NwoCashpoint();
		public NwoConfiguration configuration;

		public List<NwoCard> cards = new List<NwoCard>();
		public List<NwoTank> tanks = new List<NwoTank>();
		public List<NwoCharacter> characters = new List<NwoCharacter>();
		public List<NwoItem> items = new List<NwoItem>();
		public List<NwoDeck> decks = new List<NwoDeck>();
		public List<uint> degrees = new List<uint>();
		public List<NwoAlbum> albums = new List<NwoAlbum>();
		public List<NwoCostumeInfo> costumes = new List<NwoCostumeInfo>();
		public List<NwoTalkinfo> talk_info = new List<NwoTalkinfo>();

		// Content groups (ITEMGROUP, the groups of NwoContent).
		public const int Item = 1, CashPoint = 2, Card = 3, Tank = 4, Scenario = 5, CostumeHair = 6, CostumeBody = 7, CardSpace = 8, TankSpace = 9;

		// The result a request gets when the stock is short.
		public const int Short = 1;

		public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

		// A new user's stock: Data/StartStock.txt's contents, five decks with the first tank and
		// cards in the first team, the first title, and the starting level's stamina.
		public void Start()
		{
			max_card_available = MasterData.Key(4000);
			max_tank_available = MasterData.Key(11000);
			foreach (var row in MasterData.Rows("StartStock"))
			{
				Grant(int.Parse(row["group"]), uint.Parse(row["id"]), int.Parse(row["num"]), null);
			}
			for (int d = 1; d <= 5; d++)
			{
				var teams = Enumerable.Range(1, 5).Select(t => new NwoTeam { team_id = t, members = new long[6] }).ToArray();
				if (d == 1)
				{
					teams[0].tank_id = tanks.Select(t => t.id).FirstOrDefault();
					cards.Take(6).Select(c => c.id).ToArray().CopyTo(teams[0].members, 0);
				}
				decks.Add(new NwoDeck { deck_id = d, team_list = teams });
			}
			degree_id = MasterData.Rows("DegreeInfo").Select(r => uint.Parse(r["uid"])).FirstOrDefault();
			if (degree_id != 0) degrees.Add(degree_id);
			fav_card_id = cards.Select(c => c.id).FirstOrDefault();
			stamina = StaminaMax();
			last_update_at = Now;
		}

		public int StaminaMax()
		{
			return (int)MasterData.Number("PlayerExpTable", (uint)level, "Stamina");
		}

		// The exp into the level (past the level's SumExp), which the game reads against its NextExp.
		public int LevelExp()
		{
			return exp - (int)MasterData.Number("PlayerExpTable", (uint)level, "SumExp");
		}

		// Stamina now: what it was, plus what recovered since, up to the maximum (never taken above it).
		public int StaminaNow()
		{
			int max = StaminaMax();
			if (stamina >= max) return stamina;
			long interval = Math.Max(1, MasterData.Key(5000));
			return (int)Math.Min(max, stamina + (Now - last_update_at) / interval);
		}

		public void SetStamina(int value)
		{
			stamina = value;
			last_update_at = Now;
		}

		public int Count(int group, uint id)
		{
			switch (group)
			{
				case Item: return items.Where(i => i.item_id == id).Sum(i => i.value);
				case CashPoint: return cash_point.free_cash_point + cash_point.paid_cash_point;
				case Card: return cards.Count(c => c.card_id == id);
				case Tank: return tanks.Count(t => t.tank_id == id);
				default: return 0;
			}
		}

		// Takes num items or cash points (free ones first); refused, with nothing taken, when short.
		public void Spend(int group, uint id, int num, Call call = null)
		{
			if (num < 0 || Count(group, id) < num) throw new Refused(Short, 0, "not enough " + group + "/" + id);
			if (num == 0) return;
			switch (group)
			{
				case Item:
					NwoItem item = items.First(i => i.item_id == id);
					item.value -= num;
					NoteItem(item, call);
					break;
				case CashPoint:
					int free = Math.Min(num, cash_point.free_cash_point);
					cash_point.free_cash_point -= free;
					cash_point.paid_cash_point -= num - free;
					call?.Put("update", "cash_point", cash_point);
					break;
				default:
					throw new Refused(Short, 0, "group " + group + " is not spent");
			}
		}

		public void Grant(NwoContent content, Call call)
		{
			Grant(content.group, content.id, content.num, call);
		}

		// Adds num of a content to the stock: items and cash points (free) add up and go to
		// update.item_list / update.cash_point, each card, tank and costume is a new thing in
		// insert.card_list / tank_list / costume_list (a card's character comes with it), and a
		// scenario is a talk (insert.talk_info_list). call may be null where no answer carries the change.
		public void Grant(int group, uint id, int num, Call call)
		{
			switch (group)
			{
				case Item:
					NwoItem item = items.FirstOrDefault(i => i.item_id == id);
					if (item == null)
					{
						item = new NwoItem { item_id = id };
						items.Add(item);
					}
					item.value += num;
					NoteItem(item, call);
					break;
				case CashPoint:
					cash_point.free_cash_point += num;
					call?.Put("update", "cash_point", cash_point);
					break;
				case Card:
					for (int i = 0; i < num; i++) GrantCard(id, call);
					break;
				case Tank:
					for (int i = 0; i < num; i++) GrantTank(id, call);
					break;
				case CostumeHair:
				case CostumeBody:
					int type = MasterData.Key(group == CostumeHair ? 6000u : 6001u);
					if (!costumes.Any(c => c.costume_uid == id && c.costume_type == type))
					{
						var costume = new NwoCostumeInfo { costume_uid = (int)id, costume_type = type, isNew = true };
						costumes.Add(costume);
						call?.Append("insert", "costume_list", costume);
					}
					break;
				case Scenario:
					if (!talk_info.Any(t => t.talk_id == id))
					{
						var talk = new NwoTalkinfo { talk_id = id, is_new = true };
						talk_info.Add(talk);
						call?.Append("insert", "talk_info_list", talk);
					}
					break;
				case CardSpace:
					max_card_available += num;
					break;
				case TankSpace:
					max_tank_available += num;
					break;
				default:
					throw new ArgumentException("no content group " + group);
			}
		}

		public NwoCard GrantCard(uint cardId, Call call)
		{
			var card = new NwoCard { id = NextId(), card_id = cardId, level = Math.Max(1, (int)MasterData.Number("CardInfo", cardId, "LevelMin")), is_new = true,
				extra_attack_level = 1, skill_1_level = 1, skill_2_level = 1, skill_3_level = 1, skill_4_level = 1, skill_5_level = 1 };
			cards.Add(card);
			call?.Append("insert", "card_list", card);
			if (!albums.Any(a => a.card_id == cardId)) albums.Add(new NwoAlbum { card_id = cardId, isNew = true });
			GrantCharacter((uint)MasterData.Number("CardInfo", cardId, "CharacterType"), call);
			return card;
		}

		public NwoTank GrantTank(uint tankId, Call call)
		{
			var tank = new NwoTank { id = NextId(), tank_id = tankId, level = 1, isNew = true };
			tanks.Add(tank);
			call?.Append("insert", "tank_list", tank);
			return tank;
		}

		// A character joins once, in its default costume, which the user then holds.
		public void GrantCharacter(uint characterId, Call call)
		{
			if (characterId == 0 || characters.Any(c => c.character_id == characterId)) return;
			var character = new NwoCharacter
			{
				character_id = characterId,
				rank = 1,
				costume_hair_uid = (int)MasterData.Number("CharacterInfo", characterId, "default_costume_hair"),
				costume_body_uid = (int)MasterData.Number("CharacterInfo", characterId, "default_costume_body"),
				is_new = true,
			};
			characters.Add(character);
			call?.Append("insert", "character_list", character);
			// The user holds the costumes it wears (the costume room lists held ones only).
			Grant(CostumeHair, (uint)character.costume_hair_uid, 1, call);
			Grant(CostumeBody, (uint)character.costume_body_uid, 1, call);
		}

		// A title won: kept once, and told in insert.degree_list.
		public void GrantTitle(uint id, Call call)
		{
			if (degrees.Contains(id)) return;
			degrees.Add(id);
			call?.Append("insert", "degree_list", id);
		}

		// The item's new count in update.item_list, once a call.
		static void NoteItem(NwoItem item, Call call)
		{
			call?.Append("update", "item_list", item, n => (uint)n["item_id"] == item.item_id);
		}

		// All decks' teams, as user/information's team_list gives them (five a deck, in deck order).
		public List<NwoTeam> Teams()
		{
			return decks.OrderBy(d => d.deck_id).SelectMany(d => d.team_list).ToList();
		}
	}
}
