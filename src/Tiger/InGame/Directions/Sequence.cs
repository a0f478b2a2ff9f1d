/*
 * Runs child directions one after another. Play starts the first child. Update advances only the
 * current child and starts the next one as soon as the current one finishes. The sequence ends
 * when the index passes the last child.
 */
namespace Tiger.InGame.Directions
{
	/// <summary>
	/// シーケンス処理を行うインスタンス
	/// 登録されたインスタンスを登録された順で実行していく
	/// </summary>
	public class Sequence : IBattleDirection
	{
		private IBattleDirection[] sequence;
		private uint currentIndex;

		public Sequence(params IBattleDirection[] directions)
		{
			this.sequence = directions;
		}

		public bool IsFinish()
		{
			// True once currentIndex has moved past the last child. An empty sequence is finished
			// at once.
			return this.sequence.Length <= this.currentIndex;
		}

		public void Play()
		{
			this.currentIndex = 0;
			// Indexes the first child directly, so Play needs at least one child.
			this.sequence[this.currentIndex].Play();
		}

		public void Update(float elapsedSecond)
		{
			if (this.IsFinish())
			{
				return;
			}

			IBattleDirection state = this.sequence[this.currentIndex];
			state.Update(elapsedSecond);

			if (state.IsFinish())
			{
				++this.currentIndex;
				if (!this.IsFinish())
				{
					// The next child is started in the same Update, but it first receives time on
					// the following Update.
					this.sequence[this.currentIndex].Play();
				}
			}
		}

		public float GetDirectionLength()
		{
			float length = 0f;
			// Example: children of 0.3, 1.2 and 1.0 seconds give 2.5 seconds.
			for (int i = 0; i < this.sequence.Length; ++i)
			{
				length += this.sequence[i].GetDirectionLength();
			}
			return length;
		}

		/// <summary>
		/// 1つ目の情報を使います。
		/// </summary>
		/// <returns>The actor.</returns>
		public Actor GetActor()
		{
			// Reads only the first child, so an empty sequence cannot answer.
			return this.sequence[0].GetActor();
		}

		public BattleDirectionTyming GetTyming()
		{
			return BattleDirectionTyming.OnLastInActor;
		}
	}
}
