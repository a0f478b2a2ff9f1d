/*
 * Inspector data for one named effect preset. Each use flag switches on its matching parameter
 * set, and DirectionTool.Play copies the enabled sets onto its shared effect components.
 */
using Tiger.InGame.Directions.Effects;
using UnityEngine;

namespace Tiger.InGame.Directions
{
	/// <summary>
	/// 各効果を保持するコンポーネント
	/// このコンポーネント何種類かを指定Indexで呼出したい場合は、配列が不必要かどうか検禁
	/// </summary>
	public class DirectionEffectSheet : MonoBehaviour
	{
		public bool useFlash;
		public FlashParameter flash;

		public bool useTimeScale;

		public TimeScaleParameter timeScale;

		public bool useSound;
		public SoundParameter sound;

		public bool useGrayScale;
		public GrayScaleParameter gray;

		public bool useDamageScore;
		public DamageScoreParameter damage;

		/// <summary>
		/// DirectionToolから実行する
		/// </summary>
		[Tooltip("DirectionToolから実行する")]
		public string directionName = string.Empty;
	}
}
