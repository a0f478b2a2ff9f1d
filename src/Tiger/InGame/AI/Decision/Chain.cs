using System.Collections.Generic;

namespace Tiger.InGame.AI.Decision {
	/// <summary>
	/// Walks a sorted list of plans, moving forward past plans that have hit their limit and back
	/// while resetting limits.
	/// </summary>
	public class Chain
	{
		private List<Tiger.InGame.AI.Decision.Plan> chainPlans;
		private int LastIndex
		{
			get
			{
				return chainPlans == null ? -1: chainPlans.Count - 1;
			}
		}
		private int seekIndex;

		private Tiger.InGame.AI.Decision.Plan Current
		{
			get
			{
				if( chainPlans == null ) {
					return null;
				}
				return ( 0 <= seekIndex && seekIndex < chainPlans.Count ) ? chainPlans[seekIndex] : null;
			}
		}

		public void Clear() 
		{
			this.chainPlans = null;
			this.seekIndex = 0;
		}

		public void Initialize( List<Tiger.InGame.AI.Decision.Plan> sortedList )
		{
			Clear();

			chainPlans = sortedList;
			seekIndex = 0;
		}

		/// <summary>
		/// Skips limited plans; returns null once it runs past the end and leaves seekIndex there.
		/// </summary>
		public Tiger.InGame.AI.Decision.Plan SeekToLatest()
		{
			Tiger.InGame.AI.Decision.Plan chainPlan = Current;
			while ( chainPlan != null ) {
				if ( !chainPlan.IsLimit ) {
					break;
				}
				Next();

				chainPlan = Current;
			}
			return chainPlan;
		}

		/// <summary>
		/// Resets each plan's limit while walking backward until seekTo is reached. If seekTo is
		/// not at or before the current position, every earlier limit is reset and the index
		/// returns to 0.
		/// </summary>
		public Tiger.InGame.AI.Decision.Plan SeekAndReset( Tiger.InGame.AI.Decision.Plan seekTo )
		{
			Tiger.InGame.AI.Decision.Plan chainPlan = Current;
			while ( chainPlan != null )
			{
				chainPlan.ResetLimit();

				if ( seekTo == chainPlan ) {
					return chainPlan;
				}
				else {
					Prev();
				}

				chainPlan = Current;
			}

			seekIndex = 0;
			return null;
		}

		private void Prev()
		{
			seekIndex--;
		}

		private void Next()
		{
			seekIndex++;
		}
	}
}
