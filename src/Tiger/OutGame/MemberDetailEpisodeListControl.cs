/*
 * Builds the episode list dialog for one character. StartSetup cancels any earlier build and runs
 * Setup through UniRx. Setup loads the talk text group if needed, destroys old rows and clones the
 * dataBase template under dataStage once for each of the character's entries in the network talk
 * list. setup turns true only when the build finishes, and Open refuses until then. The text group
 * is unloaded on destroy only if this component loaded it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static DBaccessor.MESSAGEGROUP;
using Message;
using Tiger.Common;
using UniRx;

namespace Tiger.OutGame
{

public class MemberDetailEpisodeListControl : MonoBehaviour
{
	public DialogControl dialogControl;

	public GameObject dataStage;
	public GameObject dataBase;
	public Text nonLabel;

	private bool setup = false;
	private IDisposable loadCoroutine = null;
	/// <summary>
	/// True only when Setup loaded the talk text group itself, so OnDestroy unloads only what this
	/// component loaded.
	/// </summary>
	private bool loadedGroup = false;

	private List<MemberDetailEpisodeListData> dataList = new List<MemberDetailEpisodeListData>();

	public void StartSetup(uint charaUid, int charaLv)
	{
		// A zero uid or missing row template leaves the current list and its state untouched.
		if (charaUid == 0 || dataStage == null || dataBase == null) { return; }
		setup = false;

		// Cancels an earlier build, so quick character changes cannot mix rows from two
		// characters.
		StopAllCoroutines();
		if (loadCoroutine != null) { loadCoroutine.Dispose(); }
		// setup becomes true when the Setup coroutine completes.
		loadCoroutine = Observable.FromCoroutine(_ => Setup(charaUid, charaLv))
			.Subscribe(_ => setup = true)
			.AddTo(this);
	}

	// Unityイベント用.
	public void Open()
	{
		if (!setup || dialogControl == null) { return; }
		dialogControl.Show();
	}

	/// <summary>
	/// エピソード一覧が開いているか
	/// </summary>
	public bool IsOpen()
	{
		return dialogControl != null && dialogControl.isActiveAndEnabled;
	}

	void OnDestroy()
	{
		if (loadedGroup) { Message.MessageManager.Instance.UnloadGroup(Defs.TalkText); }
		if (loadCoroutine != null) { loadCoroutine.Dispose(); }
	}

	private IEnumerator Setup(uint charaUid, int charaLv)
	{
		if (!Message.MessageManager.Instance.IsReadyGroup(Defs.TalkText))
		{
			loadedGroup = true;
			yield return Message.MessageManager.Instance.LoadGroup(Defs.TalkText);
		}

		ListClear();

		// Keeps only talk entries whose TalkInfo character matches charaUid; null when no talk
		// list exists.
		List<Caltenex.WebNetwork.NwoTalkinfo> talkinfolist = (Data.Instance.network_data.talk_info_list != null)? Data.Instance.network_data.talk_info_list.FindAll(a => DBaccessor.DB.Instance.TalkInfo.get_Chara(a.talk_id) == charaUid): null;

		if (!talkinfolist.IsNullOrEmpty())
		{
			for (int loop = 0; loop < talkinfolist.Count; loop++)
			{
				GameObject obj = Instantiate(dataBase, dataStage.transform);
				MemberDetailEpisodeListData data = (obj != null)? obj.GetComponent<MemberDetailEpisodeListData>(): null;
				if (data != null)
				{
					// Every row is passed as unlocked.
					data.SetEpisode(talkinfolist[loop].talk_id, talkinfolist[loop].is_new, true);
					obj.SetActive(true);
					dataList.Add(data);
				}
			}
		}
		if (nonLabel != null)
		{
			nonLabel.text = Message.MessageManager.Instance.GetMessage(18557);
			// The empty-list message shows only when no entries were found.
			nonLabel.gameObject.SetActive(talkinfolist.IsNullOrEmpty());
		}

	}

	private void ListClear()
	{
		if (dataList == null) { return; }
		for (int loop = 0; loop < dataList.Count; loop++)
		{
			Destroy(dataList[loop].gameObject);
		}
		dataList.Clear();
	}

}

}
