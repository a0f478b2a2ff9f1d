/*
 * Saves Data's live local save, checks that the file lands in the data folder's files directory
 * with neither a leading brace nor the uuid readable in its bytes, then loads it back into a fresh
 * copy and compares the fields.
 */
using System.IO;
using System.Reflection;
using System.Text;
using Tiger.Common;
using UnityEngine;
using Xunit;

// The local save as the game keeps it: Data's live copy, encrypted in the Android files folder.
public class SaveTests : GameTest
{
	[Fact]
	public void SaveThenLoadRestoresTheLiveCopy()
	{
		var data = new GameObject("Data").AddComponent<Data>();
		data.local_save.uuid = "player-1";
		data.local_save.tutorial_progress = 400;
		data.local_save.bgm_volume = 0.25f;
		data.local_save.push_notification = false;
		LocalSaveData.Save();

		string path = LocalSaveData.GetPath();
		Assert.Equal(Path.Combine(DataPath, "files"), Path.GetDirectoryName(path));
		byte[] bytes = File.ReadAllBytes(path);
		Assert.NotEqual((byte)'{', bytes[0]);
		Assert.DoesNotContain("player-1", Encoding.UTF8.GetString(bytes));

		// A blank live copy replaces the saved one, so the values asserted next can only have come
		// back from the file through Load.
		data.local_save = new LocalSaveData();
		Assert.True(LocalSaveData.Load());
		Assert.Equal("player-1", LocalSaveData.Instance.uuid);
		Assert.Equal(400u, LocalSaveData.Instance.tutorial_progress);
		Assert.Equal(0.25f, LocalSaveData.Instance.bgm_volume);
		Assert.False(LocalSaveData.Instance.push_notification);
	}
}
