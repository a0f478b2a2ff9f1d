// Stand-in for the game server's player records: one JSON file a user under <data>/users, so that a
// restarted server knows its users. Api/*.cs add the fields of their part to the partial class User.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		public string uuid;
		public string token_key;
		public string session_key;
		public long user_profile_id;
		public string user_name;

		// The last id given to an owned thing (card, tank, present…); ids are unique per user.
		public long last_id;

		public long NextId() { return ++last_id; }
	}

	public sealed class Users
	{
		readonly string folder;
		readonly Dictionary<string, User> loaded = new Dictionary<string, User>();

		public Users(string dataFolder)
		{
			folder = Path.Combine(dataFolder, "users");
			Directory.CreateDirectory(folder);
		}

		string FileOf(string uuid) { return Path.Combine(folder, uuid + ".json"); }

		public User Find(string uuid)
		{
			if (string.IsNullOrEmpty(uuid) || uuid.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;
			if (loaded.TryGetValue(uuid, out var user)) return user;
			string file = FileOf(uuid);
			if (!File.Exists(file)) return null;
			user = JsonSerializer.Deserialize<User>(File.ReadAllText(file), Call.Json);
			loaded[uuid] = user;
			return user;
		}

		public IEnumerable<User> All()
		{
			return Directory.GetFiles(folder, "*.json").Select(f => Find(Path.GetFileNameWithoutExtension(f))).Where(u => u != null);
		}

		public User FindByProfileId(long id) { return All().FirstOrDefault(u => u.user_profile_id == id); }

		public User Create(string uuid, string name)
		{
			var user = new User
			{
				uuid = uuid,
				user_name = name,
				token_key = Guid.NewGuid().ToString("N"),
				user_profile_id = All().Select(u => u.user_profile_id).DefaultIfEmpty(100000000).Max() + 1,
			};
			user.Start();
			loaded[uuid] = user;
			Save(user);
			return user;
		}

		// The user whose session the headers carry; a missing or stale key sends the game back to the title.
		public User Authenticate(string uuid, string authKey)
		{
			User user = Find(uuid);
			if (user == null || user.session_key == null || authKey != Utility.GetAuthKey(user.session_key, user.token_key))
			{
				throw new Refused(401, 1, "not logged in");
			}
			return user;
		}

		public void Save(User user)
		{
			File.WriteAllText(FileOf(user.uuid), JsonSerializer.Serialize(user, Call.Json));
		}

		public void Forget(User user) { loaded.Remove(user.uuid); }

		// The user's record moves to another uuid (an account taken over on another device).
		public void Move(User user, string uuid)
		{
			loaded.Remove(user.uuid);
			File.Delete(FileOf(user.uuid));
			user.uuid = uuid;
			loaded[uuid] = user;
			Save(user);
		}
	}
}
