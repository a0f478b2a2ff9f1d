/*
 * Extra gauge gain is the fraction of the receiver's MaxHP dealt, multiplied by a keyed constant.
 */
using brivovio;
using DBaccessor;

namespace Tiger.InGame
{
	public static class ExtraGaugeCalculator
	{
		public static TBFixedDecimal CalculateQuantityByAppliedDamage(Actor actor, Actor receivedTo, int appliedDamage)
		{
			var damage = new TBFixedDecimal(appliedDamage) / new TBFixedDecimal(receivedTo.CurrentSpec.Core.MaxHP); // HP を傷つけた％だけ除算
			return damage * DB.Instance.CommonKeyValue.FixedValue(20020);
		}
	}
}
