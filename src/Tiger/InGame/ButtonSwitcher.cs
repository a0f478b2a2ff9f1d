/*
 * Enables or disables every ButtonAdapter in a list, together with its target button; until
 * Initialize hands over a list SetAllEnabled does nothing, and null entries are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame
{
	public class ButtonSwitcher
	{
		List<Tiger.OutGame.ButtonAdapter> _controlledAdapter;

		public void Initialize(List<Tiger.OutGame.ButtonAdapter> adapter)
		{
			_controlledAdapter = adapter;
		}

		public void SetAllEnabled(bool enable)
		{
			if (null == _controlledAdapter)
			{
				return;
			}

			Tiger.OutGame.ButtonAdapter adapter = null;
			for (int i = 0; i < _controlledAdapter.Count; i++)
			{
				adapter = _controlledAdapter[i];
				if (null == adapter)
				{
					continue;
				}
				adapter.enabled = enable;
				adapter.targetButton.enabled = enable;
			}
		}
	}
}
