// Stand-in for the game server's costume/* actions.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	static class CostumeApi
	{
		// A character wears its default costume or one of its own the user holds (CostumeBody/CostumeHair
		// charaUid; the held costumes' costume_type is CommonKeyValue 6000 for hair, 6001 for body).
		static bool Wearable(User user, string table, uint typeKey, uint chara, int costume)
		{
			string defaultColumn = table == "CostumeHair" ? "default_costume_hair" : "default_costume_body";
			if (MasterData.Rows("CharacterInfo").Any(r => r["uid"] == chara.ToString() && r[defaultColumn] == costume.ToString())) return true;
			int type = MasterData.Key(typeKey);
			return user.costumes.Any(c => c.costume_uid == costume && c.costume_type == type)
				&& MasterData.Rows(table).Any(r => r["uid"] == costume.ToString() && r["charaUid"] == chara.ToString());
		}

		[Route("costume/change")]
		static void Change(Call call)
		{
			User user = call.User;
			uint uid = call.Get<uint>("chara_uid");
			int hair = call.Get<int>("hair_id");
			int body = call.Get<int>("body_id");
			NwoCharacter chara = user.characters.FirstOrDefault(c => c.character_id == uid) ?? throw new Refused(1, 0, "character not owned");
			if (!Wearable(user, "CostumeHair", 6000, uid, hair) || !Wearable(user, "CostumeBody", 6001, uid, body)) throw new Refused(1, 0, "costume not held");
			chara.costume_hair_uid = hair;
			chara.costume_body_uid = body;
			call.Put("respace", "costume_body_uid", body);
			call.Put("respace", "costume_hair_uid", hair);
			call.Put("update", "character_list", new List<NwoCharacter> { chara });
		}

		// The new marks of held costumes; unknown costumes are left out of the reply.
		[Route("costume/setstate")]
		static void Setstate(Call call)
		{
			var changed = new List<NwoCostumeInfo>();
			foreach (NwoCostumeflag flag in call.Get<List<NwoCostumeflag>>("costume_list") ?? new List<NwoCostumeflag>())
			{
				NwoCostumeInfo held = call.User.costumes.FirstOrDefault(c => c.costume_uid == flag.costume_uid && c.costume_type == flag.costume_type);
				if (held == null) continue;
				held.isNew = flag.isNew;
				changed.Add(held);
			}
			call.Put("update", "costume_list", changed);
		}
	}
}
