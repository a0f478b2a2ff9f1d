using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Tiger.InGame
{
	/// <summary>
	/// キャラクターのシートを管理するクラス
	/// </summary>
	public class BattleCharaSound : MonoBehaviour
	{

		//	読み込んだサウンドグループリスト
		private List<int> groupIdList = new List<int>();

		/// <summary>
		/// サウンドグループのロード
		/// </summary>
		/// <returns>The group.</returns>
		/// <param name="setGroupId">Set group identifier.</param>
		public IEnumerator SetupGroup(int setGroupId)
		{
			if (!DBaccessor.DB.Instance.SoundGroup.HasUIDRecord((uint)setGroupId))
			{
				yield break;
			}
			// A group id already in the list is skipped, so each group is loaded once and unloaded
			// once in End.
			if (groupIdList == null || groupIdList.Contains(setGroupId))
			{
				yield break;
			}
			// The id is recorded before the load finishes, so a second call for the same group
			// during loading returns at once without waiting for it.
			groupIdList.Add(setGroupId);

			//	ページ切り替え時の読み込みが非同期で待たなければいけない
			bool loaded = false;
			// The sound load runs as an observable and sets a flag, and the loop below polls that
			// flag each frame until the load reports completion.
			yield return Observable
				.FromCoroutine(_ => Sound.SoundManager.Load(setGroupId))
				.Subscribe(_ =>
				{
					loaded = true;
				}).AddTo(this);
			while(!loaded)
			{
				yield return null;
			}
		}

		/// <summary>
		/// 複数のサウンドグループ読み込み
		/// </summary>
		/// <returns>The group.</returns>
		/// <param name="setGroupIdList">Set group identifier list.</param>
		public IEnumerator SetupGroup(List<int> setGroupIdList)
		{
			for (int i = 0; i < setGroupIdList.Count; i++)
			{
				// Groups load one after another, and each waits for the previous load to finish.
				yield return StartCoroutine(SetupGroup(setGroupIdList[i]));
			}
		}

		//	終了処理
		private void OnDestroy()
		{
			End();
		}

		//	終了
		public void End()
		{
			// The voice is stopped before the groups are released, so no cue keeps playing from an
			// unloaded group.
			StopVoice();
			//	キャラのグループをリリース
			if (!ArrayExtentions.IsNullOrEmpty(groupIdList))
			{
				for (int i = 0; i < groupIdList.Count; ++i)
				{
					Sound.SoundManager.Unload(groupIdList[i]);
				}
			}
			// Clearing the list lets a later SetupGroup load the same groups again.
			groupIdList.Clear();
		}

		/// <summary>
		/// ボイス再生
		/// </summary>
		/// <param name="group">Group.</param>
		/// <param name="cueName">Cue name.</param>
		public void PlayVoice(int group, string cueName)
		{
			// Any current voice is stopped even when the requested group is not loaded, so a
			// rejected request still silences the previous line.
			StopVoice();

			// Only groups loaded through SetupGroup may play; other groups are ignored.
			if (ArrayExtentions.IsNullOrEmpty(groupIdList) ||
				!groupIdList.Contains(group))
			{
				return;
			}
			Sound.SoundManager.PlayVoice(group, cueName);
		}

		/// <summary>
		/// ボイス停止.
		/// </summary>
		public void StopVoice()
		{
			Sound.SoundManager.StopVoice();
		}

		/// <summary>
		/// ボイスが再生中かチェック
		/// </summary>
		/// <returns><c>true</c> if this instance is play voice; otherwise, <c>false</c>.</returns>
		public bool IsPlayVoice()
		{
			return Sound.SoundManager.IsPlayVoice();
		}
	}
}
