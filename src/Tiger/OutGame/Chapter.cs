/*
 * Holds one chapter for the stage-select screen: its row from DB.Instance.ChapterInfo, its
 * localized texts, and two stage lists indexed by difficulty (index 0 is read from stage_normal,
 * index 1 from stage_hard). SetNwo or SetTutorial fills it from server data by reloading the table
 * row and wrapping the stages the server sent in Stage objects. Lock state, unlock messages and
 * progress are then read per difficulty. The "unlock effect already shown" flag lives in
 * BattleMode, not in this object.
 */
using System;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using Tiger.Common;
using DBaccessor;
using UnityEngine;

namespace Tiger.OutGame
{
	[Serializable]
	public class Chapter: SortHandler<Chapter>
	{
		[SerializeField]
		private NwoChapter _data;
		[SerializeField]
		private CHAPTERINFO _info;

		[SerializeField]
		private string _indexMsg;
		[SerializeField]
		private string _title;
		[SerializeField]
		private string _synopsis;

		/// <summary>解放条件.[NORMAL/HARD]</summary>
		[SerializeField]
		private string[] _unlock = new string[2];
		/// <summary>ステージ一覧.[NORMAL/HARD]</summary>
		[SerializeField]
		private List<Stage>[] _stageList = new List<Stage>[2];

		public Chapter(uint uid)
		{
			SetTable(uid);
		}

		/// <summary>
		/// Reloads the table row and message texts for uid and replaces both stage lists with empty
		/// ones, so any stages added before this call are dropped.
		/// </summary>
		private void SetTable(uint uid)
		{
			this._info = DB.Instance.ChapterInfo[uid];
			for (var i = 0; i < 2; ++i)
			{
				this._stageList[i] = new List<Stage>();
			}

			// The message lookups read the info property, which returns the _info just assigned
			// above, so the row must be set first.
			this._unlock[0] = Message.MessageManager.Instance .GetMessage(info.unlockMsg_normal);
			this._unlock[1] = Message.MessageManager.Instance .GetMessage(info.unlockMsg_hard);
			this._indexMsg = Message.MessageManager.Instance .GetMessage(info.indexMsg);
			this._title = Message.MessageManager.Instance .GetMessage(info.title);
			this._synopsis = Message.MessageManager.Instance .GetMessage(info.synopsis);
		}

		/// <summary>
		/// A null nwo is stored and leaves the table row and stage lists from the constructor
		/// untouched; otherwise the table row is reloaded for nwo.uid.
		/// </summary>
		public void SetNwo(NwoChapter nwo)
		{
			this._data = nwo;
			if (this._data == null)
			{
				return;
			}

			this.SetTable(this._data.uid);

			if (this._data.normal_stage_list != null)
			{
				// Walks table slots 39 down to 0, so stage_normal and stage_hard need at least 40
				// entries and stages are added in reverse table order. A table id the server did
				// not send is skipped, so only stages present in the server list end up in the
				// list, and IsLock treats an empty list as locked.
				for (var i = 39; i >= 0; --i)
				{
					var stage_id = this.info.stage_normal[i];
					var stage = this._data.normal_stage_list.Find(a => a.stage_id == stage_id);
					if (stage != null)
					{
						this._stageList[0].Add(new Stage(stage));
					}
				}
			}
			if (this._data.hard_stage_list != null)
			{
				for (var i = 39; i >= 0; --i)
				{
					var stage_id = this.info.stage_hard[i];
					var stage = this._data.hard_stage_list.Find(a => a.stage_id == stage_id);
					if (stage != null)
					{
						this._stageList[1].Add(new Stage(stage));
					}
				}
			}
		}

		/// <summary>
		/// Builds the chapter from the single stage nwo: _data becomes an empty NwoChapter, the
		/// table row with uid 100 is loaded, and only the normal list gets the stage.
		/// </summary>
		public void SetTutorial(NwoStage nwo)
		{
			this._data = new NwoChapter();

			this.SetTable(100u);
			this._stageList[0].Add(new Stage(nwo));
		}

		/// <summary>チャプター情報.</summary>
		public CHAPTERINFO info
		{
			get { return this._info; }
		}
		/// <summary>チャプターID.</summary>
		public uint ChapterId
		{
			get { return this._info.uid; }
		}
		/// <summary>番号表示用メッセージ.</summary>
		public string IndexMsg
		{
			get { return this._indexMsg; }
		}
		/// <summary>タイトル.</summary>
		public string Title
		{
			get { return this._title; }
		}
		/// <summary>概要.</summary>
		public string Synopsis
		{
			get { return this._synopsis; }
		}

		/// <summary>難易度別ステージ一覧取得.</summary>
		public List<Stage> GetStageList(int difficulty)
		{
			return this._stageList[difficulty];
		}

		/// <summary>Listが空の場合はロック中.</summary>
		public bool IsLock(int difficulty)
		{
			return (this._stageList[difficulty].Count == 0);
		}

		/// <summary>解放条件</summary>
		public bool IsUnlockEffect()
		{
			return BattleMode.Instance.IsChapterOpen(this.ChapterId);
		}

		public void SetUnlockEffect()
		{
			BattleMode.Instance.SetChapterOpen(this.ChapterId);
		}

		/// <summary>解放条件.[NORMAL/HARD]</summary>
		public string UnlockMsg(int difficulty)
		{
			return this._unlock[difficulty];
		}

		/// <summary>進捗具合.</summary>
		public float GetProgress(int difficulty)
		{
			// max counts, for every nonzero stage id in the table, one for the stage plus one per
			// challenge whose challenge value is nonzero. Any difficulty other than 0 or 1 leaves
			// max at 0.
			var max = 0f;
			switch (difficulty)
			{
				case 0:
					this._info.stage_normal.ForEach(stage_id =>
						{
							if (stage_id != 0)
							{
								DB.Instance.StageInfo[stage_id].challenge_list.ForEach(
									(challenge) => { max += ((challenge.challenge != 0) ? 1 : 0); });
								max += 1;
							}
						});
					break;

				case 1:
					this._info.stage_hard.ForEach(stage_id =>
						{
							if (stage_id != 0)
							{
								DB.Instance.StageInfo[stage_id].challenge_list.ForEach(
									(challenge) => { max += ((challenge.challenge != 0) ? 1 : 0); });
								max += 1;
							}
						});
					break;

				default:
					break;
			}

			// current counts the same units over the stages in _stageList: one per cleared stage
			// plus one per cleared challenge.
			var current = 0f;
			this._stageList[difficulty].ForEach(stage =>
				{
					stage.Challenges.ForEach(
						(challenge) => { current += (challenge.IsCleared ? 1 : 0); });
					current += (stage.IsCleared ? 1 : 0);
				});

			// Example: two table stages with three nonzero challenges each give max 8; one cleared
			// stage with two cleared challenges gives current 3, so the result is 0.375.
			return current/max;
		}
	}
}
