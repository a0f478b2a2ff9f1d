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

		// Items taken for growth, and their prices in coins; refused when the user has too few.
		static int SpendItems(Call call, NwoItem[] items)
		{
			int value = 0, price = 0;
			foreach (NwoItem item in items ?? new NwoItem[0])
			{
				call.User.Spend(User.Item, item.item_id, item.value, call);
				value += Int("ItemInfo", item.item_id, "value") * item.value;
				price += Int("ItemInfo", item.item_id, "price") * item.value;
			}
			call.User.Spend(User.Item, 10000, price, call);
			return value;
		}

		// The level that exp reaches (CardExpTable: the first row past it, as the game reads it).
		internal static int LevelOf(int exp)
		{
			var rows = MasterData.Rows("CardExpTable");
			var row = rows.FirstOrDefault(r => int.Parse(r["SumExp"]) > exp) ?? rows.Last();
			return int.Parse(row["Level"]);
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
			card.exp += SpendItems(call, call.Get<NwoItem[]>("item_list"));
			int level = card.level;
			card.level = System.Math.Max(card.level, LevelOf(card.exp));
			call.Put("replace", "enhance_result", card.level > level ? 1 : 0);
			Updated(call, card);
		}

		// Each item set raises the skill one level.
		[Route("card/skillenhance")]
		static void SkillEnhance(Call call)
		{
			NwoCard card = Owned(call.User, call.Get<long>("card_id"));
			SpendItems(call, call.Get<NwoItem[]>("item_list"));
			switch (call.Get<int>("skill_index"))
			{
				case 0: card.skill_1_level++; break;
				case 1: card.skill_2_level++; break;
				case 2: card.skill_3_level++; break;
				case 3: card.skill_4_level++; break;
				default: card.skill_5_level++; break;
			}
			call.Put("insert", "result_code", 0);
			Updated(call, card);
		}

		[Route("card/breakthroughlimit")]
		static void BreakthroughLimit(Call call)
		{
			NwoCard card = Owned(call.User, call.Get<long>("card_id"));
			card.limit_break_level++;
			Updated(call, card);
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
