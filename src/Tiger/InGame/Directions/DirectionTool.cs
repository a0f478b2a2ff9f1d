/*
 * A scene singleton that holds one flash, one hit stop, one sound, one damage UI and one right
 * grayscale effect and plays presets on them. Presets are DirectionEffectSheet components on the
 * same GameObject, collected in Start and looked up by directionName. Playing a sheet reconfigures
 * the shared effect for each enabled part, so a running instance of that effect is force-finished
 * first. Pause goes to every assigned effect.
 */
using Tiger.InGame.Directions.Effects;
using UnityEngine;
using UnityEngine.Events;

namespace Tiger.InGame.Directions
{
	/// <summary>
	/// シーンの1つのオブジェクトの想定
	/// バトルデータ？に合わせて演出を流さなければいけない
	/// </summary>
	public class DirectionTool : MonoBehaviour
	{
		public static DirectionTool Instance { get; private set; }

		[SerializeField]
		[Tooltip("白フラッシュ効果")]
		private FlashEffect flash;

		public FlashEffect Flash
		{
			get { return flash; }
		}

		[SerializeField]
		[Tooltip("ヒットストップ(タイムスケール制御)効果")]
		private TimeScaleEffect time;

		public TimeScaleEffect HitStop
		{
			get { return time; }
		}

		[SerializeField]
		[Tooltip("サウンド制御")]
		private SoundEffect sound;

		public SoundEffect Sound
		{
			get { return sound; }
		}

		[SerializeField]
		[Tooltip("撃破時UI演出")]
		private DamageScore damageUI;

		public DamageScore DamageUI
		{
			get { return damageUI; }
		}

		[SerializeField]
		[Tooltip("右スプリット:グレースケール制御")]
		private GrayScaleEffect grayScaleRight;

		private DirectionEffectSheet[] playList;

		public GrayScaleEffect GrayScaleRight
		{
			get { return grayScaleRight; }
		}

		/// <summary>
		/// 各演出ツールのポーズ
		/// </summary>
		public void Pause(bool isPause)
		{
			// Any effect field may be left unassigned in the inspector, and unassigned ones are
			// skipped.
			if (null != Flash)
			{
				Flash.Pause(isPause);
			}
			if (null != HitStop)
			{
				HitStop.Pause(isPause);
			}
			if (null != Sound)
			{
				Sound.Pause(isPause);
			}
			if (null != DamageUI)
			{
				DamageUI.Pause(isPause);
			}
			if (null != GrayScaleRight)
			{
				GrayScaleRight.Pause(isPause);
			}
		}

