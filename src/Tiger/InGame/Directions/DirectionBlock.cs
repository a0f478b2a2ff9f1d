/*
 * Bundles several directions into one scheduled entry. Play and Update go to every child in order,
 * the block is finished only when all children are, and its length is the longest child's.
 * Scheduling uses the first child's actor and the block's own timing, so the array must not be
 * empty.
 */
using UnityEngine;

namespace Tiger.InGame.Directions
{
	/// <summary>
	/// 非同期演出に分けるのではなく、ブロックすることで1つのスケジュールになる
	/// TimelineDataにはActor > null > OnLastInActorと格付けされ最後の演出に合わせて演出群を再生する
	/// +序列データとして個別タイムラインをまとめられる
	/// (例えば、自由起動している演出が中止できないものを進める条件になったなど)
	/// </summary>
	public class DirectionBlock : IBattleDirection
	{
		private IBattleDirection[] directions;

		private BattleDirectionTyming tyming;

		/// <summary>
		/// This overload leaves tyming at the enum's default value.
		/// </summary>
		public DirectionBlock(params IBattleDirection[] directions)
		{
			this.directions = directions;
		}

		public DirectionBlock(BattleDirectionTyming tyming, params IBattleDirection[] directions)
		{
			this.tyming = tyming;
			this.directions = directions;
		}

		public void Play()
		{
			for (int i = 0; i < directions.Length; i++)
			{
				directions[i].Play();
			}
		}

		public void Update(float elapsedSecond)
		{
			for (int i = 0; i < directions.Length; i++)
			{
				directions[i].Update(elapsedSecond);
			}
		}

		/// <summary>
		/// ブロック内のすべての演出が終了したか
		/// </summary>
		public bool IsFinish()
		{
			for (int i = 0; i < directions.Length; i++)
			{
				if (directions[i].IsFinish() == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// ブロックしてる中で最大値を伝える
		/// </summary>
		public float GetDirectionLength()
		{
			float directionLength = 0f;

			for (int i = 0; i < directions.Length; i++)
			{
				// Example: children of 0.5, 2 and 1 seconds give 2, and an empty block gives 0.
				directionLength = Mathf.Max(directionLength, directions[i].GetDirectionLength());
			}

			return directionLength;
		}

		public Actor GetActor()
		{
			return directions[0].GetActor();
		}

		public BattleDirectionTyming GetTyming()
		{
			return tyming;
		}
	}
}
