/*
 * Tank event that hides its view when executed, ignoring id and grade; a null view does nothing.
 */
namespace Tiger.InGame{
	public class TankEvent_Disappear : ITankEvent{
		public TankEvent_Disappear( TankView view){
			this.view = view;
		}

		public void Execute(int id, int effectGrade){
			if (null == view) {
				return;
			}
			view.SetVisible (false);
		}

		private TankView view;
	}
}
