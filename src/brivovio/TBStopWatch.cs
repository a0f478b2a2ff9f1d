/*
 * Wraps Stopwatch with a tick offset. Reported time is the offset plus ticks measured since the
 * last reset, given as raw ticks, milliseconds or 65536 units per second.
 */
using System.Diagnostics;

namespace brivovio
{	//ストップウォッチ
	public class TBStopWatch {
		private Stopwatch		_sw;
		private long			_offset;

		//コンストラクタ
		public TBStopWatch() {
			_sw = new Stopwatch();
			_offset = 0;
		}
		public TBStopWatch(long time) {
			_sw = new Stopwatch();
			_offset = time;
		}

		//Queryのカウント数
		public static long Frequency { get{ return Stopwatch.Frequency; } }

		//タイマーの経過数を取得する。
		public long GetElapsedTicks() {
			return _offset + _sw.ElapsedTicks;
		}

		//タイマーの経過数をTBFixed.OneのTick数に合わせて取得する。
		public long GetTBFixedTime() {
			// Multiplying before dividing keeps sub-second precision. At a Frequency of
			// 10,000,000, 5,000,000 ticks give 32768.
			return this.GetElapsedTicks() * 65536L / Frequency;
		}

		//タイマーの経過数をミリ秒で取得する。
		public long GetElapsedMilliseconds() {
			return this.GetElapsedTicks() * 1000L / Frequency;
		}

		//タイマー開始
		public void Start() {
			_sw.Start();
		}

		//タイマー停止
		public	void Stop() {
			_sw.Stop();
		}

		//再開始
		public void ReStart() {
			// Folds elapsed ticks into the offset so the total keeps growing across the reset.
			// ReStart(long) replaces the offset instead.
			_offset += _sw.ElapsedTicks;
			_sw.Reset();
			_sw.Start();
		}
		
		//再開始
		public void ReStart(long time) {
			_offset = time;
			_sw.Reset();
			_sw.Start();
		}

		//タイマー動作中か？
		public bool IsRun() {
			return _sw.IsRunning;
		}
	}
}
