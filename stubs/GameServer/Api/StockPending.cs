// Stand-in for the game server's user stock until the server part's Stock.cs lands: the owned
// cards, tanks, items, cash point and decks, and granting and spending them.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		public List<NwoCard> card_list = new List<NwoCard>();
		public List<NwoTank> tank_list = new List<NwoTank>();
		public List<NwoItem> item_list = new List<NwoItem>();
		public List<NwoCostumeInfo> costume_list = new List<NwoCostumeInfo>();
		public List<NwoDeck> deck_list = new List<NwoDeck>();
		public List<NwoAlbum> album_list = new List<NwoAlbum>();
		public NwoCashpoint cash_point = new NwoCashpoint();
		public long fav_card_id;
	}

	// What a grant or a spend changed, in the sections the game reads.
	public sealed class Changes
	{
		public readonly List<NwoCard> cards = new List<NwoCard>();
		public readonly List<NwoTank> tanks = new List<NwoTank>();
		public readonly List<NwoCostumeInfo> costumes = new List<NwoCostumeInfo>();
		public readonly List<NwoItem> items = new List<NwoItem>();
		public bool cash;

		public void Put(Call call, User user)
		{
			if (cards.Count > 0) call.Put("insert", "card_list", cards);
			if (tanks.Count > 0) call.Put("insert", "tank_list", tanks);
			if (costumes.Count > 0) call.Put("insert", "costume_list", costumes);
			if (items.Count > 0) call.Put("update", "item_list", items.Distinct().ToList());
			if (cash) call.Put("update", "cash_point", user.cash_point);
		}
	}

	public static class Stock
	{
		public const int Item = 1, CashPoint = 2, Card = 3, Tank = 4, Hair = 6, Body = 7;

		public static NwoItem ItemOf(User user, uint id)
		{
			NwoItem item = user.item_list.FirstOrDefault(i => i.item_id == id);
			if (item == null) user.item_list.Add(item = new NwoItem { item_id = id });
			return item;
		}

		public static int Count(User user, int group, uint id)
		{
			if (group == CashPoint) return id == 0 ? user.cash_point.free_cash_point + user.cash_point.paid_cash_point : user.cash_point.paid_cash_point;
			return group == Item ? ItemOf(user, id).value : 0;
		}

		public static NwoCard NewCard(User user, uint cardId)
		{
			var card = new NwoCard { id = user.NextId(), card_id = cardId, level = 1, is_new = true };
			user.card_list.Add(card);
			if (!user.album_list.Any(a => a.card_id == cardId)) user.album_list.Add(new NwoAlbum { card_id = cardId, isNew = true });
			return card;
		}

		public static void Grant(User user, int group, uint id, int num, Changes changes)
		{
			switch (group)
			{
				case Item:
					NwoItem item = ItemOf(user, id);
					item.value += num;
					changes.items.Add(item);
					break;
				case CashPoint:
					if (id == 0) user.cash_point.free_cash_point += num; else user.cash_point.paid_cash_point += num;
					changes.cash = true;
					break;
				case Card:
					for (int i = 0; i < num; i++) changes.cards.Add(NewCard(user, id));
					break;
				case Tank:
					for (int i = 0; i < num; i++)
					{
						var tank = new NwoTank { id = user.NextId(), tank_id = id, level = 1, isNew = true };
						user.tank_list.Add(tank);
						changes.tanks.Add(tank);
					}
					break;
				case Hair:
				case Body:
					if (user.costume_list.Any(c => c.costume_uid == (int)id && c.costume_type == group)) break;
					var costume = new NwoCostumeInfo { costume_uid = (int)id, costume_type = group, isNew = true };
					user.costume_list.Add(costume);
					changes.costumes.Add(costume);
					break;
			}
		}

		// Takes the cost, or refuses the request when the user has too little (free cash point goes first).
		public static void Spend(User user, int group, uint id, int num, Changes changes, int refusal)
		{
			if (Count(user, group, id) < num) throw new Refused(refusal, 0, "not enough");
			if (group == CashPoint)
			{
				int free = id == 0 ? System.Math.Min(num, user.cash_point.free_cash_point) : 0;
				user.cash_point.free_cash_point -= free;
				user.cash_point.paid_cash_point -= num - free;
				changes.cash = true;
				return;
			}
			NwoItem item = ItemOf(user, id);
			item.value -= num;
			changes.items.Add(item);
		}
	}
}
