using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
	/// <summary>
	/// One product of the cash shop.
	/// </summary>
	public partial class CashShopItem
	{
		public readonly NwoCashpointshop data;

		public CashShopItem(NwoCashpointshop data)
		{
			this.data = data;
		}

		public string ProductId
		{
			get { return data.product_id; }
		}
	}
}
