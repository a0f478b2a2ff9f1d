/*
 * Steps through a list of talk lines one at a time on a fixed set of BattleCharaTalkUI slots, with
 * an optional voice per line. StartTalk loads the list and priority and enters PLAY; the owner
 * then calls UiUpdate every frame, which advances only after more than TALK_WAIT seconds since the
 * last step and while no voice is playing. NextTalk fills the next slot in round-robin order,
 * hides the slot used MAX_COUNT lines earlier, and after the last line hides every slot and
 * switches to END. Priority keeps the last value given to StartTalk even after the talk ends.
 */
using System.Collections.Generic;
using Tiger.InGame.UI;
using UnityEngine;


namespace Tiger.InGame
{
	/// <summary>
	/// 戦闘中ボイスを流すクラスの基底クラス
	/// </summary>
	public class BattleCharaTalkUIController
	{
		/// <summary>
		/// 再生ステート
		/// </summary>
		protected enum CharaTalkUIState
		{
			NONE,                               //	なにもしない
			PLAY,                               //	再生
			END
		}

        public const string DISABLE_VOICE_ID = "";

        public const int DISABLE_VOICE_GROUP = -1;

        protected const int                                             MAX_COUNT               = 5;
		protected const float                                           TALK_WAIT               = 1.5f;


		protected CharaTalkUIState                                      _state                  = CharaTalkUIState.NONE;
		protected float                                                 _waitTime               = 0.0f;
		protected int                                                   _talkIndex              = 0;

		protected List<BattleCharaTalkManager.CharaTalkData>            _charaTalkData          = new List<BattleCharaTalkManager.CharaTalkData>();
		protected List<BattleCharaTalkUI>                               _charaTalkUIList        = null;

		private int                                                     _priority;                                              //  再生中のプライオリティ

		private BattleCharaSound                                        _sound                  = null;
		private bool                                                    _isMute                 = false;

        /// <summary>
        /// 再生中のプライオリティを返す
        /// </summary>
        /// <value>The priority.</value>
        public int                                                      Priority                { get { return _priority; } }

        /// <summary>
        /// 再生中かチェックする
        /// </summary>
        /// <returns><c>true</c> if is playing this instance; otherwise, <c>false</c>.</returns>
        public bool IsPlaying()
		{
			return CharaTalkUIState.PLAY == _state;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="uiList">User interface list.</param>
		/// <param name="sound">Sound.</param>
		public void Initialize(List<BattleCharaTalkUI> uiList, BattleCharaSound sound)
		{
			_charaTalkUIList = uiList;
			_sound = sound;
		}

		/// <summary>
		/// 再生開始
		/// </summary>
		/// <param name="list">List.</param>
		public void StartTalk(List<BattleCharaTalkManager.CharaTalkData> list,int priority = 0,bool isMute = false)
		{
            // A fresh start begins at TALK_WAIT so the first line shows on the first update with
            // positive deltaTime; interrupting a running talk clears its slots and waits the full
            // TALK_WAIT first.
            float time = TALK_WAIT;
            _priority = priority;
            _isMute = isMute;

            if (_state == CharaTalkUIState.PLAY)
            {
                ResetAllUI();
                time = 0.0f;
            }
			_state = CharaTalkUIState.PLAY;
			// The caller's list is kept, not copied.
			_charaTalkData = list;
			_talkIndex = 0;
			_waitTime = time;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void UiUpdate()
		{
			if (_state != CharaTalkUIState.PLAY)
			{
				return;
			}

			_waitTime += Time.deltaTime; 
			bool isPlaying = false;
			if (null != _sound)
			{
				isPlaying = _sound.IsPlayVoice();
			}

			// Each line stays for more than TALK_WAIT seconds and until its voice ends; the timer
			// restarts after every step, including the one that ends the talk.
			if (TALK_WAIT < _waitTime && !isPlaying)
			{
				NextTalk();
				_waitTime = 00.0f;
			}
		}

		/// <summary>
		/// 次のボイスを再生する。
		/// 全てのボイスを再生し終えたら終了
		/// </summary>
		private void NextTalk()
		{
			int maxCount = _charaTalkData.Count;
			//	最後のボイスが終わったら終了
			if (maxCount <= _talkIndex)
			{
				ResetAllUI();
				_state = CharaTalkUIState.END;
				return;
			}
			//	ページが変わるタイミングで前のページのキャラは消す
			int tempNum = 	((MAX_COUNT <= _talkIndex) ? (_talkIndex - MAX_COUNT) % _charaTalkUIList.Count : -1);
			if (0 <= tempNum)
			{
				_charaTalkUIList[tempNum].SetDisp(false,true);
			}

			int uiIndex = _talkIndex % _charaTalkUIList.Count;
			_charaTalkUIList[uiIndex].SetCharaImage(_charaTalkData[_talkIndex].charaResourceUid);
			_charaTalkUIList[uiIndex].SetTalkText(Message.MessageManager.Instance.GetMessage(_charaTalkData[_talkIndex].messageId));
			// Using the line index as sibling index puts newer lines after older ones in the
			// hierarchy, so they draw on top.
			_charaTalkUIList[uiIndex].SetDisp(true,false,_talkIndex);
			// ボイスミュートをするかチェック

			if (!_isMute && null != _sound)
            {
                string voiceId = _charaTalkData[_talkIndex].voiceId;
                int voiceGroup = _charaTalkData[_talkIndex].voiceGroup;
                // A voice is requested only for a non-empty voice id and a group of 0 or more.
                if (!string.Empty.Equals(voiceId) && DISABLE_VOICE_GROUP < voiceGroup)
                {
                    _sound.PlayVoice(voiceGroup, voiceId);
                }
			}
			++_talkIndex;
		}



		/// <summary>
		/// 再生終了時にUIを消す
		/// </summary>
		private void ResetAllUI()
		{
			for (int i = 0; i < _charaTalkUIList.Count; ++i)
			{
				_charaTalkUIList[i].SetDisp(false,true);
			}
		}
	}
}
