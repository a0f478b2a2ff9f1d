/*
 * Out-of-game stamp picker built on GenericTableControl. Start wires the buttons. LoadData then
 * waits for the Stamp message group, fills dataList with each STAMPINFO row flagged isOutgame and
 * shows page 0. Tapping or holding a stamp sends it as a ChatManager message with the player id,
 * name and stamp id. OnOpen toggles a fade-in or fade-out of the panel. OpenOrClose forces a state
 * and sets isDisableOpen, so while it is forced open the open button does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ChatManager = Tiger.EvdevanJackpot.ChatManager;
using DBaccessor;
using GenericTableControl = Tiger.OutGame.GenericTableControl<Tiger.OutGame.StampIconControl, Tiger.OutGame.Stamp>;
using MessageManager = Message.MessageManager;
using PlayerStatus = Tiger.OutGame.PlayerStatus;
using Sound;

namespace Tiger.OutGame
{
    public class StampChatControl : GenericTableControl
	{
		public ButtonAdapter openButton;
		public CompositeAnimatorGroup openAnimator;
		public bool isOpened = false;

		// アウトゲーム用
		public StampIconControl outputIcon;
		public Text stampText;
		public Text messageText;

        //チャット
        public GuildChatControl guildChatControl;

        // スタンプボタン非表示
        public bool isDisableOpen = false;

		#region Unity処理
		private void Start()
		{
			openButton.onClick.AddListener(OnOpen);
			
			if (prevPage)
			{
				prevPage.onClick.AddListener(OnPrevPage);
			}
			
			if (nextPage)
			{
				nextPage.onClick.AddListener(OnNextPage);
			}
			
			onHold.AddListener(OnStampButton);
			onSelect.AddListener(OnStampButton);
			
			StartCoroutine(LoadData());
		}

		IEnumerator LoadData()
		{
			yield return MessageManager.Instance.LoadGroup(MESSAGEGROUP.Defs.Stamp);
			
			// Both loops start at index 1, so row 0 of StampInfo never takes part in either the
			// log pass or the build pass.
			for (int i = 1; i < DB.Instance.StampInfo.GetSize(); i++)
			{
				STAMPINFO info = DB.Instance.StampInfo.GetData(i);
				if (info.isOutgame != 0)
				{
					Debug.LogFormat(@"StampInfo: {0}, {1}, {2}, {3}, {4}, {5}", i, name, info.uid, info.res, info.isIngame, info.isOutgame);
				}
			}
			dataList = new List<Stamp>();

			for (int i = 1; i < DB.Instance.StampInfo.GetSize(); i++)
			{
				Stamp wk = new Stamp(DB.Instance.StampInfo.GetData(i));

				if (wk.info.isOutgame != 0)
				{
					dataList.Add(wk);
				}
			}
			
			maxSize = dataList.Count;
			
			yield return StartCoroutine(SetPage(0));
		}

		private void OnStampButton(StampIconControl stampButton)
		{
			Debug.Log("stamp = " + stampButton.stamp);

			// The message text is "stamp:" followed by the id, such as "stamp:12", and the id is
			// also passed as a separate argument.
			ChatManager.Instance.SendChatMessage(PlayerStatus.current.playerIdValue, PlayerStatus.current.playerName.Value, "stamp:" + stampButton.stamp.stamp_id, stampButton.stamp.stamp_id);
		}

		/// <summary>
		/// Step for the normalized scroll position. With 14 stamps it is 1/(14-10) = 0.25. With 10
		/// or fewer it is 0, so the page buttons do not move the view.
		/// </summary>
		private float scrollAdd()
		{
			if (maxSize > 10)
			{
				float add = 1.0f / (maxSize-10);
				return add;
			}
			return 0.0f;
		}

		private void OnPrevPage()
		{
			MovePage(1.0f);
		}

		private void OnNextPage()
		{
			MovePage(-1.0f);
		}

		/// <summary>
		/// Previous adds the step and next subtracts it, because a normalized position of 0 is the
		/// left end.
		/// </summary>
		private void MovePage(float dir)
		{
			float add = scrollAdd() * dir;
			float position = scrollView.horizontalNormalizedPosition + add;
			
			scrollView.horizontalNormalizedPosition = position;
		}

		private void OnOpen()
		{
			if( isDisableOpen )
				return;

			isOpened = !isOpened;
			StartCoroutine(_OnOpen(isOpened));
        }

		/// <summary>
		/// スタンプの表示・非表示
		/// </summary>
		private IEnumerator _OnOpen(bool isOpen)
		{
			SoundManager.PlaySE(isOpen ? SOUNDSE.Defs.SE_1061_UI_SYS_06 : SOUNDSE.Defs.SE_5002_CH_TXT);			
			yield return (isOpen ? openAnimator.FadeIn() : openAnimator.FadeOut()).onComplete.ToYieldInstruction();	// 完了待ち
		}

		/// <summary>
		/// スタンプチャットを強制的に開閉する
		/// </summary>
		/// <param name="isOpen">If set to <c>true</c> is open.</param>
		public void OpenOrClose( bool isOpen )
		{
			// isOpened is left unchanged here, so the next OnOpen toggles from its earlier value.
			isDisableOpen = isOpen;
			StartCoroutine(_OpenOrClose(isOpen));
        }

        IEnumerator _OpenOrClose( bool isOpen )
        {
			SoundManager.PlaySE(isOpen ? SOUNDSE.Defs.SE_1061_UI_SYS_06 : SOUNDSE.Defs.SE_5002_CH_TXT);			
			CompositeAnimatorGroup fade = (isOpen ? openAnimator.FadeIn() : openAnimator.FadeOut());
            yield return fade.onComplete.ToYieldInstruction();  // 完了待ち
        }

		/// <summary>
		/// Forces the scroll view active on every frame, which undoes anything else that turns it
		/// off.
		/// </summary>
		public void Update()
		{
			scrollView.gameObject.SetActive(true);
		}
		#endregion
	}
}
