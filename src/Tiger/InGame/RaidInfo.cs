/*
 * Measures damage dealt to one raid target. SetTarget records its HP as the start,
 * UpdateTotalDamage samples its current HP, and TotalDamage is start minus current.
 */
namespace Tiger.InGame
{
	public class RaidInfo
	{
		Actor	target;
		int firstHp;
		int currentHp;

		public int TotalDamage
		{
			get
			{
				return (firstHp - currentHp);
			}
		}

		public void Clear()
		{
			firstHp = 0;
			target = null;
		}

		public void SetTarget(Actor target)
		{
			this.target = target;
			firstHp = target.CurrentSpec.Core.HP;
			UpdateTotalDamage();
		}

		public void UpdateTotalDamage()
		{
			currentHp = (target == null)? 0 : target.CurrentSpec.Core.HP;
		}
	}
}
