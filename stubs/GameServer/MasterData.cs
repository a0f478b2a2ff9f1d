// Stand-in for the game server's master data: the plain-text tables of Master/ (layout in
// Tables.FromText; a table is Master/<Table>.txt plus any Master/<Table>.<part>.txt, whose records are
// added after it under the same column line) written into the game's encrypted master-data archive
// in the server's data folder, where the game downloads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

		public static void Build(string dataFolder)
		{
			var tables = Directory.GetFiles(Folder, "*.txt")
				.Select(f => Path.GetFileNameWithoutExtension(f))
				.Where(name => name.IndexOf('.') < 0)
				.Select(name => (name, Tables.FromText(name, Text(Folder, name))))
				.ToArray();
			File.WriteAllBytes(Path.Combine(dataFolder, ArchiveName), Tables.Archive(AssetBundleManager.Decrypt, tables));
		}
	}
}
