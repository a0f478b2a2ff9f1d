/*
 * Fluent builder that turns each row of the tank event table into an event object and hands the
 * full set to a TankEventController. The setters only record context such as team, tank, view,
 * locators and effect controller, so they must be called before CarryIn, which reads those fields.
 * Build maps each row's function to a Play or Stop event, or to null; the OnFire row also gets an
 * event that hides the tank view when a view was set.
 */
using Tiger.Common;


namespace Tiger.InGame{
	public class TankEventBuilder{
		public TankEventBuilder( DBaccessor.TankEvent_accessor dataAccessor){
			this.dataAccessor = dataAccessor;
		}
		public TankEventBuilder SetUser( TeamID teamId, uint tankInfoUid ){
			this.teamId = teamId;
			this.tankInfoUid = tankInfoUid;
			return this;
		}
		public TankEventBuilder SetTankView( TankView view ){
			this.view = view;
			return this;
		}
		public TankEventBuilder SetLocators( TankLocatorList locators){
			this.locators = locators;
			return this;
		}
		public TankEventBuilder SetEffectController( TankEffectController effectController){
			this.effectController = effectController;
			return this;
		}
		public TankEventBuilder SetEventArgList( ITankEventArgList eventArgList){
			this.eventArgs = eventArgList;
			return this;
		}
		public TankEventBuilder SetOptionalEventOnFire( ITankEvent optionalEvent ){
			this.optionalEventOnFire = optionalEvent;
			return this;
		}
		/// <summary>
		/// A selector is made for every row, even one whose function turns out to be Nil.
		/// </summary>
		protected ITankEvent Build( uint tankEventUid){
			DBaccessor.TANKEVENT eventData = dataAccessor [tankEventUid];
			TankEventEffectSelector effectSelector = new TankEventEffectSelector( this.eventArgs, eventData.argType, eventData.varArg);

			ITankEvent buildiedEvent = null;
			// Nil and unknown functions leave the event null.
			switch ( (uint)eventData.func) {
			case ( uint )BattleDefinitions.TankEventFunction.Nil:
				break;
			case ( uint )BattleDefinitions.TankEventFunction.Play :
				buildiedEvent = new TankEvent_Play( this.teamId, this.tankInfoUid, this.locators, this.effectController, effectSelector );
				break;
			case ( uint )BattleDefinitions.TankEventFunction.Stop :
				buildiedEvent = new TankEvent_Stop( this.teamId, this.tankInfoUid, this.locators, this.effectController, effectSelector );
				break;
			default:
				break;
			}

			// On fire the tank view is also hidden; a null event from an unbuilt function is left
			// out of the bundle.
			if ( tankEventUid == ( uint )BattleDefinitions.TankEvents.OnFire && null != view) {
				ITankEvent[] events = null != buildiedEvent ? new ITankEvent[]{ buildiedEvent, new TankEvent_Disappear( this.view ) } : new ITankEvent[]{ new TankEvent_Disappear( this.view ) };	
				buildiedEvent = new TankEventBundle( events );			}
			return buildiedEvent;
		}
		protected ITankEvent[] BuildEvents(){
			uint eventCount = dataAccessor.GetSize();
			ITankEvent[] events = new ITankEvent[eventCount];
			// The loop index is passed as the uid, so events[i] holds the event built for uid i.
			for (uint i = 0; i < eventCount; ++i) {
				events [i] = Build (i);
			}
			return events;
		}
		public void CarryIn( TankEventController eventController ){
			// A null controller is ignored and no events are built.
			if (null == eventController) {
				return;
			}
			eventController.Initialize (this.tankInfoUid, this.locators, this.effectController , BuildEvents ());
		}
		uint tankInfoUid;
		/// <summary>
		/// Stays Nil until SetUser is called.
		/// </summary>
		TeamID teamId = TeamID.Nil;
		TankView view;
		TankLocatorList locators;
		TankEffectController effectController;
		DBaccessor.TankEvent_accessor dataAccessor;
		ITankEventArgList eventArgs;
		ITankEvent optionalEventOnFire;
	}

}
