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

		// The items asked are taken and the tank goes up one level, to CommonKeyValue 9004 at most.
		[Route("tank/reinforcement")]
		static void Reinforcement(Call call)
		{
			User user = call.User;
			NwoTank tank = Owned(user, call.Get<long>("tank_id"));
			int max = MasterData.Key(9004);
			if (max > 0 && tank.level >= max) throw new Refused(2, 0, "level max");
			foreach (NwoItem item in call.Get<NwoItem[]>("item_list") ?? new NwoItem[0])
			{
				user.Spend(User.Item, item.item_id, item.value, call);
			}
			tank.level++;
			call.Put("update", "tank_list", new List<NwoTank> { tank });
		}
	}
}
