// Stand-in for the game server's master data: the plain-text tables of Master/ (layout in
// Tables.FromText; a table is Master/<Table>.txt plus any Master/<Table>.<part>.txt, whose records are
// added after it under the same column line) written into the game's encrypted master-data archive
// in the server's data folder, where the game downloads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using AssetBundles;

namespace GameServer
{
	public static class MasterData
	{
		// The archive's file name, as the game asks for it (DB.DownloadAll).
		public const string ArchiveName = "94e7db005b06623191730de76392aa46";

		public static string Folder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Master"); }
		}

		// The records of a plain-text table of Master/ (a game table) or Data/ (the server's own lists:
		// gasha and shop contents, login bonuses…), each a map from column name to cell text.
		public static List<Dictionary<string, string>> Rows(string table)
		{
			string folder = Directory.GetFiles(Folder, table + ".txt").Length > 0 ? Folder : Path.Combine(AppContext.BaseDirectory, "Data");
			var rows = new List<Dictionary<string, string>>();
			string[] names = null;
			foreach (string line in Text(folder, table).Split('\n'))
			{
				if (line.Trim().Length == 0 || line.StartsWith("#") || line.StartsWith("@")) continue;
				string[] cells = line.Split('\t');
				if (names == null)
				{
					names = cells.Select(c => c.Split(':')[0]).ToArray();
					continue;
				}
				rows.Add(names.Select((n, i) => (n, v: i < cells.Length ? cells[i] : "")).ToDictionary(x => x.n, x => x.v));
			}
			return rows;
		}

		// A table's text: its own file, then the records of its parts (their column lines left out).
		static string Text(string folder, string table)
		{
			string text = File.ReadAllText(Path.Combine(folder, table + ".txt")).Replace("\r", "");
			foreach (string part in Directory.GetFiles(folder, table + ".*.txt").OrderBy(f => f, StringComparer.Ordinal))
			{
				var lines = File.ReadAllText(part).Replace("\r", "").Split('\n').Where(l => l.Trim().Length > 0 && !l.StartsWith("#") && !l.StartsWith("@"));
				text += "\n" + string.Join("\n", lines.Skip(1));
			}
			return text;
		}

		// The record of a table whose uid column is uid, or null.
		public static Dictionary<string, string> Row(string table, uint uid)
		{
			string key = uid.ToString(CultureInfo.InvariantCulture);
			return Rows(table).FirstOrDefault(r => r.TryGetValue("uid", out string v) && v == key);
		}

		// A cell as a number (0 when the record or the cell is missing).
		public static long Number(string table, uint uid, string column)
		{
			var row = Row(table, uid);
			return row != null && row.TryGetValue(column, out string v) && v.Length > 0 ? long.Parse(v, CultureInfo.InvariantCulture) : 0;
		}

		// CommonKeyValue's value_int of a key.
		public static int Key(uint uid) { return (int)Number("CommonKeyValue", uid, "value_int"); }

		// Writes the archive and the message bundle into <data>/<version>/, the version being the
		// digest of what is served, so that a changed master data is downloaded again. Returns it.
		public static string Build(string dataFolder)
		{
			var tables = Directory.GetFiles(Folder, "*.txt")
				.Select(f => Path.GetFileNameWithoutExtension(f))
				.Where(name => name.IndexOf('.') < 0)
				.OrderBy(name => name, StringComparer.Ordinal)
				.Select(name => (name, Tables.FromText(name, Text(Folder, name))))
				.ToArray();
			byte[] archive = Tables.Archive(AssetBundleManager.Decrypt, tables);
			var files = new List<(string name, byte[] bytes)> { (ArchiveName, archive) };
			files.AddRange(Bundles());
			// The sound system's settings file, which the game saves on each data load (SoundManager.ChangeDownloadAssets).
			files.Add(("sound_system", Tables.Bundle(("Tiger_sound.bytes", new byte[0]))));
			string version;
			using (var md5 = MD5.Create())
			{
				foreach (var f in files) md5.TransformBlock(f.bytes, 0, f.bytes.Length, null, 0);
				md5.TransformFinalBlock(new byte[0], 0, 0);
				version = Convert.ToHexString(md5.Hash).Substring(0, 12).ToLowerInvariant();
			}
			string folder = Path.Combine(dataFolder, version);
			Directory.CreateDirectory(folder);
			foreach (var f in files) File.WriteAllBytes(Path.Combine(folder, f.name), f.bytes);
			using (var md5 = MD5.Create())
			{
				File.WriteAllLines(Path.Combine(folder, "assetbundle.index"),
					files.Skip(1).Select(f => f.name + "\t" + f.bytes.Length + "\t" + Convert.ToHexString(md5.ComputeHash(f.bytes))));
			}
			return version;
		}

		// A text of Data/Messages.txt: "\n" is a line break, "{n}" the n-th argument (the PARAM tag).
		static byte[] MessageText(string text)
		{
			return Tables.Text(Regex.Split(text.Replace("\\n", "\n"), @"(\{\d+\})")
				.Select(p => Regex.IsMatch(p, @"^\{\d+\}$") ? (object)Tables.Tag(0x10, ushort.Parse(p.Trim('{', '}'))) : p).ToArray());
		}

		// The message files: each resource of ResourceFiles that a MessageGroup record names, put in
		// its bundle under its file name, holding that group's texts of Data/Messages.txt. A resource
		// naming a .prefab file is a blank prefab in its bundle (models and fields), carrying the parts
		// Data/Prefabs.txt names for it (a tank's model, TankInfo's modelBody, also the locators
		// TankLocator names, as blank children); one naming a .png file is a blank image (icons), as is
		// each home banner's image.
		static IEnumerable<(string name, byte[] bytes)> Bundles()
		{
			var messages = Rows("Messages");
			var files = Rows("ResourceFiles").ToDictionary(r => r["uid"]);
			var parts = Rows("Prefabs");
			var models = Rows("TankInfo").Select(t => t["modelBody"]).ToHashSet();
			var locators = Rows("TankLocator").Where(l => l["name"].Length > 0).Select(l => "/" + l["name"]).ToArray();
			var banners = Rows("HomeBanner").Select(b => new Dictionary<string, string> { ["assetBundleName"] = b["bundle"], ["fileName"] = b["image"] + ".png" });
			var prefabs = files.Values.Where(f => f["fileName"].EndsWith(".prefab", StringComparison.Ordinal) || f["fileName"].EndsWith(".png", StringComparison.Ordinal))
				.Concat(banners).GroupBy(f => f["assetBundleName"])
				.Select(b => (b.Key, Tables.Bundle(b.Select(f => (f["fileName"], System.Text.Encoding.UTF8.GetBytes(string.Join("\n",
					parts.Where(p => p["fileName"] == f["fileName"]).Select(p => p["carries"])
					.Concat(models.Contains(f.GetValueOrDefault("uid", "")) ? locators : new string[0]))))).ToArray())));
			return prefabs.Concat(Rows("MessageGroup")
				.Where(g => files.ContainsKey(g["res_id"].Split(',')[0]))
				.Select(g => (group: g["uid"], file: files[g["res_id"].Split(',')[0]]))
				.GroupBy(x => x.file["assetBundleName"])
				.Select(b => (b.Key, Tables.Bundle(b.Select(x => (x.file["fileName"], Tables.MessageFile(ushort.Parse(x.group),
					messages.Where(m => m["group"] == x.group).Select(m => (uint.Parse(m["id"]), MessageText(m["text"]))).ToArray()))).ToArray()))));
		}
	}
}
