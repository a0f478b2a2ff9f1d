/*
 * Fills one stage-select icon from a Stage and keeps its reset countdown current. SetData writes
 * each widget in turn and skips any that is left unassigned in the inspector. It also stores the
 * stage, so the one-second timer started in Awake can rebuild the countdown text through
 * UpdateRemain. The countdown runs only while the stage's RemainTime is 0 and its restore time is
 * still ahead. Once that time has passed, SetData disables the button and sets a flag that stops
 * further updates.
 */
namespace Tiger.OutGame.StageSelect
{
    using DBaccessor;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using Tiger.Common;
    using Message;
    using UniRx;

    public class StageIconControl : MonoBehaviour, IDataHandler<Stage>
    {
        [SerializeField]
        Image          _bannerBase      = null;
        [SerializeField]
        Image          _typeIcon        = null;
        [SerializeField]
        Text           _index           = null;
        [SerializeField]
        Text           _title           = null;
        [SerializeField]
        Image          _bossImage       = null;
        [SerializeField]
        GameObject     _staminaLabel    = null;
        [SerializeField]
        Text           _stamina         = null;
        [SerializeField]
        Image[]        _medals          = null;
        [SerializeField]
        GameObject     _storyLabel      = null;
        [SerializeField]
        GameObject     _newLabel        = null;
        [SerializeField]
        Image          _progressLabel   = null;
        [SerializeField]
        GameObject     _campaignStamina = null;
        [SerializeField]
        GameObject     _campaignDrop    = null;
        [SerializeField]
        Text           _remain          = null;
        [SerializeField]
        ButtonAdapter  _button          = null;

        // recommendedLevel
        [SerializeField]
        Image          _recommendedImage = null;
        [SerializeField]
        Text           _recommendedLevel = null;
        
        #region Properties
        /// <summary>
        /// The stage last passed to SetData; UpdateRemain returns early while it is null.
        /// </summary>
        Stage _stage    = null;
        /// <summary>
        /// Set when SetData finds the restore time already passed; while it is true, UpdateRemain
        /// leaves the text alone.
        /// </summary>
        bool  _nonReset = false;
        public Stage Data { get { return _stage; } }

        public ButtonAdapter Button { get { return _button; } }
        #endregion


        #region Methods
        private void Awake()
        {
            // Ticks once a second for the component's lifetime; AddTo(this) disposes the
            // subscription when this component is destroyed.
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Subscribe(_ => {
                    UpdateRemain();
                })
                .AddTo(this);
        }

