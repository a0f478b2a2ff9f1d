using UnityEngine;

namespace Tiger.OutGame
{
	/// <summary>
	/// A tank's four status gauges (HP, attack, defence, reload) against their maximums, and after a
	/// level-up the gain over the values before it.
	/// </summary>
	public class TankLevelUpStatusControl : MonoBehaviour
	{
		public TankStatusBar hpBar;
		public TankStatusBar attackBar;
		public TankStatusBar defenceBar;
		public TankStatusBar reloadBar;

		public void SetData(Tank tank)
		{
			SetDataLevelUp(tank, tank);
		}

		public void SetDataLevelUp(Tank before, Tank after)
		{
			Set(hpBar, before.hp, after.hp, after.hpMax);
			Set(attackBar, before.attack, after.attack, after.attackMax);
			Set(defenceBar, before.defence, after.defence, after.defenceMax);
			Set(reloadBar, before.reload, after.reload, after.reloadMax);
		}

		static void Set(TankStatusBar bar, int before, int after, int max)
		{
			if (bar == null) return;
			float scale = max > 0 ? 1.0f / max : 0.0f;
			bar.SetNowBar(before * scale);
			bar.SetAddBar(after * scale);
			bar.SetMaxBar(1.0f);
			bar.SetStatusText(after.ToString());
		}
	}
}
