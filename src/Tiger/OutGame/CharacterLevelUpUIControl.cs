using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DBaccessor;

namespace Tiger.OutGame
{
	/// <summary>
	/// Shows a character's rank and experience counting up from the values before an event to those after it.
	/// </summary>
	public class CharacterLevelUpUIControl : MonoBehaviour
	{
		public Text rankText;
		public Image expGauge;
		public GameObject rankUpObject;
		public float stepTime = 0.5f;

		// While set, a display that runs alongside other work holds where it is.
		public bool levelUpParallelDisplayStop;

		public IEnumerator StartAnime(uint charaId, int rank, int exp, int newRank, int newExp, bool parallel)
		{
			if (rankUpObject != null) rankUpObject.SetActive(false);
			Show(rank, exp);
			for (; rank < newRank; rank++)
			{
				yield return Wait(parallel);
				if (rankUpObject != null) rankUpObject.SetActive(true);
				Show(rank + 1, 0);
			}
			yield return Wait(parallel);
			Show(newRank, newExp);
		}

		public void Hide()
		{
			if (rankUpObject != null) rankUpObject.SetActive(false);
			levelUpParallelDisplayStop = false;
		}

		IEnumerator Wait(bool parallel)
		{
			float time = 0.0f;
			while (time < stepTime || (parallel && levelUpParallelDisplayStop))
			{
				time += Time.deltaTime;
				yield return null;
			}
		}

		void Show(int rank, int exp)
		{
			if (rankText != null) rankText.text = rank.ToString();
			if (expGauge != null)
			{
				float next = DB.Instance.CharacterExpTable.get_NextExp(rank);
				expGauge.fillAmount = next > 0.0f ? Mathf.Clamp01(exp / next) : 1.0f;
			}
		}
	}
}