		/// <summary>
		/// 指定演出の演出
		/// </summary>
		public void Play(DirectionEffectSheet sheet)
		{
			if (null == sheet)
			{
				return;
			}

			// Each enabled part follows the same steps: force-finish a running effect, add the
			// sheet's onFinish callback, copy the delay, core and fading times plus any
			// part-specific values, then Play. UnityEvent.AddListener adds to what is already
			// registered on onFinish rather than replacing it.
			if (sheet.useFlash)
			{
				var orgObj = this.Flash;
				if (null != orgObj)
				{
					if (orgObj.IsPlaying)
					{
						orgObj.ForceFinish();
					}
					orgObj.onFinish.AddListener(sheet.flash.onFinish.Invoke);
					orgObj.delaySecond = sheet.flash.delaySecond;
					orgObj.coreSecond = sheet.flash.coreSecond;
					orgObj.fadingSecond = sheet.flash.fadingSecond;
					orgObj.Play();
				}
			}
			if (sheet.useTimeScale)
			{
				var orgObj = this.HitStop;
				if (null != orgObj)
				{
					if (orgObj.IsPlaying)
					{
						orgObj.ForceFinish();
					}
					orgObj.onFinish.AddListener(sheet.timeScale.onFinish.Invoke);
					orgObj.delaySecond = sheet.timeScale.delaySecond;
					orgObj.coreSecond = sheet.timeScale.coreSecond;
					orgObj.fadingSecond = sheet.timeScale.fadingSecond;
					orgObj.targetTimeScale = sheet.timeScale.targetTimeScale;
					orgObj.Play();
				}
			}
			if (sheet.useSound)
			{
				var orgObj = this.Sound;
				if (null != orgObj)
				{
					if (orgObj.IsPlaying)
					{
						orgObj.ForceFinish();
					}
					orgObj.onFinish.AddListener(sheet.sound.onFinish.Invoke);
					orgObj.delaySecond = sheet.sound.delaySecond;
					orgObj.coreSecond = sheet.sound.coreSecond;
					orgObj.fadingSecond = sheet.sound.fadingSecond;
					orgObj.targetBgmVolume = sheet.sound.targetBgmVolume;
					orgObj.isPlayHitStopSE = sheet.sound.isPlayHitStopSE;
					orgObj.Play();
				}
			}
			if (sheet.useGrayScale)
			{
				var orgObj = this.GrayScaleRight;
				if (null != orgObj)
				{
					if (orgObj.IsPlaying)
					{
						orgObj.ForceFinish();
					}
					orgObj.onFinish.AddListener(sheet.gray.onFinish.Invoke);
					orgObj.delaySecond = sheet.gray.delaySecond;
					orgObj.coreSecond = sheet.gray.coreSecond;
					orgObj.fadingSecond = sheet.gray.fadingSecond;
					orgObj.targetRate = sheet.gray.targetRate;
					orgObj.Play();
				}
			}
			if (sheet.useDamageScore)
			{
				var orgObj = this.DamageUI;
				if (null != orgObj)
				{
					if (orgObj.IsPlaying)
					{
						orgObj.ForceFinish();
					}
					// A level of None still stops a running damage UI, but starts nothing new.
					if (sheet.damage.playOnLevel != DamageScore.Level.None)
					{
						orgObj.onFinish.AddListener(sheet.damage.onFinish.Invoke);
						orgObj.delaySecond = sheet.damage.delaySecond;
						orgObj.coreSecond = sheet.damage.coreSecond;
						orgObj.fadingSecond = sheet.damage.fadingSecond;
						orgObj.playOnLevel = sheet.damage.playOnLevel;
						orgObj.position = sheet.damage.position;
						orgObj.useDefault = sheet.damage.useDefault;
						orgObj.Play();
					}
				}
			}
		}

		/// <summary>
		/// 演出全体の中から指定演出のみ再生してほしい
		/// 各演出は単発なのでPrefabなのでシーン上にオブジェクトとして必要になる
		/// シーン上で扱える最大数はおそらく演出毎に分けたとしても数種類
		/// </summary>
		public void Play(string directionNameOnSheet)
		{
			var orgObj = FindSheet(directionNameOnSheet);
			if (null == orgObj)
			{
				return;
			}

			Play(orgObj);
		}

		/// <summary>
		/// プレイしたsheetが探したいものかどうか検禁済み
		/// </summary>
		public DirectionEffectSheet FindSheet(string directionNameOnSheet)
		{
			// A null or empty name returns null without searching.
			if (directionNameOnSheet.IsNullOrEmpty())
			{
				return null;
			}

			// The first sheet with a matching name wins. playList is only filled in Start, so a
			// lookup before Start has no list to search.
			var sheet = playList.Find(x => x.directionName == directionNameOnSheet);

			if (null == sheet)
			{
				return null;
			}

			return sheet;
		}

		private void Awake()
		{
			if (null != Instance)
			{
				// Destroy(this) removes only this component and leaves its GameObject; the first
				// instance stays as Instance.
				GameObject.Destroy(this);
				return;
			}
			Instance = this;
		}

		private void Start()
		{
			// GetComponents reads the sheets on this GameObject only, and only once, so sheets
			// added later are not found.
			playList = GetComponents<DirectionEffectSheet>();
		}
	}

}
