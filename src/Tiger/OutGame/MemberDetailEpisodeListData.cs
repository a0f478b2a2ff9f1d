/*
 * Shows one episode row: SetEpisode stores the talk id, sets the new badge and composes the text
 * as episode number, a space, then title, from TalkInfo message ids. Clicking passes the id to
 * Talk3DControl and loads the Talk3D scene. Lock visuals are applied one frame after each enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DBaccessor;
using Message;
using Tiger.Common;

namespace Tiger.OutGame
{
public class MemberDetailEpisodeListData : MonoBehaviour {

	public Text displayText;
	public GameObject newBadge;
	public GameObject lockIcon;
	public GameObject disable;
	public Button episodeButton;

	private uint talkId = 0;
	private bool unlock = false;

	public void SetEpisode(uint setTalkId, bool setNew, bool srtUnlock) {
		talkId = setTalkId;
		// A zero id or missing text leaves the badge, unlock flag and text unchanged.
		if (!IsCanSet())					return;
		if (newBadge != null)				newBadge.SetActive(setNew);
		unlock = srtUnlock;

		// Cleared because the two setters below append.
		displayText.text = null;
		SetEpisodeNum();
		SetEpisodeName();
	}

	void Start()
	{
		if (episodeButton != null)
		{
			episodeButton.onClick.AddListener(OnEpisodeButton);
		}
	}
	private void OnEnable()
	{
		StartCoroutine(SetUnkoclDisplay());
	}
	private IEnumerator SetUnkoclDisplay()
	{
		// If the clone is already active, OnEnable runs inside Instantiate, before SetEpisode sets
		// unlock. Waiting one frame lets the real value be read.
		yield return null;

		if (lockIcon != null) { lockIcon.SetActive(!unlock); }
		if (disable != null) { disable.SetActive(!unlock); }
	}

	private void SetEpisodeNum() {
		 if (!IsCanSet()) { return; }
		displayText.text += Message.MessageManager.Instance.GetMessage(DB.Instance.TalkInfo.get_EpNumber(talkId)) + " ";
	}
	private void  SetEpisodeName() {
		 if (!IsCanSet()) { return; }
		displayText.text +=  Message.MessageManager.Instance.GetMessage(DB.Instance.TalkInfo.get_EpTitle(talkId));
	}

	private bool IsCanSet() {
		return (talkId != 0 && displayText != null);
	}

	void OnEpisodeButton() {
		// Ignored for an unset row or while input is blocked.
		if (talkId == 0 || GameControl.IsBlocked()) return;

		Talk3DControl.SetEpisodeId(talkId);
		GameControl.GotoScene("Talk3D", false, true, true, HeaderControl.StaminaType.Stamina, 1, 0);
	}

}

}
