/*
 * Connects the settings screen's toggles, sliders and reset button to the settings persisted in
 * LocalSaveData. Start first calls LoadData, which reloads the saved settings and writes them into
 * the widgets. Only then does Start attach this class's handlers, so those first widget writes do
 * not reach them. Each handler stores one setting, saves at once and, for sound, pushes the
 * resulting volume to SoundManager. OnRestoreConfig writes defaults and calls LoadData again, this
 * time with the handlers attached. The _init_se flag keeps the SE confirmation sound silent until
 * the SE slider observable has delivered its first value.
 */
using DBaccessor;
using System;
using Sound;
using Tiger.Common;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame
{
    /// <summary>
    /// コンフィグ設定　コントロール
    /// </summary>
    public class ConfigControl : MonoBehaviour
    {
        /// <summary>
        /// Only autoBattleToggle gets a listener; manualBattleToggle is written by LoadData as the
        /// inverse of the same setting and is never read back.
        /// </summary>
        [Header("Battle")]
        public Toggle manualBattleToggle;　//!< 手動戦闘切替
        public Toggle autoBattleToggle;    //!< オート戦闘切替

        /// <summary>
        /// Both scenario skip toggles may be left unassigned, and every use is null-checked; only
        /// changes arriving through the On toggle are saved.
        /// </summary>
        [Header("Scenario Skip")]
        public Toggle scenarioSkipOnToggle; //!< シナリオスキップ有効・無効切替
        public Toggle scenarioSkipOffToggle;

        [Header("Push Notification")]
        public Toggle pushNotificationOnToggle;   //!< プッシュ通知
        public Toggle pushNotificationOffToggle;

        [Header("Sound")]
        public Slider BGMVolumeSlider;  //!< BGMボリューム
        /// <summary>
        /// Checked means the sound is on: the mute flag that gets saved is the inverse of isOn.
        /// </summary>
        public Toggle BGMMuteButton;    //!< BGMミュート切替
        /// <summary>
        /// Optional; when assigned, its color shows whether the matching sound is on or muted.
        /// </summary>
        public Image BGMSliderFill;

        public Slider SEVolumeSlider;
        public Toggle SEMuteButton;
        public Image SESliderFill;

        public Slider voiceVolumeSlider;
        public Toggle voiceMuteButton;
        public Image voiceSliderFill;

        [Header("Default")]
        public ButtonAdapter defaultButton;

        /// <summary>
        /// Stays false until the SE slider observable has emitted once, so neither that first value
        /// nor OnSeMute during the first LoadData plays a sound.
        /// </summary>
        bool _init_se = false;


        //---------------------------------------------------------------
        //!< MonoBehaviour実装
        //---------------------------------------------------------------

        /// <summary>
        /// 開始
        /// </summary>
        void Start()
        {
            // Must run before the listeners below are added; otherwise loading values into the
            // widgets would call the handlers and save each setting straight back.
            LoadData();

            // コールバック設定
            autoBattleToggle.onValueChanged.AddListener(OnAutoBattle);

            if (scenarioSkipOnToggle != null)
            {
                scenarioSkipOnToggle.onValueChanged.AddListener(OnScenarioSkip);
            }

            // The Off toggle has no listener; a change is saved only when it reaches the On
            // toggle's onValueChanged.
            pushNotificationOnToggle.onValueChanged.AddListener(OnPushNotification);

            BGMVolumeSlider.onValueChanged.AddListener(OnBgmVolume);
            BGMMuteButton.onValueChanged.AddListener(OnBgmMute);

            SEVolumeSlider.onValueChanged.AddListener(OnSeVolume);
            SEMuteButton.onValueChanged.AddListener(OnSeMute);

            voiceVolumeSlider.onValueChanged.AddListener(OnVoiceVolume);
            voiceMuteButton.onValueChanged.AddListener(OnVoiceMute);
            defaultButton.onClick.AddListener(OnRestoreConfig);

            // Reset right before subscribing so the first emission is swallowed.
            _init_se = false;
            // UniRx's OnValueChangedAsObservable emits the current value on subscribe, which only
            // sets _init_se. Later slider moves play the OK sound at most once per 0.5 seconds,
            // because ThrottleFirst drops events inside that window. Saving is still done
            // separately by OnSeVolume.
            SEVolumeSlider.OnValueChangedAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
            {
                if (_init_se)
                    SoundManager.PlaySE(SOUNDSE.Defs.OK);

                _init_se = true;
            });
        }


        //---------------------------------------------------------------
        //!< 内部処理
        //---------------------------------------------------------------

        /// <summary>
        /// 各種ボタン初期化
        /// </summary>
        void LoadData()
        {
            // Reloads from storage before Instance is read; when called from OnRestoreConfig, this
            // reads back the defaults that were just saved.
            LocalSaveData.Load();

            BGMVolumeSlider.value = LocalSaveData.Instance.bgm_volume;
            BGMMuteButton.isOn = !LocalSaveData.Instance.bgm_mute;
            // Called directly because on the first call no listener is attached yet, so this is
            // what applies the loaded volume and fill color; it also saves the unchanged value.
            OnBgmMute(BGMMuteButton.isOn);

            SEVolumeSlider.value = LocalSaveData.Instance.se_volume;
            SEMuteButton.isOn = !LocalSaveData.Instance.se_mute;
            OnSeMute(SEMuteButton.isOn);

            voiceVolumeSlider.value = LocalSaveData.Instance.voice_volume;
            voiceMuteButton.isOn = !LocalSaveData.Instance.voice_mute;
            OnVoiceMute(voiceMuteButton.isOn);

            // The two battle toggles always receive opposite values of one flag: auto checked
            // means battle_use_extra_on_auto is true.
            manualBattleToggle.isOn = !LocalSaveData.Instance.battle_use_extra_on_auto;
            autoBattleToggle.isOn = LocalSaveData.Instance.battle_use_extra_on_auto;

            if (scenarioSkipOnToggle != null)
            {
                scenarioSkipOnToggle.isOn = LocalSaveData.Instance.scenario_skip;
            }

            if (scenarioSkipOffToggle != null)
            {
                scenarioSkipOffToggle.isOn = !LocalSaveData.Instance.scenario_skip;
            }

            pushNotificationOnToggle.isOn = LocalSaveData.Instance.push_notification;
            pushNotificationOffToggle.isOn = !LocalSaveData.Instance.push_notification;
        }

        /// <summary>
        /// BGM ボリューム
        /// </summary>
        /// <param name="value"></param>
        void OnBgmVolume(float value)
        {
            // The raw slider value is stored; SoundManager receives the volume computed by
            // GetVolumeBGM, not the slider value itself.
            LocalSaveData.Instance.bgm_volume = value;
            LocalSaveData.Save();

            SoundManager.SetVolumeBGM(LocalSaveData.Instance.GetVolumeBGM());
        }

        /// <summary>
        /// BGM ミュート
        /// </summary>
        /// <param name="isOn"></param>
        void OnBgmMute(bool isOn)
        {
            Debug.Log("OnBgmMute: " + isOn);

            // Inverted here to match LoadData: isOn true saves bgm_mute as false.
            LocalSaveData.Instance.bgm_mute = !isOn;
            LocalSaveData.Save();

            SoundManager.SetVolumeBGM(LocalSaveData.Instance.GetVolumeBGM());

            if (BGMSliderFill)
            {
                // Despite the name, the first color is used when the sound is on and the gray one
                // when muted.
                string offColor = (isOn) ? "#FFDE14FF" : "#BFBFBFFF";
                Color buff;
                // If parsing fails, the fill keeps its current color.
                if (ColorUtility.TryParseHtmlString(offColor, out buff))
                {
                    BGMSliderFill.color = buff;
                }
            }
        }

        /// <summary>
        /// SE ボリューム
        /// </summary>
        /// <param name="value"></param>
        void OnSeVolume(float value)
        {
            LocalSaveData.Instance.se_volume = value;
            LocalSaveData.Save();

            SoundManager.SetVolumeSE(LocalSaveData.Instance.GetVolumeSE());
        }

        /// <summary>
        /// SE ミュート
        /// </summary>
        /// <param name="isOn"></param>
        void OnSeMute(bool isOn)
        {
            Debug.Log("OnSeMute: " + isOn);

            LocalSaveData.Instance.se_mute = !isOn;
            LocalSaveData.Save();

            SoundManager.SetVolumeSE(LocalSaveData.Instance.GetVolumeSE());
            if (_init_se) // 初期表示時に鳴らさないようにする
                SoundManager.PlaySE(SOUNDSE.Defs.OK);

            if (SESliderFill)
            {
                string offColor = (isOn) ? "#FFDE14FF" : "#BFBFBFFF";
                Color buff;
                if (ColorUtility.TryParseHtmlString(offColor, out buff))
                {
                    SESliderFill.color = buff;
                }
            }
        }

        /// <summary>
        /// ボイスボリューム
        /// </summary>
        /// <param name="value"></param>
        void OnVoiceVolume(float value)
        {
            LocalSaveData.Instance.voice_volume = value;
            LocalSaveData.Save();

            SoundManager.SetVolumeVoice(LocalSaveData.Instance.GetVolumeVoice());
        }

        /// <summary>
        /// ボイスミュート
        /// </summary>
        /// <param name="isOn"></param>
        void OnVoiceMute(bool isOn)
        {
            Debug.Log("OnVoiceMute: " + isOn);

            LocalSaveData.Instance.voice_mute = !isOn;
            LocalSaveData.Save();

            SoundManager.SetVolumeVoice(LocalSaveData.Instance.GetVolumeVoice());

            if (voiceSliderFill)
            {
                string offColor = (isOn) ? "#FFDE14FF" : "#BFBFBFFF";
                Color buff;
                if (ColorUtility.TryParseHtmlString(offColor, out buff))
                {
                    voiceSliderFill.color = buff;
                }
            }
        }

        /// <summary>
        /// オート戦闘
        /// </summary>
        /// <param name="isOn"></param>
        void OnAutoBattle(bool isOn)
        {
            Debug.Log("OnAutoBattle: " + isOn);

            // Unlike the mute toggles, this flag is stored as is, without inversion.
            LocalSaveData.Instance.battle_use_extra_on_auto = isOn;
            LocalSaveData.Save();
        }

        /// <summary>
        /// シナリオスキップ
        /// </summary>
        /// <param name="isOn"></param>
        void OnScenarioSkip(bool isOn)
        {
            // Only reached through scenarioSkipOnToggle, whose listener is attached only when it
            // is assigned.
            LocalSaveData.Instance.scenario_skip = isOn;
            LocalSaveData.Save();
        }

        /// <summary>
        /// プッシュ通知
        /// </summary>
        /// <param name="isOn"></param>
        void OnPushNotification(bool isOn)
        {
            Debug.Log("OnPushNotification: " + isOn);

            LocalSaveData.Instance.push_notification = isOn;
            // Saved first, so the stored value is already written when SetPushNotification runs.
            LocalSaveData.Save();

            // PlayerPrefsに保持する端末設定に反映
            LocalSaveData.Instance.SetPushNotification(isOn);
        }

        /// <summary>
        /// 初期化ボタン
        /// </summary>
        void OnRestoreConfig()
        {
            Debug.Log("OnRestoreConfig");

            // Defaults: full volume and unmuted for all three sounds, push notifications on,
            // manual battle, and scenario skip on.
            LocalSaveData.Instance.bgm_volume = 1.0f;
            LocalSaveData.Instance.bgm_mute = false;

            LocalSaveData.Instance.se_volume = 1.0f;
            LocalSaveData.Instance.se_mute = false;

            LocalSaveData.Instance.voice_volume = 1.0f;
            LocalSaveData.Instance.voice_mute = false;

            LocalSaveData.Instance.push_notification = true;

            LocalSaveData.Instance.battle_use_extra_on_auto = false;
            LocalSaveData.Instance.scenario_skip = true;

            // One Save covers all the fields, since they are assigned directly here instead of
            // through the handlers.
            LocalSaveData.Save();

            // Applied here as well, because Unity sliders and toggles do not fire onValueChanged
            // when set to the value they already hold, so an unchanged widget would not update
            // SoundManager.
            SoundManager.SetVolumeBGM(LocalSaveData.Instance.GetVolumeBGM());
            SoundManager.SetVolumeSE(LocalSaveData.Instance.GetVolumeSE());
            SoundManager.SetVolumeVoice(LocalSaveData.Instance.GetVolumeVoice());

            // Handlers are attached by now, so each widget whose value changes fires its handler,
            // which saves the same default again. Once the SE observable has emitted, the direct
            // OnSeMute call inside LoadData also plays the OK sound.
            LoadData();
        }
    }
}
