// Stands in for the game server's present/* actions: the user's present box, receiving and history.
using System;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		public List<NwoPresentInfo> presents = new List<NwoPresentInfo>();
		public List<NwoPresentInfo> present_history = new List<NwoPresentInfo>();

		partial void CountPresents(ref int count) { count = presents.Count; }

		// A reward won, put into the box with its title (a PresentMessage text).
		public void Give(int group, uint id, int num, uint title)
		{
			presents.Add(new NwoPresentInfo { id = NextId(), content = new NwoContent { group = group, id = id, num = num }, get_datetime = Now, title_id = title });
		}
	}

	static class PresentApi
	{
		// The present category (PresentCategory table) the sort dialog filters by.
		static uint Category(NwoContent content)
		{
			switch (content.group)
			{
				case User.Card: return 1;
				case User.CostumeHair: case User.CostumeBody: return 2;
				case User.Tank: return 3;
				case User.CashPoint: return 4;
				case User.Item: return 5;
				default: return 255;
			}
		}

		// The box as the sort dialog asks: order_by is CommonKeyValue 23003 (newest first) or 23004
		// (nearest deadline first, none last); view_conditions are the categories shown.
		static List<NwoPresentInfo> Listed(Call call)
		{
			int order = call.Get<int>("order_by");
			uint[] conditions = call.Get<uint[]>("view_conditions");
			IEnumerable<NwoPresentInfo> list = call.User.presents.Where(p => conditions == null || conditions.Length == 0 || conditions.Contains(Category(p.content)));
			if (order == MasterData.Key(23004)) list = list.OrderBy(p => p.deadline_datetime > 0 ? p.deadline_datetime : long.MaxValue).ThenByDescending(p => p.get_datetime);
			else list = list.OrderByDescending(p => p.get_datetime).ThenByDescending(p => p.id);
			return list.ToList();
		}

		[Route("present/list")]
		static void List(Call call)
		{
			call.Put("respace", "present_list", Listed(call));
		}

		[Route("present/history")]
		static void History(Call call)
		{
			// Those received in the last CommonKeyValue 23002 days, at most 23001 of them.
			call.Put("respace", "present_history_list", call.User.present_history.Where(p => p.receipt_datetime > User.Now - 86400L * MasterData.Key(23002))
				.OrderByDescending(p => p.receipt_datetime).Take(MasterData.Key(23001)).ToList());
		}

		[Route("present/receipt")]
		static void Receipt(Call call)
		{
			User user = call.User;
			var received = new List<long>();
			var over = new List<long>();
			var expired = new List<long>();
			// One receipt takes at most CommonKeyValue 7000 presents.
			foreach (long id in (call.Get<long[]>("present_ids") ?? new long[0]).Take(MasterData.Key(7000)))
			{
				NwoPresentInfo present = user.presents.FirstOrDefault(p => p.id == id);
				if (present == null) continue;
				if (present.deadline_datetime > 0 && present.deadline_datetime < User.Now)
				{
					expired.Add(id);
					user.presents.Remove(present);
					continue;
				}
				if (IsOver(user, present.content))
				{
					over.Add(id);
					continue;
				}
				user.Grant(present.content.group, present.content.id, present.content.num, call);
				present.receipt_datetime = User.Now;
				user.presents.Remove(present);
				user.present_history.Add(present);
				received.Add(id);
			}
			call.Put("respace", "receipt_ids", received);
			call.Put("respace", "over_ids", over);
			call.Put("respace", "expired_ids", expired);
			call.Put("respace", "last_receipt_time", User.Now);
		}

		// Cards and tanks past the user's room and items past their maximum stay in the box.
		static bool IsOver(User user, NwoContent content)
		{
			switch (content.group)
			{
				case User.Card: return user.cards.Count + content.num > user.max_card_available;
				case User.Tank: return user.tanks.Count + content.num > user.max_tank_available;
				case User.Item:
					long max = MasterData.Number("ItemInfo", content.id, "max");
					return max > 0 && user.Count(User.Item, content.id) + content.num > max;
				default: return false;
			}
		}
	}
}
