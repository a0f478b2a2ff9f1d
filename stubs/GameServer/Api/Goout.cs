// Stand-in for the game server's goout/* actions: one go-out slot per TravelInfo destination; a
// character goes out for one of the destination's five times and brings back coins, exp and at times
// the discovery of a raid boss.
using System;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		public List<NwoGooutslot> goout_slots = new List<NwoGooutslot>();

		// The time choice (0-4) of each running go-out, by slot id.
		public Dictionary<int, int> goout_times = new Dictionary<int, int>();
	}

	static class GooutApi
	{
		const uint Coin = 10000;
		const uint Amulet = 170000;

		static List<NwoGooutslot> Slots(User user)
		{
			var travels = MasterData.Rows("TravelInfo");
			for (int i = user.goout_slots.Count; i < travels.Count; i++)
			{
				user.goout_slots.Add(new NwoGooutslot { slot_id = i + 1, stage_id = uint.Parse(travels[i]["uid"]) });
			}
			return user.goout_slots;
		}

		static NwoGooutslot Slot(Call call)
		{
			int id = call.Get<int>("sort_id");
			return Slots(call.User).FirstOrDefault(s => s.slot_id == id) ?? throw new Refused(1, 0, "no such slot");
		}

		static Dictionary<string, string> Travel(uint stage)
		{
			return MasterData.Rows("TravelInfo").FirstOrDefault(r => r["uid"] == stage.ToString()) ?? throw new Refused(1, 0, "no such destination");
		}

		static uint At(Dictionary<string, string> row, string column, int index)
		{
			return uint.Parse(row[column].Split(',')[index]);
		}

		static bool Running(NwoGooutslot slot) { return slot.endtime_at > User.Now && !slot.force_end; }

		static void Clear(User user, NwoGooutslot slot)
		{
			slot.character_id = 0;
			slot.endtime_at = 0;
			slot.force_end = false;
			slot.use_item = false;
			user.goout_times.Remove(slot.slot_id);
		}

		[Route("goout/list")]
		static void List(Call call)
		{
			call.Put("respace", "goout_list", Slots(call.User));
		}

		[Route("goout/departure")]
		static void Departure(Call call)
		{
			User user = call.User;
			NwoGooutslot slot = Slot(call);
			uint chara = call.Get<uint>("chara_uid");
			int time = (int)call.Get<uint>("cost_time_slotno");
			bool useItem = call.Get<bool>("use_item");
			if (slot.endtime_at != 0) throw new Refused(1, 0, "the slot is in use");
			if (time < 0 || time >= 5) throw new Refused(1, 0, "no such time");
			if (user.characters.All(c => c.character_id != chara)) throw new Refused(1, 0, "character not owned");
			if (user.goout_slots.Any(s => s.character_id == chara)) throw new Refused(1, 0, "the character is out");
			var travel = Travel(slot.stage_id);
			if (useItem) user.Spend(User.Item, Amulet, 1, call);
			slot.character_id = chara;
			slot.use_item = useItem;
			slot.force_end = false;
			slot.endtime_at = User.Now + At(travel, "elapseTime", time) * 60L;
			user.goout_times[slot.slot_id] = time;
			call.Put("update", "goout_slot", slot);
		}

		[Route("goout/cancel")]
		static void Cancel(Call call)
		{
			NwoGooutslot slot = Slot(call);
			if (!Running(slot)) throw new Refused(1, 0, "no go-out to cancel");
			Clear(call.User, slot);
			call.Put("update", "goout_slot", slot);
		}

		// Ending early costs cash points by the minutes left (CommonKeyValue 17001-17005, as the
		// screen shows them).
		[Route("goout/force")]
		static void Force(Call call)
		{
			NwoGooutslot slot = Slot(call);
			if (!Running(slot)) throw new Refused(1, 0, "no go-out to end");
			long minutes = (slot.endtime_at - User.Now) / 60;
			uint key = minutes <= 30 ? 17001u : minutes <= 60 ? 17002u : minutes <= 240 ? 17003u : minutes <= 480 ? 17004u : 17005u;
			call.User.Spend(User.CashPoint, 0, MasterData.Key(key), call);
			slot.force_end = true;
			call.Put("update", "goout_slot", slot);
		}

		// The coins and exp of the time chosen; the destination's raid boss is found with its chance
		// (doubled by the amulet).
		[Route("goout/result")]
		static void Result(Call call)
		{
			User user = call.User;
			NwoGooutslot slot = Slot(call);
			if (slot.endtime_at == 0 || Running(slot)) throw new Refused(1, 0, "the go-out has not ended");
			var travel = Travel(slot.stage_id);
			int time = user.goout_times.TryGetValue(slot.slot_id, out int t) ? t : 0;
			int coins = (int)At(travel, "coins", time);
			NwoCharacter chara = user.characters.First(c => c.character_id == slot.character_id);
			chara.exp += (int)At(travel, "girlpowers", time);
			user.Grant(User.Item, Coin, coins, null);
			uint boss = uint.Parse(travel["lottery"]);
			uint chance = At(travel, "lotterys", time) * (slot.use_item ? 2u : 1u);
			if (boss != 0 && new Random().Next(100) < chance)
			{
				call.Put("replace", "raid_discovery", RaidApi.Discover(user, boss, (uint)Math.Max(1, chara.rank)));
			}
			Clear(user, slot);
			call.Put("add", "add_item_list", new List<NwoItem> { new NwoItem { item_id = Coin, value = coins } });
			call.Put("update", "goout_slot", slot);
			call.Put("update", "character", chara);
		}
	}
}
