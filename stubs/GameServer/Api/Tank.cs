// Stands in for the game server's tank/* actions: lock and new flags, selling and reinforcing.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	static class TankApi
	{
		static NwoTank Owned(User user, long id)
		{
			return user.tanks.FirstOrDefault(t => t.id == id) ?? throw new Refused(1, 0, "no such tank");
		}

		[Route("tank/setstate")]
		static void SetState(Call call)
		{
			var changed = new List<NwoTank>();
			foreach (NwoTankflag flag in call.Get<NwoTankflag[]>("flag_list") ?? new NwoTankflag[0])
			{
				NwoTank tank = Owned(call.User, flag.id);
				tank.isLock = flag.isLock;
				tank.isNew = flag.isNew;
				changed.Add(tank);
			}
			call.Put("update", "tank_list", changed);
		}

		[Route("tank/sell")]
		static void Sell(Call call)
		{
			User user = call.User;
			var ids = call.Get<long[]>("tank_ids") ?? new long[0];
			foreach (long id in ids)
			{
				NwoTank tank = Owned(user, id);
				if (tank.isLock || user.decks.Any(d => d.team_list.Any(t => t.tank_id == id))) throw new Refused(2, 0, "tank in use");
				user.Grant(User.Item, 10000, CardApi.Int("TankInfo", tank.tank_id, "SellPrice"), call);
				user.tanks.Remove(tank);
			}
			call.Put("delete", "tank_ids", ids);
		}

		// A tank below CommonKeyValue 9004 goes up one level, paying what its level's records ask: the
		// parts' materials (TankPart of the tank and level), which are the items sent, and the coins
		// (TankUpgrade, read by level).
		[Route("tank/reinforcement")]
		static void Reinforcement(Call call)
		{
			User user = call.User;
			NwoTank tank = Owned(user, call.Get<long>("tank_id"));
			var part = MasterData.Rows("TankPart").FirstOrDefault(r => r["TankId"] == tank.tank_id.ToString() && r["TankLevel"] == tank.level.ToString());
			if (tank.level >= MasterData.Key(9004) || part == null) throw new Refused(2, 0, "level max");
			var materials = part.Keys.Where(k => k.EndsWith("_EnhancementMaterial1") && part[k] != "0" && part[k].Length > 0)
				.Select(k => new NwoItem { item_id = uint.Parse(part[k]), value = int.Parse(part[k.Replace("Material1", "MaterialCount")]) }).ToList();
			var sent = call.Get<NwoItem[]>("item_list") ?? new NwoItem[0];
			if (sent.Length != materials.Count || materials.Any(m => !sent.Any(i => i.item_id == m.item_id && i.value == m.value))) throw new Refused(2, 0, "not the parts' materials");
			foreach (NwoItem item in materials)
			{
				user.Spend(User.Item, item.item_id, item.value, call);
			}
			var upgrade = MasterData.Rows("TankUpgrade")[tank.level];
			user.Spend(User.Item, uint.Parse(upgrade["UpgradeMaterial"]), int.Parse(upgrade["UpgradeCoin"]), call);
			tank.level++;
			call.Put("update", "tank_list", new List<NwoTank> { tank });
		}
	}
}
