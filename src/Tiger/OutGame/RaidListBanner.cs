using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// One raid of the raid list: the owner, the boss level and its remaining HP; a tap hands the raid
	/// to the given action.
	/// </summary>
	public class RaidListBanner : MonoBehaviour
	{
		[SerializeField] private Text _ownerText;
		[SerializeField] private Text _levelText;
		[SerializeField] private Text _hpText;
		[SerializeField] private ButtonAdapter _button;

		public void Setup(NwoRaid raid, System.Action<NwoRaid> onSelect, System.Action<NwoRaid> onDetail)
		{
			if (raid == null) return;
			if (_ownerText != null) _ownerText.text = raid.owner_user_name;
			if (_levelText != null) _levelText.text = raid.level.ToString();
			if (_hpText != null) _hpText.text = raid.current_hp.ToString();
			if (_button != null)
			{
				_button.onClick.RemoveAllListeners();
				if (onSelect != null) _button.onClick.AddListener(() => onSelect(raid));
			}
		}
	}
}
