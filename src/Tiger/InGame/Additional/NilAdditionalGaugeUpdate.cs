namespace Tiger.InGame.Additional
{
	/// <summary>
	/// 追加ゲージを管理するクラスのNULLクラス
	/// </summary>
	public class NilAdditionalGaugeUpdate : IAdditionalGaugeUpdate
	{
		// シングルトン対応
		private static NilAdditionalGaugeUpdate _instance = null;
		public static NilAdditionalGaugeUpdate Instance
		{
			get
			{
				// The instance is created on first access, and later reads return the same object.
				if (_instance == null)
				{
					_instance = new NilAdditionalGaugeUpdate();
				}
				return _instance;
			}
		}
		private NilAdditionalGaugeUpdate() { }

		/// <summary>
		/// 有効かどうかを取得する
		/// </summary>
		public bool IsEnable()
		{
			// Stays false even after SetEnable(true), because SetEnable stores nothing.
			return false;
		}

		/// <summary>
		/// 有効かどうかを設定する
		/// </summary>
		public void SetEnable(bool isEnable)
		{

		}

		/// <summary>
		/// ゲージ更新処理
		/// </summary>
		public void Update(float elapsedSecond)
		{

		}
	}
}
