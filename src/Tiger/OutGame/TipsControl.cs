using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame
{
	/// <summary>
	/// The loading panel: a gauge and a percentage that follow progress (0 to 1).
	/// </summary>
	public class TipsControl : MonoBehaviour
	{
		public FloatReactiveProperty progress = new FloatReactiveProperty();
		public Image gauge;
		public Text percent;

		void Start()
		{
			progress.Subscribe(value =>
			{
				if (gauge != null) gauge.fillAmount = Mathf.Clamp01(value);
				if (percent != null) percent.text = string.Format("{0}%", (int)(Mathf.Clamp01(value) * 100));
			}).AddTo(this);
		}
	}
}
