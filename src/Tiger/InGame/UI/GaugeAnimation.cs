using UnityEngine;

namespace Tiger.InGame.UI
{
	/// <summary>
	/// Moves the Gauge on this object toward a target rate at a steady speed instead of jumping.
	/// </summary>
	[RequireComponent(typeof(Gauge))]
	[DisallowMultipleComponent]
	public class GaugeAnimation : UIExtendBehaviour
	{
		[SerializeField]
		protected float _proceedRatePerSecond = 0.5f;

		protected Gauge _controlTo;
		protected float _destinationRate;
		protected float _deltaAmount;
		protected float _direction;

		protected bool _isPlaying;

		protected virtual void OnDestroy()
		{
			_controlTo = null; //not own
		}

		protected virtual void Awake()
		{
			_controlTo = GetComponent<Gauge>();
		}

		protected virtual void Start()
		{
			if (null == _controlTo)
			{
				return;
			}
			// default value is 1.0f
			_controlTo.SetRate(Gauge.MaxRate);
		}

		protected virtual void Update()
		{
			// Pausing freezes the bar where it is; the remaining distance is kept and goes on
			// after unpause.
			if (false == _isPlaying || IsPause())
			{
				return;
			}

			var isEnd = false;
			var elapsedTime = Time.deltaTime;

			// update display rate if has amount delta. 
			if (HasDeltaRate())
			{
				UpdateAmount(elapsedTime);
			}

			// shuts off fire when has not amount delta. 
			if (false == HasDeltaRate())
			{
				isEnd = true;
			}

			if (isEnd)
			{
				Stop();
			}
		}

		public virtual Color GetFillColor()
		{
			if (null == _controlTo)
			{
				return Color.white;
			}
			return _controlTo.GetFillColor();
		}

		/// <summary>
		/// set color of fill area.
		/// </summary>
		/// <param name="color">changing color.</param>
		public virtual void SetFillColor(Color color)
		{
			if (null == _controlTo)
			{
				return;
			}
			_controlTo.SetFillColor(color);
		}

		public virtual Color GetBackGroundColor()
		{
			if (null == _controlTo)
			{
				return Color.white;
			}
			return _controlTo.GetBackGroundColor();
		}

		/// <summary>
		/// set color of back ground component if has.
		/// </summary>
		/// <param name="color">changing color.</param>
		public virtual void SetBackGroundColor(Color color)
		{
			if (null == _controlTo)
			{
				return;
			}
			_controlTo.SetBackGroundColor(color);
		}

		/// <summary>
		/// start proceed bar to destination value.
		/// </summary>
		/// <param name="rate">0~1 destination value</param>
		public virtual void Play(float rate)
		{
			if (_isPlaying)
			{
				Stop();
			}
			if (null == _controlTo)
			{
				return;
			}

			_destinationRate = _controlTo.GetClampedRate(rate);

			var deltaRate = _destinationRate - _controlTo.GetRate();
			// Sign of the change, +1 or -1. When the target equals the current rate this is 0/0,
			// giving NaN, but _deltaAmount is 0 and the next Update stops at once.
			_direction = deltaRate / Mathf.Abs(deltaRate);
			_deltaAmount = Mathf.Abs(deltaRate);

			_isPlaying = true;
		}

		/// <summary>
		/// Make it stop immediately, setting up amount to destination value.
		/// </summary>
		public virtual void Stop()
		{
			if (_isPlaying && null != _controlTo)
			{
				// Stop snaps the bar to the destination; Play calls it first, so a new Play while
				// running finishes the old move instantly.
				_controlTo.SetRate(_destinationRate);
			}

			_deltaAmount = 0.0f;
			_direction = 0.0f;
			// The destination is reset to 0; it is only applied while an animation is playing.
			_destinationRate = 0.0f;
			_isPlaying = false;
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			if (null != _controlTo)
			{
				_controlTo.SetVisible(isVisible);
			}
		}

		/// <summary>
		/// This method not use in class. implement for inherited.
		/// </summary>
		/// <param name="isPause">switched pause</param>
		protected override void OnChangedPause(bool isPause)
		{
		}

		protected bool HasDeltaRate()
		{
			return (float.Epsilon < _deltaAmount);
		}

		protected void UpdateAmount(float elapsedSecond)
		{
			if (null == _controlTo)
			{
				return;
			}

			var oneFrameProceedRate = _proceedRatePerSecond * elapsedSecond;
			var renderAmount = 0f;

			// The last step lands exactly on the destination so float drift can't overshoot. E.g.
			// 0.5/s at 0.016s steps 0.008; with 0.005 left it snaps.
			if (_deltaAmount <= oneFrameProceedRate)
			{
				renderAmount = _destinationRate;
				_deltaAmount = 0.0f;
				_direction = 0.0f;
			}
			else
			{
				_deltaAmount -= oneFrameProceedRate;
				oneFrameProceedRate *= _direction;
				renderAmount = _controlTo.GetRate() + oneFrameProceedRate;
			}

			_controlTo.SetRate(renderAmount);
		}
	}
}
