/*
 * A pooled per-target result of a command. It holds the target actor, the owning command, outcome
 * flags and numeric values. Clear resets every instance field. It runs on inactivation and also
 * right after the generator takes a unit from the pool, so reused units start blank.
 */
using DBaccessor;
using brivovio;


namespace Tiger.InGame
{
/// <summary>
/// １ユニットのコマンド
/// （単体処理）
/// </summary>
public class BattleCommandUnit : TBObjectPoolAdapter
{
	public static int ActiveCount = 0;

	public int Value;
	public int SubValue0;




	public BattleCommandUnit()
	{
	}



	public BattleCommand RootCommand
	{
		get;

		set;
	}



	public Actor To
	{
		get;

		set;
	}



	/// <summary>
	/// ヒットしたら
	/// </summary>
	public bool IsHit
	{
		get;

		set;
	}



	/// <summary>
	/// 攻撃がロストしたら(アイドルとか、被カバーとか)
	/// </summary>
	public bool IsLosing
	{
		get;

		set;
	}

    /// <summary>
    /// 回避していたら
    /// </summary>
    public bool IsAvoid
	{
		get;

		set;
	}


	/// <summary>
	/// クリティカルだったら
	/// </summary>
	public bool IsCritical
	{
		get;

		set;
	}



	/// <summary>
	/// ブロックできたら
	/// </summary>
	public bool IsBlock
	{
		get;

		set;
	}



	public bool IsApplyKiller
	{
		get;

		set;
	}



	public bool OnDead
	{
		get;

		set;
	}



	public int Chemistry
	{
		get;

		set;
	}


	public int OverDamage
	{
		get;

		set;
	}



	protected override void OnActivated()
	{
	}



	protected override void OnInactivated()
	{
		Clear();
	}



	public void Clear()
	{
		RootCommand = null;
		To = null;

		IsHit = false;
		IsLosing = false;

		IsAvoid = false;
		IsCritical = false;
		IsBlock = false;
		IsApplyKiller = false;
		OnDead = false;

		Chemistry = 0;
		Value = 0;
		SubValue0 = 0;

		OverDamage = 0;
	}



	/// <summary>
	/// To must be set, because the format reads To.JoinTeam; a cleared unit would throw here.
	/// </summary>
	public override string ToString()
	{
		return string.Format("[Unit]to:{0}-{1}, value:{2}, hit:{3}, losing:{4}, avoid:{5}, critical:{6}, block:{7}, killer:{8}, chemistry:{9}, sub0:{10}, onDead:{11}, overDamage:{12}",
			To.JoinTeam.teamId, To.JoinTeam.teamIndex, Value, IsHit, IsLosing, IsAvoid, IsCritical, IsBlock, IsApplyKiller, Chemistry, SubValue0, OnDead, OverDamage);
	}
}

}
