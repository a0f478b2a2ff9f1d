/*
 * Runs a fixed array of tank events in order, passing the same id and effect grade to each.
 */
namespace Tiger.InGame{
	public class TankEventBundle : ITankEvent{
		public TankEventBundle( ITankEvent[] events ){
			this.events = events;
		}
		public void Execute(int id, int effectGrade ){
			for( int i = 0; i < events.Length; ++i){
				events [i].Execute (id, effectGrade);
			}
		}

		ITankEvent[] events;
	}

}
