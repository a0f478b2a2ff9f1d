// Stand-in for the Adjust SDK (com.adjust.sdk): an event keeps its token, revenue and transaction
// id; trackEvent writes it to the log and sends nothing.
using UnityEngine;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		internal string eventToken;
		internal double revenue;
		internal string currency;
		internal string transactionId;

		public AdjustEvent(string eventToken)
		{
			this.eventToken = eventToken;
		}

		public void setRevenue(double amount, string currency)
		{
			revenue = amount;
			this.currency = currency;
		}

		public void setTransactionId(string transactionId)
		{
			this.transactionId = transactionId;
		}
	}

	public static class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Debug.LogFormat("[Adjust] event {0}: {1} {2}, transaction {3}", adjustEvent.eventToken, adjustEvent.revenue, adjustEvent.currency, adjustEvent.transactionId);
		}
	}
}
