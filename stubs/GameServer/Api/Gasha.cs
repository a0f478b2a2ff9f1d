// Stands in for the game server's gasha/* actions: the gashas of Data/Gasha.txt with their buttons
// (Data/GashaButton.txt) and the cards each draws from (Data/GashaCard.txt, by weight).
using System;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		// Draws made with each button (button_id → count), against its max_times.
		public Dictionary<int, int> gasha_draws = new Dictionary<int, int>();

		// A gasha with an end time still to come is a limited (event) one.
		partial void HasEventGasha(ref bool exists) { exists = MasterData.Rows("Gasha").Any(g => long.Parse(g["end_time"]) > Now); }
	}

	static class GashaApi
	{
		static readonly Random random = new Random();

		static NwoGashabutton Button(User user, Dictionary<string, string> row)
		{
			int id = int.Parse(row["button_id"]);
			int max = int.Parse(row["max_times"]);
			user.gasha_draws.TryGetValue(id, out int drawn);
			return new NwoGashabutton
			{
				button_id = id,
				cost_group = int.Parse(row["cost_group"]),
				cost_id = uint.Parse(row["cost_id"]),
				cost_num = int.Parse(row["cost_num"]),
				button_num = int.Parse(row["button_num"]),
				max_times = max,
				remain_times = max > 0 ? max - drawn : -1,
				is_visible_remain_times = max > 0,
			};
		}

		static List<NwoGasha> Gashas(User user)
		{
			var buttons = MasterData.Rows("GashaButton");
			var cards = MasterData.Rows("GashaCard");
			return MasterData.Rows("Gasha").Select(g => new NwoGasha
			{
				gasha_id = uint.Parse(g["gasha_id"]),
				title = g["title"],
				priority = int.Parse(g["priority"]),
				end_time = long.Parse(g["end_time"]),
				pickup_card_list = cards.Where(c => c["gasha_id"] == g["gasha_id"] && c["pickup"] == "1").Select(c => uint.Parse(c["card_id"])).ToList(),
				gasha_button = buttons.Where(b => b["gasha_id"] == g["gasha_id"]).Select(b => Button(user, b)).ToArray(),
			}).ToList();
		}

		[Route("gasha/list")]
		static void List(Call call)
		{
			call.Put("replace", "gasha_list", Gashas(call.User));
		}

		// A draw spends the button's cost and gives button_num cards; cards past the user's room are
		// shown but not given. Too little to pay, or a used-up button, is refused.
		[Route("gasha/purchase")]
		static void Purchase(Call call)
		{
			User user = call.User;
			int buttonId = call.Get<int>("button_id");
			var row = MasterData.Rows("GashaButton").FirstOrDefault(b => b["button_id"] == buttonId.ToString()) ?? throw new Refused(1, 0, "no such gasha");
			NwoGashabutton button = Button(user, row);
			if (button.max_times > 0 && button.remain_times <= 0) throw new Refused(2, 0, "no draws left");
			user.Spend(button.cost_group, button.cost_id, button.cost_num, call);
			user.gasha_draws[buttonId] = user.gasha_draws.TryGetValue(buttonId, out int drawn) ? drawn + 1 : 1;

			var pool = MasterData.Rows("GashaCard").Where(c => c["gasha_id"] == row["gasha_id"]).ToList();
			int total = pool.Sum(c => int.Parse(c["weight"]));
			int room = user.max_card_available - user.cards.Count;
			var shown = new List<NwoCard>();
			for (int i = 0; i < button.button_num; i++)
			{
				int pick = random.Next(total);
				var card = pool.First(c => (pick -= int.Parse(c["weight"])) < 0);
				uint cardId = uint.Parse(card["card_id"]);
				bool isNew = !user.albums.Any(a => a.card_id == cardId) && !shown.Any(c => c.card_id == cardId);
				NwoCard given = room-- > 0 ? user.GrantCard(cardId, call) : new NwoCard { card_id = cardId, level = 1 };
				shown.Add(new NwoCard { id = given.id, card_id = cardId, level = given.level, is_new = isNew });
			}
			call.Put("replace", "display_card_list", shown);
			call.Put("replace", "gasha_list", Gashas(user));
		}
	}
}
