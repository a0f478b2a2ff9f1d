using System;
using UniRx;
using Message;

namespace Tiger.OutGame
{
	public class MessageBuilder
	{
		/// <summary>
		/// メッセージの表示値を取得
		/// </summary>
		/// <param name="messageId">Message identifier.</param>
		/// <param name="args">Arguments.</param>
		/// <returns>The message.</returns>
		public static string GetMessage(uint messageId, params object[] args)
		{
			// Only an argument whose runtime type is exactly Stage counts; a subclass of Stage is
			// not matched. A null entry in args would throw on GetType.
			var stage = ArrayExtentions.Find(args, (object a) => (a.GetType() == typeof(Stage))) as Stage;
			var message = (
				              stage == null
					              ? MessageManager.Instance.GetMessage(messageId, args)
					              : MessageManager.Instance.GetStageMessage(messageId, stage, args)
			              );
			return message;
		}
		/// <summary>
		/// メッセージの表示値を取得
		/// </summary>
		/// <param name="condition">Condition.</param>
		/// <param name="msg1">Message when the condition is true.</param>
		/// <param name="msg2">Message when the condition is false.</param>
		/// <param name="args">Arguments.</param>
		/// <returns>The message.</returns>
		public static string GetMessage(bool condition, uint msg1, uint msg2, params object[] args)
		{
			return (MessageManager.Instance.GetMessage(condition ? msg1 : msg2, args));
		}


		/// <summary>
		/// 数値比較メッセージ
		/// </summary>
		/// <returns>The message.</returns>
		/// <param name="msg1">Message when arg1 is less than arg2.</param>
		/// <param name="msg2">Message otherwise.</param>
		/// <param name="arg1">Arg1.</param>
		/// <param name="arg2">Arg2.</param>
		public static string GetMessage(uint msg1, uint msg2, int arg1, int arg2)
		{
			// Both numbers are passed as format arguments to whichever message is chosen, so both
			// messages may refer to either value.
			var message = GetMessage(arg1 < arg2, msg1, msg2, arg1, arg2);
			return message;
		}

		/// <summary>
		/// 取得数メッセージを返却する
		/// [コンプリート済み]、[NN枚]枚
		/// </summary>
		/// <returns>一致か枚数メッセージ</returns>
		/// <param name="arg1">チェック番号</param>
		/// <param name="arg2">表示文字列</param>
		public static string GetCountMessage(int arg1, int arg2)
		{
			// Picks message 8238 when arg1 is less than arg2, otherwise 8239.
			return GetMessage(8238, 8239, arg1, arg2);
		}

		/// <summary>
		/// 価格メッセージを返却する
		/// [NNコイン]が足りません。
		/// </summary>
		/// <returns>価格メッセージ</returns>
		/// <param name="arg1">引換数</param>
		public static string GetPriceMessage(int arg1)
		{
			var arg2 = PlayerStatus.current.coin.Value;
			// The first message is used when the price is at most the player's current coin count;
			// the price and the coin count are both passed.
			return GetMessage(arg1 <= arg2, 8240, 8241, arg1, arg2);
		}
		
		/// <summary>
		/// TimeSpanを文字列に変換して返します.
		/// 日数・時間・分・秒のいずれか１つだけを返します.
		/// （例：「3日間」「5時間」「15分」「24秒」）
		/// </summary>
		/// <param name="message_id">Message identifier.</param>
		/// <param name="timeSpan">Time span.</param>
		public static string GetTimeSpanMessage(uint message_id, TimeSpan timeSpan)
		{
			var unitNumber = string.Empty;
			var timeUnit = string.Empty;

			// Spans over 365 days, and spans of zero or negative length, give an empty string.
			if (timeSpan.Days > 365) return string.Empty;

			// Only the largest nonzero unit is shown, truncated: 2 days 23 hours becomes 2 days,
			// and 59 seconds stays 59 seconds.
			if (timeSpan.Days > 0) {
				unitNumber = timeSpan.Days.ToString();
				timeUnit = MessageManager.Instance.GetMessage(10382);
			} else if (timeSpan.Hours > 0) {
				unitNumber = timeSpan.Hours.ToString();
				timeUnit = MessageManager.Instance.GetMessage(10383);
			} else if (timeSpan.Minutes > 0) {
				unitNumber = timeSpan.Minutes.ToString();
				timeUnit = MessageManager.Instance.GetMessage(10384);
			} else if (timeSpan.Seconds > 0) {
				unitNumber = timeSpan.Seconds.ToString();
				timeUnit = MessageManager.Instance.GetMessage(10385);
			} else {
				return string.Empty;
			}
			
			return MessageManager.Instance.GetMessage(message_id, unitNumber, timeUnit);
		}
	}
}
