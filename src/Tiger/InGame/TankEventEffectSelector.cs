/*
 * Turns the event argument of one type into an effect index through a per-row table, and maps the
 * special indices 18, 19 and 20 to map effect locations.
 */
namespace Tiger.InGame{
	public class TankEventEffectSelector{
		public TankEventEffectSelector( ITankEventArgList eventArgs, uint eventArgType , int[] targetsEffectIndex){
			this.eventArgs = eventArgs;
			this.eventArgType = eventArgType;
			this.targetsEffectIndex = targetsEffectIndex; 
		}
		public int GetIndex(){
			int resultIndex = eventArgs.GetIndex (eventArgType);
			// With an argument of 2 and a table of {5, 7, 9} the result is 9; a negative argument
			// gives -1; an argument past the table's end throws.
			return ( 0 <= resultIndex ) ? targetsEffectIndex [ resultIndex ] : -1;
		}
		public bool ShouldBeUsedMapEffector( int index, out MapEffectController.Location dstLocation){
			switch (index) {
			case 18:
				dstLocation = MapEffectController.Location.Forward;
				break;
			case 19:
				dstLocation = MapEffectController.Location.Back;
				break;
			case 20:
				dstLocation = MapEffectController.Location.Center;
				break;
			default:
				dstLocation = MapEffectController.Location.Nil;
				break;
			}
			// True only for 18, 19 and 20; every other index sets Nil and returns false.
			return !(MapEffectController.Location.Nil == dstLocation);
		}
		private ITankEventArgList eventArgs;
		private uint eventArgType;
		private int[] targetsEffectIndex;
	}
}
