/*
 * Holds one invoker per additional-action gauge, all created at construction; Create hands back
 * that shared instance rather than a new object.
 */
namespace Tiger.InGame{
	public class GaugeActionInvokerFactory{
		public GaugeActionInvokerFactory(){
			// Any gauge slot not assigned below stays null, and Create returns null for it.
			invokers = new IGaugeActionInvoker[ BattleDefinitions.AdditionalActionGaugeCount ];
			invokers[ (int)AdditionalActionGauge.Extra ] = new ExtraGaugeActionInvoker();
			invokers[ (int)AdditionalActionGauge.ActiveSkill1 ] = new ActiveSkillGaugeActionInvoker( 0 ); 
			invokers[ (int)AdditionalActionGauge.ActiveSkill2 ] = new ActiveSkillGaugeActionInvoker( 1 ); 
		}
		public IGaugeActionInvoker Create( AdditionalActionGauge target){
			return invokers[ (int)target ];
		}
		private IGaugeActionInvoker[] invokers; 
	}
}
