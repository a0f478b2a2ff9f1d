/*
 * Status-panel profile widgets built on UIExtendBehaviour, and each one overrides its visibility
 * and pause hooks. SimpleProfileControl draws the HP gauge and text and keeps the last HP it was
 * given for IsDead. ExtraGaugeCombinedProfileControl adds an extra-attack gauge that reads empty
 * while asleep. The level, rarity and auto-mark widgets show simple values or only toggle their
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
	/// <summary>
	/// A status panel's profile: HP gauge and number, level and attribute icon.
	/// </summary>
	public class SimpleProfileControl : UIExtendBehaviour, IReceivableHp
	{
		public struct InitializeDescription
		{
			public int currentHp;
			public int maxHp;
			public bool isSecret;
			public uint level;
		}

		[SerializeField] protected Gauge _hpGauge;
		[SerializeField] protected Text _hpText;
		[SerializeField] protected LevelField _level;
		[SerializeField] protected Image _attributeIcon;

		/// <summary>
		/// Read whenever HP is applied, which is why Initialize sets it before calling ApplyHp. A
		/// later change takes effect on the next ApplyHp.
		/// </summary>
		protected bool _isSecret;
		/// <summary>
		/// The last HP passed to ApplyHp. IsDead is true at zero or below, so a panel that was
		/// never given HP counts as dead.
		/// </summary>
		protected int _hp;

		public virtual void Initialize(InitializeDescription desc)
		{
			_isSecret = desc.isSecret;
			if (null != _level)
			{
				_level.SetLevel(desc.level);
			}
			ApplyHp(desc.currentHp, desc.maxHp);
		}

		public void SetAttributeIcon(Sprite icon)
		{
			if (null != _attributeIcon)
			{
				_attributeIcon.sprite = icon;
			}
		}

		public void ApplyHp(int hp, int maxHp)
		{
			_hp = hp;
			if (null != _hpGauge)
			{
				// A maxHp of zero or less shows an empty gauge instead of dividing by it. Example:
				// 30 of 120 gives 0.25. The rate is not clamped here, so 150 of 120 passes 1.25.
				_hpGauge.SetRate(0 >= maxHp ? 0f : (float)hp / maxHp);
			}
			if (null != _hpText)
			{
				// A secret HP shows no number.
				_hpText.text = _isSecret ? string.Empty : hp.ToString();
			}
		}

		public bool IsDead()
		{
			return 0 >= _hp;
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			gameObject.SetActive(isVisible);
		}

		protected override void OnChangedPause(bool isPause)
		{
			if (null != _level)
			{
				_level.SetPause(isPause);
			}
		}
	}

	/// <summary>
	/// A player's profile: the simple profile plus the extra attack gauge.
	/// </summary>
	public class ExtraGaugeCombinedProfileControl : SimpleProfileControl, IReceivableExtraGauge
	{
		/// <summary>
		/// Hides the base struct's name. Its fields repeat the base ones and add the extra-gauge
		/// settings, and Initialize copies the four shared fields into the base description.
		/// </summary>
		public new struct InitializeDescription
		{
			public int currentHp;
			public int maxHp;
			public bool isSecret;
			public uint level;
			public bool disableExtraGauge;
			public float extraGaugeRate;
		}

		[SerializeField] protected Gauge _extraGauge;

		/// <summary>
		/// While true, Apply draws 0 whatever rate it is given.
		/// </summary>
		protected bool _isSleep;

		public void Initialize(InitializeDescription desc)
		{
			base.Initialize(new SimpleProfileControl.InitializeDescription {
				currentHp = desc.currentHp, maxHp = desc.maxHp, isSecret = desc.isSecret, level = desc.level });
			if (null != _extraGauge)
			{
				// Disabling only hides the gauge object; Apply still sets its rate.
				_extraGauge.gameObject.SetActive(!desc.disableExtraGauge);
			}
			Apply(desc.extraGaugeRate);
		}

		public void Apply(float rate)
		{
			if (null != _extraGauge)
			{
				_extraGauge.SetRate(_isSleep ? 0f : rate);
			}
		}

		// A sleeping gauge is shown empty until it wakes.
		public void SetSleep(bool isSleep)
		{
			// Waking does not redraw, so the gauge stays empty until the next Apply.
			_isSleep = isSleep;
			if (isSleep)
			{
				Apply(0f);
			}
		}
	}

	// "Lv" and a level number.
	public class LevelField : UIExtendBehaviour
	{
		[SerializeField] protected Text _text;

		public void SetLevel(uint level)
		{
			if (null != _text)
			{
				_text.text = level.ToString();
			}
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			gameObject.SetActive(isVisible);
		}

		protected override void OnChangedPause(bool isPause)
		{
		}
	}

	// Stars of the commander card's rarity.
	public class RarityNotice : UIExtendBehaviour
	{
		[SerializeField] protected GameObject[] _grades;

		public void SetGrade(uint rarity)
		{
			if (null == _grades)
			{
				return;
			}
			for (int i = 0; i < _grades.Length; i++)
			{
				// Activates the first rarity grades. Example: rarity 3 with five grades activates
				// indices 0 to 2, and a rarity above the grade count activates all of them.
				_grades[i].SetActive(i < rarity);
			}
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			gameObject.SetActive(isVisible);
		}

		protected override void OnChangedPause(bool isPause)
		{
		}
	}

	// The mark shown while a member fights on auto.
	public class AutoNotice : UIExtendBehaviour
	{
		protected override void OnChangedVisible(bool isVisible)
		{
			gameObject.SetActive(isVisible);
		}

		protected override void OnChangedPause(bool isPause)
		{
		}
	}
}
