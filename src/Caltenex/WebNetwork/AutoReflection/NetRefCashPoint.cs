/*
 * Sets the player's free and paid cash points from server values, either adding a delta (the
 * Update methods) or overwriting (the Respace methods and UpdateCashPoint). After each change,
 * totalCashPoint is copied into token.Value so the token mirrors the new sum.
 * UpdateDeveloperPayload forwards a string to StoreManager.
 */
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefCashPoint
	{
		public static void UpdateFreeCashPoint(int free_cash_point)
		{
			// The argument is added, so a negative value lowers the balance; e.g. 100 plus -30
			// leaves 70.
			PlayerStatus.current.freeCashPoint += free_cash_point;
			PlayerStatus.current.token.Value = PlayerStatus.current.totalCashPoint;
		}

		public static void UpdatePaidCashPoint(int paid_cash_point)
		{
			PlayerStatus.current.paidCashPoint += paid_cash_point;
			PlayerStatus.current.token.Value = PlayerStatus.current.totalCashPoint;
		}

		public static void RespaceFreeCashPoint(int free_cash_point)
		{
			PlayerStatus.current.freeCashPoint = free_cash_point;
			PlayerStatus.current.token.Value = PlayerStatus.current.totalCashPoint;
		}

		public static void RespacePaidCashPoint(int paid_cash_point)
		{
			PlayerStatus.current.paidCashPoint = paid_cash_point;
			PlayerStatus.current.token.Value = PlayerStatus.current.totalCashPoint;
		}

		public static void UpdateCashPoint(NwoCashpoint cash)
		{
			PlayerStatus.current.freeCashPoint = cash.free_cash_point;
			PlayerStatus.current.paidCashPoint = cash.paid_cash_point;
			PlayerStatus.current.token.Value = PlayerStatus.current.totalCashPoint;
		}

		public static void UpdateDeveloperPayload(string developer_payload)
		{
			Tiger.Common.StoreManager.Instance.SetDeveloperPayload(developer_payload);
		}
	}
}
