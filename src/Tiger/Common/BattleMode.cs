using System;
using System.Collections.Generic;

namespace Tiger.Common
{
	/// <summary>
	/// The battle mode the player chose and, per mode, the chapter or event and difficulty last
	/// chosen. Saved with the local save data (Instance is its live copy).
	/// </summary>
	[Serializable]
	public class BattleMode
	{
		public enum EN_MODE
		{
			STORY = 0,
			EVENT = 1,
			MULTI = 2,
		}

		public enum Mode
		{
			STORY = 0,
			EVENT = 1,
			MULTI = 2,
			FREE = 3,
			PVP = 4,
		}

		[Serializable]
		public class ModeInfo
		{
			public uint mode;
			public uint id;
			public int index;
		}

		public static BattleMode Instance => Data.Instance.local_save.battle_mode;

		public uint mode;

		public List<ModeInfo> infos = new List<ModeInfo>();

		public List<uint> openChapters = new List<uint>();

		public bool isEvent => mode == (uint)Mode.EVENT;

		public void SetMode(uint mode)
		{
			this.mode = mode;
			LocalSaveData.Save();
		}

		/// <summary>
		/// Selects the mode and remembers its chapter or event id and difficulty.
		/// </summary>
		public void SetModeInfo(uint mode, uint id, int index = 0)
		{
			ModeInfo info = infos.Find(a => a.mode == mode);
			if (info == null)
			{
				info = new ModeInfo { mode = mode };
				infos.Add(info);
			}
			info.id = id;
			info.index = index;
			SetMode(mode);
		}

		/// <summary>
		/// Leaves id and index untouched and returns false when nothing was stored for the mode.
		/// </summary>
		public bool GetModeInfo(uint mode, ref uint id, ref int index)
		{
			ModeInfo info = infos.Find(a => a.mode == mode);
			if (info == null)
			{
				return false;
			}
			id = info.id;
			index = info.index;
			return true;
		}

		public void GetMode(ref uint mode, ref uint id, ref int index)
		{
			mode = this.mode;
			GetModeInfo(this.mode, ref id, ref index);
		}

		public bool IsChapterOpen(uint chapterId)
		{
			return openChapters.Contains(chapterId);
		}

		public void SetChapterOpen(uint chapterId)
		{
			if (!openChapters.Contains(chapterId))
			{
				openChapters.Add(chapterId);
				LocalSaveData.Save();
			}
		}
	}
}
