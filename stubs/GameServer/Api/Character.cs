// Stand-in for the game server's character/* actions.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	static class CharacterApi
	{
		// Experience a touch gives once the touch interval (CommonKeyValue 19003, minutes) has passed.
		const int TouchExp = 10;

		// The character touched at home: counted, and closer by TouchExp, ranking up along
		// CharacterExpTable (NextExp by rank) where the table has the rank; the missions and titles
		// the count reaches are settled.
		[Route("character/touch")]
		static void Touch(Call call)
		{
			User user = call.User;
			uint id = call.Get<uint>("chara_uid");
			NwoCharacter chara = user.characters.FirstOrDefault(c => c.character_id == id) ?? throw new Refused(1, 0, "no such character");
			int now = (int)User.Now;
			if (now - chara.last_touch_at >= MasterData.Key(19003) * 60L)
			{
				chara.exp += TouchExp;
				bool ranked = File.Exists(Path.Combine(MasterData.Folder, "CharacterExpTable.txt"));
				var table = ranked ? MasterData.Rows("CharacterExpTable") : new List<Dictionary<string, string>>();
				while (chara.rank < table.Count && int.Parse(table[chara.rank]["NextExp"]) is int next && next > 0 && chara.exp >= next)
				{
					chara.exp -= next;
					chara.rank++;
					RankReward(user, id, chara.rank);
				}
			}
			chara.last_touch_at = now;
			chara.touch_count++;
			if (user.touch_day != User.Today)
			{
				user.touch_day = User.Today;
				user.touches_today = 0;
			}
			user.touches_today++;
			user.character_touches++;
			user.Missions();
			user.WinTitles(call);
			call.Put("update", "character", chara);
		}

		// The present title (a PresentMessage text) of a rank's reward.
		const uint RankRewardTitle = 80002;

		// The reward a character's rank unlocks (CharacterInfo.UnlockReward by rank, a RewardInfo
		// record) goes into the present box.
		static void RankReward(User user, uint id, int rank)
		{
			string[] rewards = (MasterData.Row("CharacterInfo", id)?["UnlockReward"] ?? "").Split(',');
			if (rank >= rewards.Length || !uint.TryParse(rewards[rank].Trim(), out uint reward)) return;
			foreach (NwoContent content in StageApi.Rewards(reward)) user.Give(content.group, content.id, content.num, RankRewardTitle);
		}

		// An episode seen: no longer new.
		[Route("character/talk")]
		static void Talk(Call call)
		{
			uint id = call.Get<uint>("talk_id");
			NwoTalkinfo talk = call.User.talk_info.FirstOrDefault(t => t.talk_id == id) ?? throw new Refused(1, 0, "no such talk");
			talk.is_new = false;
			call.Put("update", "talk_info", talk);
		}
	}
}
