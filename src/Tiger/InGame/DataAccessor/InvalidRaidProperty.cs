namespace Tiger.InGame.DataAccessor
{
	/// <summary>
	/// 無効なレイドデータ
	/// </summary>
	public class InvalidRaidProperty: IRaidProperty
	{
		/// <summary>
		/// Public, so extra instances can be created; they return the same fixed values.
		/// </summary>
		public InvalidRaidProperty() { }

		private static InvalidRaidProperty instance = null;
		/// <summary>
		/// IDs and rounds left are 0, level 1, and left and max HP both 1, so the boss reads as
		/// full health.
		/// </summary>
		public static InvalidRaidProperty Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new InvalidRaidProperty();
				}
				return instance;
			}
		}

		/// <summary>
		/// ユニークID
		/// </summary>
		public long RaidUid => 0;

		/// <summary>
		/// ボスのベースUid
		/// </summary>
		public uint BossBaseUid => 0;

		/// <summary>
		/// ボスのライバルUid
		/// </summary>
		public uint BossRivalUid => 0;

		/// <summary>
		/// ボスのレベル
		/// </summary>
		public uint BossLevel => 1;

		/// <summary>
		/// HP
		/// </summary>
		public int BossLeftHp => 1;

		/// <summary>
		/// 最大HP
		/// </summary>
		public int BossMaxHp => 1;

		/// <summary>
		/// 残りラウンド数
		/// </summary>
		public uint LimitRound => 0;

		/// <summary>
		/// ボスの名前
		/// </summary>
		public string BossName => "レイドボス";
	}
}
