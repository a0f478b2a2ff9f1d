// Stands in for the game server's card/* actions (and user/changefavcard): lock and new flags,
// selling, and the growth of a card with items or material cards.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	static class CardApi
	{
		// A cell of a master table's row by uid, or "" when the row or column is not there.
		internal static string Cell(string table, uint uid, string column)
		{
			var row = MasterData.Rows(table).FirstOrDefault(r => r["uid"] == uid.ToString());
			return row != null && row.TryGetValue(column, out string v) ? v : "";
		}

		internal static int Int(string table, uint uid, string column)
		{
			int.TryParse(Cell(table, uid, column), out int v);
			return v;
		}

		static NwoCard Owned(User user, long id)
		{
			return user.card_list.FirstOrDefault(c => c.id == id) ?? throw new Refused(1, 0, "no such card");
		}

		// Items taken for growth, refused when the user has fewer than asked.
		static int SpendItems(User user, NwoItem[] items, Changes changes)
		{
			int value = 0;
			foreach (NwoItem item in items ?? new NwoItem[0])
			{
				Stock.Spend(user, Stock.Item, item.item_id, item.value, changes, 2);
				value += Int("ItemInfo", item.item_id, "value") * item.value;
			}
			return value;
		}

		// The level that exp reaches (CardExpTable: the first row past it, as the game reads it).
		static int LevelOf(int exp)
		{
			var rows = MasterData.Rows("CardExpTable");
			var row = rows.FirstOrDefault(r => int.Parse(r["SumExp"]) > exp) ?? rows.Last();
			return int.Parse(row["Level"]);
		}

		static void Updated(Call call, NwoCard card, Changes changes)
		{
			call.Put("update", "card_list", new List<NwoCard> { card });
			if (changes.items.Count > 0) call.Put("update", "item_list", changes.items.Distinct().ToList());
		}

		[Route("card/setstate")]
		static void SetState(Call call)
		{
			var changed = new List<NwoCard>();
			foreach (NwoCardflag flag in call.Get<NwoCardflag[]>("flag_list") ?? new NwoCardflag[0])
			{
				NwoCard card = Owned(call.User, flag.id);
				card.is_lock = flag.isLock;
				card.is_new = flag.isNew;
				changed.Add(card);
			}
			call.Put("update", "card_list", changed);
		}

		// Locked, favourite and deck cards are not sold; the rest give their coin and medal prices.
		[Route("card/sell")]
		static void Sell(Call call)
		{
			User user = call.User;
			var ids = call.Get<long[]>("card_ids") ?? new long[0];
			var changes = new Changes();
			foreach (long id in ids)
			{
				NwoCard card = Owned(user, id);
				if (card.is_lock || card.id == user.fav_card_id || user.deck_list.Any(d => d.team_list.Any(t => t.members.Contains(id)))) throw new Refused(2, 0, "card in use");
				Stock.Grant(user, Stock.Item, 10000, Int("CardInfo", card.card_id, "coinPrice"), changes);
				Stock.Grant(user, Stock.Item, 13000, Int("CardInfo", card.card_id, "rareMedalPrice"), changes);
				user.card_list.Remove(card);
			}
			call.Put("update", "item_list", changes.items.Distinct().ToList());
			call.Put("delete", "card_ids", ids);
		}

		[Route("card/enhance")]
		static void Enhance(Call call)
		{
			NwoCard card = Owned(call.User, call.Get<long>("card_id"));
			var changes = new Changes();
			card.exp += SpendItems(call.User, call.Get<NwoItem[]>("item_list"), changes);
			int level = card.level;
			card.level = System.Math.Max(card.level, LevelOf(card.exp));
			call.Put("replace", "enhance_result", card.level > level ? 1 : 0);
			Updated(call, card, changes);
		}

		// Each item set raises the skill one level.
		[Route("card/skillenhance")]
		static void SkillEnhance(Call call)
		{
			NwoCard card = Owned(call.User, call.Get<long>("card_id"));
			var changes = new Changes();
			SpendItems(call.User, call.Get<NwoItem[]>("item_list"), changes);
			switch (call.Get<int>("skill_index"))
			{
				case 0: card.skill_1_level++; break;
				case 1: card.skill_2_level++; break;
				case 2: card.skill_3_level++; break;
				case 3: card.skill_4_level++; break;
				default: card.skill_5_level++; break;
			}
			call.Put("insert", "result_code", 0);
			Updated(call, card, changes);
		}

		[Route("card/breakthroughlimit")]
		static void BreakthroughLimit(Call call)
		{
			NwoCard card = Owned(call.User, call.Get<long>("card_id"));
			card.limit_break_level++;
			Updated(call, card, new Changes());
		}

		// The card becomes its next card (CardInfo.NextCardID) at level 1, with the costumes it wears.
		[Route("card/evolve")]
		static void Evolve(Call call)
		{
			User user = call.User;
			NwoCard card = Owned(user, call.Get<long>("card_id"));
			uint next = (uint)Int("CardInfo", card.card_id, "NextCardID");
			if (next == 0) throw new Refused(2, 0, "no next card");
			card.card_id = next;
			card.level = 1;
			card.exp = 0;
			card.limit_break_level = 0;
			var changes = new Changes();
			Stock.Grant(user, Stock.Hair, (uint)Int("CardInfo", next, "CostumeHairType"), 1, changes);
			Stock.Grant(user, Stock.Body, (uint)Int("CardInfo", next, "CostumeBodyType"), 1, changes);
			changes.costumes.RemoveAll(c => c.costume_uid == 0);
			if (!user.album_list.Any(a => a.card_id == next)) user.album_list.Add(new NwoAlbum { card_id = next, isNew = true });
			if (changes.costumes.Count > 0) call.Put("insert", "costume_list", changes.costumes);
			Updated(call, card, changes);
		}

		// Material cards raise luck (and the extra attack when they are the same card) and go.
		[Route("card/reinforcement")]
		static void Reinforcement(Call call)
		{
			User user = call.User;
			NwoCard card = Owned(user, call.Get<long>("card_id"));
			var ids = call.Get<long[]>("material_card_ids") ?? new long[0];
			var changes = new Changes();
			foreach (long id in ids)
			{
				NwoCard material = Owned(user, id);
				if (material.is_lock || material.id == card.id) throw new Refused(2, 0, "card in use");
				if (material.card_id == card.card_id) card.extra_attack_level++;
				card.luck_level++;
				Stock.Spend(user, Stock.Item, 10000, Int("CardInfo", material.card_id, "luckEnhancePrice"), changes, 3);
				user.card_list.Remove(material);
			}
			Updated(call, card, changes);
			call.Put("delete", "card_ids", ids);
		}

		[Route("user/changefavcard")]
		static void ChangeFavCard(Call call)
		{
			call.User.fav_card_id = Owned(call.User, call.Get<long>("fav_card_id")).id;
			call.Put("replace", "fav_card_id", call.User.fav_card_id);
		}
	}
}
