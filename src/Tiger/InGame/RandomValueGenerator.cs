/*
 * Wraps a seeded TBrand generator as a scene singleton for battle randomness. The first instance
 * to run Awake becomes Instance. Until Initialize supplies a seed, every method returns a fixed
 * fallback of 0, -1 or false.
 */
using brivovio;
using UnityEngine;
using DBaccessor;

namespace Tiger.InGame
{

public class RandomValueGenerator : MonoBehaviour {
	public const int ProbabilityMin = 0;
	public const int ProbabilityMax = 10000;
	private static RandomValueGenerator instance = null;
	public static RandomValueGenerator Instance{
		get{ return instance;}
	}

	private TBrand randMaker = null;

	void Awake(){
		if( null != instance)
		{
			// Destroys only this component, not its GameObject, so the first registered instance
			// stays in place.
			GameObject.Destroy( this);
			return;
		}
		instance = this;
	}

	public void Initialize(long seed)
	{
		randMaker = new TBrand(seed);
	}

	public int GetRandomValueForPercent()
	{
		if( null == randMaker)
		{
			return 0;
		}
		return randMaker.Range(100);
	}

	/// <summary>
	/// Ranges the specified min and max.
	/// </summary>
	/// <returns>乱数。</returns>
	/// <param name="min">最小値。</param>
	/// <param name="max">最大値。※これを含むので、範囲指定としては数直線でカタカナの「チ」みたいなモノ。</param>
	public int Range(int min, int max)
	{
		if( null == randMaker)
		{
			return (int)-1;
		}
		// Passing max + 1 makes max inclusive; for example, Range(1, 6) asks TBrand for Range(1,
		// 7).
		return randMaker.Range(min, max + 1);
	}

	/// <summary>
	/// Ranges the specified min and max.
	/// </summary>
	/// <returns>The range.</returns>
	/// <param name="min">Minimum.</param>
	/// <param name="max">Max.</param>
	public TBFixedDecimal Range(TBFixedDecimal min, TBFixedDecimal max)
	{
		if (null == randMaker)
		{
			return (TBFixedDecimal)(-1);
		}
		return randMaker.Range (min, max);
	}

	///<summary>確率を判定します。</summary>
	///<param name="amount">当選率。0～10000</param>
	public bool IsWin( int amount){
		if( null == randMaker){
			return false;
		}
		int r = randMaker.Range(RandomValueGenerator.ProbabilityMax);
		// amount is clamped, so -5 acts as 0 and 20000 as 10000; the draw wins when r falls below
		// the clamped amount.
		int a = TBMath.Clamp(amount, 0, RandomValueGenerator.ProbabilityMax);
		return r < a;
	}
}

}