		public void SetData(Stage data)
		{
			// A null stage leaves the icon showing whatever it had before.
			if (null == data) { return; }

			_stage = data;

            bool isStory = _stage.IsStory;
            
            // フレーム
            if (null != _bannerBase)
            {
                uint id = isStory ? 600015u : 600014u;
                
                ImageCache.SubscribeToImage(_bannerBase, id, false);
            }

            // 属性
            if (null != _typeIcon)
            {
                ImageCache.SubscribeToImage(_typeIcon, 
                    DB.Instance.AttributeType.icon(_stage.info.attribute),
                    false);
            }

            // ステージ番号
            if (null != _index)
            {
                _index.text = _stage.IndexMsg;
            }

            // タイトル
            if (null != _title)
            {
                _title.text = _stage.Title;
            }

            // BOSS
            if (null != _bossImage)
            {
                // The boss image is shown for any nonzero id, but the sprite is only requested
                // when the id is positive.
                _bossImage.gameObject.SetActive(0 != _stage.info.bossImage);
                if (0 < _stage.info.bossImage)
                {
                    ImageCache.SubscribeToImage(_bossImage, _stage.info.bossImage, false);
                }
            }

            // 必要スタミナ
            if (null != _stamina)
            {
                int stamina = _stage.CostStamina;
                // The same campaign id also drives the _campaignStamina label below. With a cost
                // of 15 the shown value is 15 / 2 = 7, because integer division drops the
                // remainder.
                if (CampaignManager.IsCampaign(2001u, data.BattleMode))
                {
                    stamina = stamina / 2;
                }

                _stamina.text = stamina.ToString();
            }

            // ミッション
            if (null != _medals)
            {
                // With fewer than three medal images, SetData returns here, so nothing after this
                // block is set.
                if (_medals.Length < 3) { return; }

                // There is one medal per challenge, by index. A medal is hidden for an invalid
                // challenge and otherwise shows the cleared or uncleared sprite.
                for (int i = 0; i < _stage.Challenges.Length; ++i)
                {
                    bool isValid = _stage.Challenges[i].IsValid;
                    bool isCleared = _stage.Challenges[i].IsCleared;

                    _medals[i].gameObject.SetActive(isValid);

                    if (isValid)
                    {
                        uint id = isCleared ? 600011u : 600010u;

                        ImageCache.SubscribeToImage(_medals[i], id, false);
                    }
                }
            }

            // ストーリー
            if (null != _storyLabel)
            {
                _storyLabel.SetActive(isStory);
            }

            // NEW
            if (null != _newLabel)
            {
                _newLabel.SetActive(_stage.IsNew);
            }

            // 進捗
            if (null != _progressLabel)
            {
                // Complete takes precedence over cleared; when a stage is neither, the label is
                // hidden.
                if (_stage.IsComplete)
                {
                    _progressLabel.gameObject.SetActive(true);
                    ImageCache.SubscribeToImage(_progressLabel, 600013u, false);
                }
                else if (_stage.IsCleared)
                {
                    _progressLabel.gameObject.SetActive(true);
                    ImageCache.SubscribeToImage(_progressLabel, 600012u, false);
                }
                else
                {
                    _progressLabel.gameObject.SetActive(false);
                }
            }

            // キャンペーンテキスト
            if (null != _campaignStamina)
            {
                // Campaign labels are hidden for story stages even while the campaign is active.
                _campaignStamina.SetActive(!isStory && 
                                        CampaignManager.IsCampaign(
                                            2001u, data.BattleMode));
            }
            
            if (null != _campaignDrop)
            {
                _campaignDrop.SetActive(!isStory && 
                                        CampaignManager.IsCampaign(
                                            3001u, data.BattleMode));
            }

            // リセット時間
            if (null != _remain)
            {
                // A negative RemainTime hides the label; 0 and above show it.
                _remain.gameObject.SetActive(0 <= _stage.RemainTime);

                // At 0, the text depends on the restore date. While that date is ahead,
                // UpdateRemain writes the countdown at once instead of waiting for the first timer
                // tick. Once it has passed, the icon is disabled and the countdown is frozen.
                if (0 == _stage.RemainTime)
                {
                    if (0 < (_stage.RestorableDate - Caltenex.WebNetwork.Utility.NowServerDateTime()).TotalSeconds)
                    {
                        UpdateRemain();
                    }
                    else
                    {
                        _button.interactable = false;
                        _remain.text = MessageManager.Instance.GetMessage(11980u, 0);
                        _nonReset = true;
                    }
                }

                // A positive count is shown as-is and UpdateRemain ignores it, so this text stays
                // until SetData runs again.
                if (0 < _stage.RemainTime)
                {
                    _remain.text = MessageManager.Instance.GetMessage(11980u,
                                            _stage.RemainTime);
                }
            }

            // 推奨レベル
            if (null != _recommendedImage)
            {
                // The image appears only for a positive recommended level, while the text below is
                // written for any value.
                _recommendedImage.gameObject.SetActive(0 < _stage.info.recommendedLevel);
            }

            if (null != _recommendedLevel)
            {
                _recommendedLevel.text = MessageManager.Instance.GetMessage(18772u,
                                                _stage.info.recommendedLevel);
            }
		}
		#endregion


        #region Privates
        /// <summary>
        /// Rewrites the countdown from the time left until RestorableDate, measured against the
        /// server clock. It is called on each timer tick and once from SetData. The guards make it
        /// do nothing before SetData, when RemainTime is not 0, or after the restore time has
        /// passed.
        /// </summary>
        private void UpdateRemain()
        {
            if (null == _remain || null == _stage) { return; }
            if (0 != _stage.RemainTime) { return; }
            if (_nonReset) { return; }
            
            _remain.text = MessageBuilder.GetTimeSpanMessage(11981u, _stage.RestorableDate - Caltenex.WebNetwork.Utility.NowServerDateTime());
        }
        #endregion
    }
}
