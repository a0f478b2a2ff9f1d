// Stands in for the game server's card/* actions (and user/changefavcard): lock and new flags,
// selling, and the growth of a card with items or material cards.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	static class CardApi
	{
		internal static int Int(string table, uint uid, string column)
		{
			return (int)MasterData.Number(table, uid, column);
		}

		static NwoCard Owned(User user, long id)
		{
			return user.cards.FirstOrDefault(c => c.id == id) ?? throw new Refused(1, 0, "no such card");
		}

		// Items taken for growth, and their prices in coins; refused when the user has too few. An item
		// of the card's own attribute gives CommonKeyValue 2000's rate of its value (Item.expBonus).
		static int SpendItems(Call call, NwoItem[] items, NwoCard card = null)
		{
			int value = 0, price = 0;
			float bonus = float.Parse(MasterData.Row("CommonKeyValue", 2000)?["value_float"] ?? "1", System.Globalization.CultureInfo.InvariantCulture);
			foreach (NwoItem item in items ?? new NwoItem[0])
			{
				call.User.Spend(User.Item, item.item_id, item.value, call);
				bool own = card != null && Int("ItemInfo", item.item_id, "attribute") == Int("CardInfo", card.card_id, "AttributeType");
				value += (int)(Int("ItemInfo", item.item_id, "value") * item.value * (own ? bonus : 1f));
				price += Int("ItemInfo", item.item_id, "price") * item.value;
			}
			call.User.Spend(User.Item, 10000, price, call);
			return value;
		}

		// The level that exp reaches (CardExpTable: the first row past it, as the game reads it).
		static int LevelOf(int exp)
		{
			var rows = MasterData.Rows("CardExpTable");
			var row = rows.FirstOrDefault(r => int.Parse(r["SumExp"]) > exp) ?? rows.Last();
			return int.Parse(row["Level"]);
		}

		// The exp a level starts at (SumExp less NextExp of its row).
		static int ExpMin(int level)
		{
			var row = MasterData.Rows("CardExpTable").First(r => int.Parse(r["Level"]) == level);
			return int.Parse(row["SumExp"]) - int.Parse(row["NextExp"]);
		}

		// Element i of an array cell (empty values are 0).
		static int At(string cell, int i)
		{
			string[] values = cell.Split(',');
			return i < values.Length && values[i].Trim().Length > 0 ? int.Parse(values[i]) : 0;
		}

		static Dictionary<string, string> Rarity(NwoCard card)
		{
			return MasterData.Rows("CardRarityDef")[Int("CardInfo", card.card_id, "Rarity")];
		}

		// The level a card's limit break allows (CardRarityDef limit_level of its rarity).
		static int LevelCap(NwoCard card)
		{
			return At(Rarity(card)["limit_level"], card.limit_break_level);
		}

		// Adds exp and raises the level to what it reaches, up to the cap. The card's exp is counted
		// from its level's start, as the game reads it (Card.data: ExpMin + exp).
		internal static void GainExp(NwoCard card, int exp)
		{
			int total = ExpMin(card.level) + card.exp + exp;
			card.level = System.Math.Min(LevelCap(card), System.Math.Max(card.level, LevelOf(total)));
			card.exp = total - ExpMin(card.level);
		}

		// Pays a limit break's or a rarity-up's cost: the CardEvolution record that CardInfo's
		// evolutionItem names for the limit level (the last one a rarity-up's).
		static void PayEvolution(Call call, NwoCard card, int limit)
		{
			var cost = MasterData.Rows("CardEvolution")[At(MasterData.Row("CardInfo", card.card_id)["evolutionItem"], limit)];
			for (int i = 0; i < 6; i++)
			{
				uint material = (uint)At(cost["MaterialList" + i + "_Material"], 0);
				if (material != 0) call.User.Spend(User.Item, material, At(cost["MaterialList" + i + "_Count"], 0), call);
			}
			call.User.Spend(User.Item, 10000, At(cost["Coin"], 0), call);
		}

		static void Updated(Call call, NwoCard card)
		{
			call.Put("update", "card_list", new List<NwoCard> { card });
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
			foreach (long id in ids)
			{
				NwoCard card = Owned(user, id);
				if (card.is_lock || card.id == user.fav_card_id || user.decks.Any(d => d.team_list.Any(t => t.members.Contains(id)))) throw new Refused(2, 0, "card in use");
				user.Grant(User.Item, 10000, Int("CardInfo", card.card_id, "coinPrice"), call);
				user.Grant(User.Item, 13000, Int("CardInfo", card.card_id, "rareMedalPrice"), call);
				user.cards.Remove(card);
			}
			call.Put("delete", "card_ids", ids);
		}

		[Route("card/enhance")]
		static void Enhance(Call call)
		{
			NwoCard card = Owned(call.User, call.Get<long>("card_id"));
			if (card.level >= LevelCap(card)) throw new Refused(2, 0, "level max");
			int level = card.level;
			GainExp(card, SpendItems(call, call.Get<NwoItem[]>("item_list"), card));
			call.Put("replace", "enhance_result", card.level > level ? 1 : 0);
			Updated(call, card);
		}

		// The items' values (ItemInfo value) times the rate of the card's rarity at the skill's level
		// (CardRarityDef skillUp, none past its fourth) give the chance in percent, as the screen shows
		// it; item 110000 always succeeds. result_code 1 is a success (the skill one level up), 0 a
		// failure (the items spent all the same).
		[Route("card/skillenhance")]
		static void SkillEnhance(Call call)
		{
			NwoCard card = Owned(call.User, call.Get<long>("card_id"));
			int index = call.Get<int>("skill_index");
			var info = MasterData.Row("CardInfo", card.card_id);
			uint skillSet = (uint)(index >= 0 && index < 3 ? At(info["skillDef"], index) : 0);
			if (skillSet == 0 || MasterData.Row("CardSkillDef", skillSet) == null) throw new Refused(2, 0, "no such skill");
			int[] levels = { card.extra_attack_level, card.skill_1_level, card.skill_2_level };
			int level = levels[index];
			if (level >= MasterData.Key(index == 0 ? 24002u : 24001u)) throw new Refused(2, 0, "skill level max");
			var items = call.Get<NwoItem[]>("item_list") ?? new NwoItem[0];
			float rate = level - 1 < 4 ? float.Parse(Rarity(card)["skillUp"].Split(',')[level - 1], System.Globalization.CultureInfo.InvariantCulture) : 0f;
			int value = SpendItems(call, items);
			float chance = items.Any(i => i.item_id == 110000) ? 100f : value * rate / 100f;
			bool success = System.Random.Shared.NextDouble() * 100 < chance;
			if (success)
			{
				if (index == 0) card.extra_attack_level++;
				else if (index == 1) card.skill_1_level++;
				else card.skill_2_level++;
			}
			call.Put("insert", "result_code", success ? 1 : 0);
			Updated(call, card);
		}

		// A card at its level cap breaks its limit once, paying the table's cost; the exp it kept
		// past the old cap then raises it as far as the new cap allows.
		[Route("card/breakthroughlimit")]
		static void BreakthroughLimit(Call call)
		{
			NwoCard card = Owned(call.User, call.Get<long>("card_id"));
			if (card.limit_break_level >= int.Parse(Rarity(card)["limit_max"]) || card.level < LevelCap(card)) throw new Refused(2, 0, "no limit break");
			PayEvolution(call, card, card.limit_break_level);
			card.limit_break_level++;
			GainExp(card, 0);
			Updated(call, card);
		}

		// A card at its last limit break and its level cap becomes its next card (CardInfo.NextCardID)
		// at level 1, paying the table's cost, with the costumes it wears.
		[Route("card/evolve")]
		static void Evolve(Call call)
		{
			User user = call.User;
			NwoCard card = Owned(user, call.Get<long>("card_id"));
			uint next = (uint)Int("CardInfo", card.card_id, "NextCardID");
			int limitMax = int.Parse(Rarity(card)["limit_max"]);
			if (next == 0 || card.limit_break_level < limitMax || card.level < LevelCap(card)) throw new Refused(2, 0, "no rarity-up");
			PayEvolution(call, card, limitMax);
			card.card_id = next;
			card.level = 1;
			card.exp = 0;
			card.limit_break_level = 0;
			uint hair = (uint)Int("CardInfo", next, "CostumeHairType");
			uint body = (uint)Int("CardInfo", next, "CostumeBodyType");
			if (hair != 0) user.Grant(User.CostumeHair, hair, 1, call);
			if (body != 0) user.Grant(User.CostumeBody, body, 1, call);
			if (!user.albums.Any(a => a.card_id == next)) user.albums.Add(new NwoAlbum { card_id = next, isNew = true });
			Updated(call, card);
		}

		// Material cards raise luck (and the extra attack when they are the same card) and go.
		[Route("card/reinforcement")]
		static void Reinforcement(Call call)
		{
			User user = call.User;
			NwoCard card = Owned(user, call.Get<long>("card_id"));
			var ids = call.Get<long[]>("material_card_ids") ?? new long[0];
			foreach (long id in ids)
			{
				NwoCard material = Owned(user, id);
				if (material.is_lock || material.id == card.id) throw new Refused(2, 0, "card in use");
				if (material.card_id == card.card_id) card.extra_attack_level++;
				card.luck_level++;
				user.Spend(User.Item, 10000, Int("CardInfo", material.card_id, "luckEnhancePrice"), call);
				user.cards.Remove(material);
			}
			Updated(call, card);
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
