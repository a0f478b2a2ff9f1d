/*
 * Tracks a stamina value that regenerates against server time. A snapshot holds a value and the
 * time it was taken. The constructor and the lastUpdateValue and lastUpdateTime setters record it.
 * staminaNow projects the current value from that snapshot and interval, and restTime gives a
 * minute-and-second countdown formatted through MessageManager. Observers watch the reactive
 * stamina property, and both Value and lastUpdateValue write to it. The class is marked
 * Serializable, so its public fields can be saved with the object that holds it.
 */
using System;
using UniRx;
using UnityEngine;
using MessageManager = Message.MessageManager;
using Caltenex.WebNetwork;
using DBaccessor;

namespace Tiger.OutGame
{
	[Serializable]
	public class StaminaTimer
	{
		/// <summary>
		/// -1 means not yet loaded. RecoveryTime fills it lazily from the DB.
		/// </summary>
		private int recoveryTime = -1;

		public int lastStamina;
		private int max;
		public int interval;	// ミリ秒
		
		public IntReactiveProperty stamina = new IntReactiveProperty();

		public DateTime lastTime;

		public string dateTime;

        private void UpdateStamina(int stamina)
        {
            Debug.LogWarning("staminaNow: " + staminaNow);
        }

        /// <summary>
        /// The snapshot is taken at the current server time, so staminaNow counts regeneration from
        /// construction onward.
        /// </summary>
        public StaminaTimer(int stamina = 0)
        {
            this.lastUpdateValue = stamina;
            this.lastUpdateTime = Utility.NowServerDateTime();
        }
		
		#region プロパティ
		public int Value
		{
			set
			{
                this.stamina.Value = value;
			}	
			get
			{
				return this.stamina.Value;
			}
		}

		public int Max
		{
			set
			{
				this.max = value;
			}	
			get
			{
				return this.max;
			}
		}

        /// <summary>
        /// The setter updates both the snapshot base and the reactive property. The Value setter
        /// changes only the reactive property, so staminaNow keeps projecting from the old base.
        /// </summary>
        public int lastUpdateValue
        {
            set
            {
                lastStamina = value;
                this.stamina.Value = value;
            }
            get
            {
                return lastStamina;
            }
        }

        /// <summary>
        /// Keeps the dateTime string in step with lastTime, so both always describe the same
        /// moment.
        /// </summary>
        public DateTime lastUpdateTime
        {
            set
            {
                this.lastTime = value;
                this.dateTime = BasicExtentions.ToLongDateTime(lastTime);
            }
            get
            {
                return this.lastTime;
            }
        }
		#endregion
		
		#region メソッド
		/// <summary>
		/// Returns an empty string until the OutGameText message group is loaded, so callers can
		/// poll it safely before loading finishes.
		/// </summary>
		public string ToNumber()
		{
			if(!MessageManager.Instance.IsReadyGroup(DBaccessor.MESSAGEGROUP.Defs.OutGameText))
			{
				return string.Empty;
			}
			
			return MessageManager.Instance.GetMessage(12864, Value,Max);
		}
		#endregion

		#region Gaugeの機能
		/// <summary>
		/// Plain float division. Stamina 30 with Max 60 gives 0.5. A Max of 0 gives infinity or
		/// NaN.
		/// </summary>
		public float staminaRatio
		{
			get {
				return (float)this.stamina.Value / (float)Max;
			}
		}
		public bool IsMax
		{
			get {
				return this.stamina.Value >= Max;
			}
		}

		/// <summary>
		/// Example: lastUpdateValue 10, interval 300 and 1000 s elapsed give 1000/300 = 3, so the
		/// result is 13, clamped to 0..Max. An interval of 0 or less adds one point per second. The
		/// IsMax shortcut tests the stored stamina.Value, not the projected value.
		/// </summary>
		public int staminaNow
		{
			get
			{
				// Max と同じ場合は何もしない
				if (IsMax)
				{
					return stamina.Value;
				}

				// 現在の時刻と保存時刻の差分計算を行い受け取る(マイナス値は内部で0に補正)
				TimeSpan span = Utility.NowServerDateTime() - lastTime;

				// 経過秒数取得
				int diffSeconds = (int)Math.Min(span.TotalSeconds, int.MaxValue);

				// 回復間隔で求めた秒数で割る
				int flooredSpan = interval > 0 ? diffSeconds / interval : diffSeconds;

				// 最終保存値に回復した分の値を足した数 最大値以下になるよう補正
				int ret = Mathf.Clamp(lastUpdateValue + flooredSpan, 0, Max);

                return ret;
            }
		}

		public string restTime
		{
			get
			{
                // 指定の最大値であれば何もしない
                if( IsMax )
                {
                    return string.Empty;
                }

                // Example: Max 100, snapshot 97 and interval 300 mean the stamina is full 900 s
                // after lastUpdateTime. With 700 s left and a RecoveryTime of 300, 700 % 300 =
                // 100, so 1 minute 40 seconds is shown, which counts down to the next single
                // point.
                int releaseStamina = Max - lastUpdateValue;

                // 回復に必要な秒数
                int componetSeconds = releaseStamina * interval;

                // 最後に更新した日時
                DateTime nextDateTime = lastUpdateTime + System.TimeSpan.FromSeconds(componetSeconds);

                // 現在時刻と回復させた日時の差分
                System.TimeSpan timeSpan = nextDateTime - Utility.NowServerDateTime();

                // 回復時間が0以下 現在期限内で回復しきっていない
                if (this.RecoveryTime <= 0 || timeSpan.TotalSeconds <= 0)
                {
                    return string.Empty;
                }

                // 回復時間を分と秒に直す必要がある
                // 均等に分けられないときの為の秒数
                int seconds = (int)timeSpan.TotalSeconds % this.RecoveryTime;

                if (!MessageManager.Instance.IsReadyGroup(DBaccessor.MESSAGEGROUP.Defs.OutGameText))
                {
                    return string.Empty;
                }

                string ret = string.Format(MessageManager.Instance.GetMessage(12966), seconds / 60, seconds % 60);
                
                return ret;
            }
		}

        /// <summary>
        /// 回復時間
        /// </summary>
        public int RecoveryTime
        {
            get {
                // The value is fetched again while it is 0 or less. If the DB value is 0 or less,
                // every call queries again, and restTime returns an empty string.
                if (this.recoveryTime <= 0 && DB.IsReady)
                {
                    this.recoveryTime = DB.Instance.CommonKeyValue.IntValue(5000u);
                }

                return this.recoveryTime;
            }
        }
		#endregion
	}
}
