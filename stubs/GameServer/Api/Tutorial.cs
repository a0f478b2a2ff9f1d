// Stand-in for the game server's tutorial/* actions: the tutorial's draw and stage, and the functions
// whose first-use tutorials the user has seen.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		// The card the tutorial's draw gave (0 until drawn), whether the tutorial battle is over.
		public uint tutorial_card;
		public bool tutorial_battle_done;
		public List<uint> tutorial_functions = new List<uint>();
	}

	static class TutorialApi
	{
		const uint Stage = 9001;

		static NwoGasha Gasha()
		{
			var rows = MasterData.Rows("TutorialGasha");
			return new NwoGasha { gasha_id = uint.Parse(rows[0]["uid"]), pickup_card_list = rows.Select(r => uint.Parse(r["card"])).ToList(), gasha_button = new NwoGashabutton[0] };
		}

		[Route("tutorial/information")]
		static void Information(Call call)
		{
			call.Put("replace", "gasha_info", Gasha());
			call.Put("replace", "stage_info", StageApi.Record(call.User, Stage));
			call.Put("replace", "function_list", call.User.tutorial_functions);
			// The user's own stock and decks: the tutorial logs in no further, so its team is this one.
			call.Put("replace", "card_list", call.User.cards);
			call.Put("replace", "tank_list", call.User.tanks);
			call.Put("replace", "deck_list", call.User.decks);
			// The tutorial battle's waves and rivals, with no drops: its client empties the drop list.
			var (waves, rivals, _) = StageApi.Layout(call.User, Stage, false);
			call.Put("replace", "stage_wave_list", waves);
			call.Put("replace", "stage_rival_list", rivals);
		}

		[Route("tutorial/gashalist")]
		static void GashaList(Call call)
		{
			call.Put("replace", "gasha_info", Gasha());
		}

		// The draw picks the card once; drawing again gives the same card until it is bound.
		[Route("tutorial/gashadraw")]
		static void GashaDraw(Call call)
		{
			if (call.User.tutorial_card == 0) call.User.tutorial_card = Gasha().pickup_card_list[(int)(call.User.user_profile_id % (uint)Gasha().pickup_card_list.Count)];
			call.Put("replace", "card_id", call.User.tutorial_card);
		}

		[Route("tutorial/gashabind")]
		static void GashaBind(Call call)
		{
			uint card = call.Get<uint>("card_id");
			if (card == 0 || card != call.User.tutorial_card) throw new Refused(1, 0, "not the drawn card");
			call.User.GrantCard(card, call);
		}

		// The battle tutorial/information laid out, with no drops, begins; the client reads nothing of the answer.
		[Route("tutorial/stagestart")]
		static void StageStart(Call call)
		{
			call.User.playing_drops.Clear();
			call.User.playing_stage = Stage;
		}

		[Route("tutorial/stagefinish")]
		static void StageFinish(Call call)
		{
			if (call.User.playing_stage != Stage) throw new Refused(1, 0, "no tutorial battle started");
			call.User.playing_stage = 0;
			call.User.tutorial_battle_done = true;
			StageApi.Record(call.User, Stage).is_cleared = true;
		}

		[Route("tutorial/set")]
		static void Set(Call call)
		{
			uint uid = call.Get<uint>("uid");
			if (!call.User.tutorial_functions.Contains(uid)) call.User.tutorial_functions.Add(uid);
			call.Put("replace", "function_list", call.User.tutorial_functions);
		}
	}
}
