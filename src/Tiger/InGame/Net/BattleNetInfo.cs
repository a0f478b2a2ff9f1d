namespace Tiger.InGame.Net
{
	/// <summary>
	/// What the battle has sent to and received from the room: the turn being played and the
	/// relay's answers for load, wave start, turn end, battle end, continue and extra skip.
	/// </summary>
	public class BattleNetInfo
	{
		// Turns count from 1, as the relay counts them.
		private const long FirstTurn = 1;

		private long lastTurnEnd = -1;

		public long TurnCount { get; private set; } = FirstTurn;

		public bool RcvLoadEnd { get; private set; }

		public bool RcvWaveStart { get; private set; }

		public bool RcvBattleEnd { get; private set; }

		// The relay has ended the turn being played.
		public bool RcvTurnEnd
		{
			get { return lastTurnEnd >= TurnCount; }
		}

		public bool SendTurnEndRPC { get; set; }

		public bool ReceiveContinue { get; private set; }

		public long ReceiveSpSkipTurnCount { get; set; } = -1;

		public void InitializeCallbackHandler()
		{
			TurnCount = FirstTurn;
			lastTurnEnd = -1;
			RcvLoadEnd = false;
			RcvWaveStart = false;
			RcvBattleEnd = false;
			SendTurnEndRPC = false;
			ReceiveContinue = false;
			ReceiveSpSkipTurnCount = -1;
		}

		public void SetLoadEnd(bool isEnd)
		{
			RcvLoadEnd = isEnd;
		}

		public void SetWaveStart(bool isStart)
		{
			RcvWaveStart = isStart;
		}

		public void SetBattleEnd(bool isEnd)
		{
			RcvBattleEnd = isEnd;
		}

		public void SetTurnEnd(long turn)
		{
			if (turn > lastTurnEnd)
			{
				lastTurnEnd = turn;
			}
		}

		// The turn end was handled; play goes on to the next turn.
		public void AddReferenceTurn()
		{
			++TurnCount;
		}

		public void SetReceiveContinue()
		{
			ReceiveContinue = true;
		}

		public void ResetContinueFlag()
		{
			ReceiveContinue = false;
		}
	}
}
