/*
 * In-game stamp picker and display. The picker lists STAMPINFO rows flagged isIngame, sends the
 * chosen stamp over a Photon RPC, then toggles the panel. A received stamp shows in the speech
 * balloon for its sender's deck slot. OnStampReceive maps the Photon actor to a deck index, sets
 * the image, plays the "open" animation and records an erase time, and Update plays "close" once
 * that time has passed. stampEraseTimeArray and isStampDisplay run parallel to stampBallonList and
 * get their size in Start, so the balloon list must be filled before Start and stay the same
 * length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Tiger.EvdevanJackpot;
using GenericTableControl = Tiger.OutGame.GenericTableControl<Tiger.OutGame.StampIconControl, Tiger.OutGame.Stamp>;
using Tiger;
using Tiger.Photon;

namespace Tiger.OutGame
{
	public class StampChatIngameControl : GenericTableControl
    {
        /// <summary>
        /// Each balloon is shown for five seconds, measured with Time.time, so it follows Unity's
        /// scaled time.
        /// </summary>
        static float kStampDispSecond = 5.0f;

        public ButtonAdapter openButton;
        public CompositeAnimatorGroup openAnimator;
        public bool isOpened = false;

		// ゲーム内
		public List<Image>	stampBallonList = new List<Image>();
		private float[]		stampEraseTimeArray;
		private bool[]		isStampDisplay;
		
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
			
			// 通信受信とイベントを作る
			Tiger.Photon.PhotonManager photonManager = Tiger.Photon.PhotonManager.Instance;
			// Without a PhotonManager no receive callback is registered, and no balloons ever
			// appear.
			if (photonManager != null)
			{
				photonManager.SetChatReceiveCallBack(OnStampReceive);
			}
			
			stampEraseTimeArray = new float[stampBallonList.Count];
			isStampDisplay		= new bool[stampBallonList.Count];
			
			StartCoroutine(LoadData());
        }

		IEnumerator LoadData()
		{
			yield return Message.MessageManager.Instance.LoadGroup(DBaccessor.MESSAGEGROUP.Defs.Stamp);

			for (int i = 1; i < DBaccessor.DB.Instance.StampInfo.GetSize(); i++)
			{
				DBaccessor.STAMPINFO info = DBaccessor.DB.Instance.StampInfo.GetData(i);
				if (info.isIngame != 0)
				{
					Debug.LogFormat(@"StampInfo: {0}, {1}, {2}, {3}, {4}, {5}", i, name, info.uid, info.res, info.isIngame, info.isOutgame);
				}
			}

			dataList = new List<Stamp>();

			for (int i = 1; i < DBaccessor.DB.Instance.StampInfo.GetSize(); i++)
			{
				Stamp wk = new Stamp(DBaccessor.DB.Instance.StampInfo.GetData(i));

				if (wk.info.isIngame != 0)
				{
					dataList.Add(wk);
				}
			}

			maxSize = dataList.Count;

			yield return StartCoroutine(SetPage(0));
		}

		/// <summary>
		/// The stamp is sent, and then OnOpen toggles the panel. A stamp is picked while the panel
		/// is open, so this normally closes it.
		/// </summary>
		private void OnStampButton(StampIconControl stampButton)
		{
			Debug.Log("OnStampButton() : stamp = " + stampButton.stamp.stamp_id);

			// Chatの送信に置き換え
			Tiger.Photon.PhotonManager photonManager = Tiger.Photon.PhotonManager.Instance;
			if (photonManager != null)
			{
				photonManager.SendRPCChatMessage( PlayerStatus.current.playerName.Value, (uint)stampButton.stamp.stamp_id );
			}
			
			// 呼び出し
			OnOpen();
		}

        private void OnStampReceive(int actorIndex, string playerName, uint stampInfoUid)
        {
            Debug.Log("OnStampReceive() : stampInfoUid = " + stampInfoUid);

            int deckIndex = Tiger.Photon.LobbyData.Instance.PhotonActorConvertDeckIndex(actorIndex); // Photon ID -> Deck ID

            // Only the upper bound is checked, so PhotonActorConvertDeckIndex must return a
            // non-negative index.
            if (deckIndex < stampBallonList.Count && stampBallonList[deckIndex] != null)
            {
                uint res = DBaccessor.DB.Instance.StampInfo.get_res( stampInfoUid );
                // A resource id of 0 means the stamp has no image, and the message is ignored.
                if( res != 0 )
                {
                    GameObject go = stampBallonList[deckIndex].gameObject;
                                        
                    go.SetActive( true );

                    // 追加したHierarchy上に吹き出しを作る
                    ImageCache.SubscribeToImage
                       ( go.GetChildren()
                           .GetComponent<Image>(), DBaccessor.DB.Instance.StampInfo.get_res( stampInfoUid ) );

                    // 画像のアルファをフルにする
                    go.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    // Both the balloon frame and its child image are set fully opaque, whatever
                    // alpha an earlier close animation left.
                    go.GetChildren().GetComponent<Image>().color = new Color(1, 1, 1, 1);

                    // アニメーションを開始
                    go.GetComponentsInChildren<CompositeAnimator>().Find(a => a.group == "open").Replay();

                    // 滞在時間設定
                    stampEraseTimeArray[deckIndex] = Time.time + kStampDispSecond;
                    // Another stamp for the same slot replaces the image and pushes the erase time
                    // five seconds past the new arrival.
                    isStampDisplay[deckIndex] = true;
                }
            }
        }


		/// <summary>
		/// The flag is cleared before the close animations start, so each display ends with one
		/// close. Every CompositeAnimator under the balloon whose group is "close" is replayed.
		/// </summary>
		void Update()
		{
			for(int i=0; i<stampEraseTimeArray.Length; i++)
			{
				if( isStampDisplay[i] && Time.time > stampEraseTimeArray[i] )
				{

					isStampDisplay[i] = false;

					// 指定時間が過ぎたのでフェードアウト開始
					stampBallonList[i].gameObject.GetComponentsInChildren<CompositeAnimator>().ToObservable().Where(a => a.group == "close").Subscribe(a =>
					{
						a.Replay();
					});
                }
			}
		}
		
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
		
		private void MovePage(float dir)
		{
			float add = scrollAdd() * dir;
			float position = scrollView.horizontalNormalizedPosition + add;
			
			scrollView.horizontalNormalizedPosition = position;
		}
		
		private void OnOpen()
		{
            isOpened = !isOpened;
			StartCoroutine(OnOpenChat(isOpened));
		}

        /// <summary>
        /// After the fade finishes, the GameControl block object is cleared on both opening and
        /// closing.
        /// </summary>
        IEnumerator OnOpenChat( bool isOpen )
        {
            yield return (isOpen ? openAnimator.FadeIn() : openAnimator.FadeOut()).onComplete.ToYieldInstruction();   // 完了待ち

            // 要らなくなったので、SetBlockControlを解除する
            GameControl.SetBlockObject( null );
        }
		#endregion
	}
}
