// Stand-in for CRIWARE ADX2's CriAtom: the table of loaded cue sheets and the category volumes.
// A cue sheet's ACB is read in a plain text form: one cue a line, "<cue id> <cue name> <seconds>"
// (seconds 0 or less: the cue never ends by itself). Nothing is decoded or played aloud.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class CriAtom
{
	internal class Cue
	{
		public int id;
		public string name;
		public float length;
	}

	internal class CueSheet
	{
		public List<Cue> cues = new List<Cue>();

		public Cue Find(int id)
		{
			return cues.Find(c => c.id == id);
		}

		public Cue Find(string name)
		{
			return cues.Find(c => c.name == name);
		}
	}

	static readonly Dictionary<string, CueSheet> cueSheets = new Dictionary<string, CueSheet>();
	static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

	// A relative file name is looked up where the game keeps its sound files: the built-in
	// StreamingAssets, or the downloaded files once CriWare.downloadAssets is on.
	public static void AddCueSheet(string name, string acbFile, string awbFile)
	{
		string path = acbFile;
		if (!Path.IsPathRooted(path))
		{
			path = Path.Combine(CriWare.downloadAssets ? Application.persistentDataPath : Application.streamingAssetsPath, acbFile);
		}
		if (!File.Exists(path))
		{
			Debug.LogError("[CRIWARE] ACB file not found: " + path);
			return;
		}
		cueSheets[name] = Parse(File.ReadAllBytes(path));
	}

	public static void AddCueSheet(string name, byte[] acbData, string awbFile, object binder)
	{
		if (acbData == null)
		{
			Debug.LogError("[CRIWARE] no ACB data for cue sheet " + name);
			return;
		}
		cueSheets[name] = Parse(acbData);
	}

	public static void RemoveCueSheet(string name)
	{
		cueSheets.Remove(name);
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		categoryVolumes[name] = volume;
	}

	internal static CueSheet GetCueSheet(string name)
	{
		CueSheet sheet;
		return name != null && cueSheets.TryGetValue(name, out sheet) ? sheet : null;
	}

	static CueSheet Parse(byte[] data)
	{
		var sheet = new CueSheet();
		foreach (var line in Encoding.UTF8.GetString(data).Split('\n'))
		{
			var cols = line.Trim().Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
			int id;
			float length;
			if (cols.Length < 3 || !int.TryParse(cols[0], out id) || !float.TryParse(cols[2], NumberStyles.Float, CultureInfo.InvariantCulture, out length))
				continue;
			sheet.cues.Add(new Cue { id = id, name = cols[1], length = length });
		}
		return sheet;
	}
}
