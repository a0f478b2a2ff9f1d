using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// One row of the PvP ranking: place, points and the player's name.
	/// </summary>
	public class PvPRankerIconControl : MonoBehaviour, IDataHandler<PvPRanker>
	{
		[SerializeField] private Text _rankText;
		[SerializeField] private Text _pointText;
		[SerializeField] private Text _nameText;

		public void SetData(PvPRanker data)
		{
			gameObject.SetActive(data != null);
			if (data == null) return;
			if (_rankText != null) _rankText.text = data.Rank.ToString();
			if (_pointText != null) _pointText.text = data.Point.ToString();
			if (_nameText != null) _nameText.text = data.UserData != null ? data.UserData.playerName : string.Empty;
		}
	}
}
