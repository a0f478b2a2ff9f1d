using UnityEngine;

namespace brivovio
{
	// One touch slot of TBinput: where the finger went down and how long it has been held.
	public class TBtouch {
		public Vector2 StartPos = Vector2.zero;
		public Vector2 PrevPos = Vector2.zero;
		public Vector2 TapStartPos = Vector2.zero;
		public Vector2 LastEndPos = Vector2.zero;

		public bool Tap;
		public bool Move;
		public bool Stop;
		public TBinput.Direction Dir = TBinput.Direction.DONOT;

		//押してからの時間
		public float TapTime;
		public float FlickTime;

		public void Press(Vector2 pos) {
			StartPos = pos;
			PrevPos = pos;
			TapTime = 0f;
			FlickTime = 0f;
		}

		public void Update(float delta) {
			TapTime += delta;
			FlickTime += delta;
		}
	}
}
