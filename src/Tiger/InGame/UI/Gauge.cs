using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
	/// <summary>
	/// Gauge drawn with the fill amount of the Image on this object; rates are always clamped to
	/// MinRate..MaxRate.
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class Gauge : UIExtendBehaviour, IGauge
	{
		// Please do not set other value. because other one does not work correctly.
		public const float MinRate = 0.0f;
		public const float MaxRate = 1.0f;

		protected Image _fill;
		[SerializeField]
		protected Image _backGround;

		protected virtual void Awake()
		{
			_fill = GetComponent<Image>();
		}

		protected virtual void Start()
		{
		}

		public Color GetFillColor()
		{
			if (null == _fill)
			{
				return Color.white;
			}
			return _fill.color;
		}

		/// <summary>
		/// set color of fill area.
		/// </summary>
		/// <param name="color">changing color.</param>
		public void SetFillColor(Color color)
		{
			if (null == _fill)
			{
				return;
			}
			_fill.color = color;
		}

		public Color GetBackGroundColor()
		{
			if (null == _backGround)
			{
				return Color.white;
			}
			return _backGround.color;
		}

		/// <summary>
		/// set color of back ground component if has.
		/// </summary>
		/// <param name="color">changing color.</param>
		public void SetBackGroundColor(Color color)
		{
			if (null == _backGround)
			{
				return;
			}
			_backGround.color = color;
		}

		/// <summary>
		/// Sets current rate of gauge.
		/// </summary>
		/// <param name="rate">value between 0 ~ 1</param>
		public virtual void SetRate(float rate)
		{
			if (null == _fill)
			{
				return;
			}
			// Out-of-range rates are clamped, e.g. 1.3 shows full and -0.2 shows empty.
			_fill.fillAmount = GetClampedRate(rate);
		}

		public float GetRate()
		{
			if (null == _fill)
			{
				// With no fill Image, the gauge reads as empty.
				return MinRate;
			}
			return _fill.fillAmount;
		}

		/// <summary>
		/// optional function. return clamped rate by render rate's range.
		/// </summary>
		/// <param name="rate">checking rate.</param>
		/// <returns>value between 0 ~ 1.</returns>
		public float GetClampedRate(float rate)
		{
			return BattleCalculator.Clamp(rate, MinRate, MaxRate);
		}
			
		/// <summary>
		/// because lasers have any components, shut off each component.
		/// </summary>
		/// <param name="isVisible">Switching value</param>
		protected override void OnChangedVisible(bool isVisible)
		{
			// Hides by turning off the Image components, not the GameObject, so scripts keep
			// running while hidden.
			if (null != _fill)
			{
				_fill.enabled = isVisible;
			}
			if (null != _backGround)
			{
				_backGround.enabled = isVisible;
			}
		}

		/// <summary>
		/// This method not use in class. implement for inherited.
		/// </summary>
		/// <param name="isPause">switched pause</param>
		protected override void OnChangedPause(bool isPause)
		{
		}
	}
}
