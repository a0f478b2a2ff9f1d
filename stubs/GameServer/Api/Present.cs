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
	}

	static class PresentApi
	{
		// The present category (PresentCategory table) the sort dialog filters by.
		static uint Category(NwoContent content)
		{
			switch (content.group)
			{
				case Stock.Card: return 1;
				case Stock.Hair: case Stock.Body: return 2;
				case Stock.Tank: return 3;
				case Stock.CashPoint: return 4;
				case Stock.Item: return 5;
				default: return 255;
			}
		}

		static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

		// The box as the sort dialog asks: order_by is CommonKeyValue 23003 (newest first) or 23004
		// (nearest deadline first, none last); view_conditions are the categories shown.
		static List<NwoPresentInfo> Listed(Call call)
		{
			int order = call.Get<int>("order_by");
			uint[] conditions = call.Get<uint[]>("view_conditions");
			IEnumerable<NwoPresentInfo> list = call.User.presents.Where(p => conditions == null || conditions.Length == 0 || conditions.Contains(Category(p.content)));
			if (order == Common.Int(23004)) list = list.OrderBy(p => p.deadline_datetime > 0 ? p.deadline_datetime : long.MaxValue).ThenByDescending(p => p.get_datetime);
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
			call.Put("respace", "present_history_list", call.User.present_history.OrderByDescending(p => p.receipt_datetime).ToList());
		}

		[Route("present/receipt")]
		static void Receipt(Call call)
		{
			User user = call.User;
			var received = new List<long>();
			var over = new List<long>();
			var expired = new List<long>();
			var changes = new Changes();
			// One receipt takes at most CommonKeyValue 7000 presents.
			foreach (long id in (call.Get<long[]>("present_ids") ?? new long[0]).Take(Common.Int(7000)))
			{
				NwoPresentInfo present = user.presents.FirstOrDefault(p => p.id == id);
				if (present == null) continue;
				if (present.deadline_datetime > 0 && present.deadline_datetime < Now)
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
				Stock.Grant(user, present.content.group, present.content.id, present.content.num, changes);
				present.receipt_datetime = Now;
				user.presents.Remove(present);
				user.present_history.Add(present);
				received.Add(id);
			}
			call.Put("respace", "receipt_ids", received);
			call.Put("respace", "over_ids", over);
			call.Put("respace", "expired_ids", expired);
			call.Put("respace", "last_receipt_time", Now);
			changes.Put(call, user);
		}

		// Cards and tanks past the user's room and items past their maximum stay in the box.
		static bool IsOver(User user, NwoContent content)
		{
			switch (content.group)
			{
				case Stock.Card: return user.card_list.Count + content.num > Common.Int(4000);
				case Stock.Tank: return user.tank_list.Count + content.num > Common.Int(11000);
				case Stock.Item:
					var info = MasterData.Rows("ItemInfo").FirstOrDefault(r => r["uid"] == content.id.ToString());
					return info != null && uint.TryParse(info["max"], out uint max) && max > 0 && Stock.ItemOf(user, content.id).value + content.num > max;
				default: return false;
			}
		}
	}

	// CommonKeyValue's integer values, as the game reads them.
	static class Common
	{
		public static int Int(uint uid)
		{
			var row = MasterData.Rows("CommonKeyValue").FirstOrDefault(r => r["uid"] == uid.ToString());
			return row == null ? 0 : int.Parse(row["value_int"]);
		}
	}
}
