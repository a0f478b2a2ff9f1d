/*
 * Turns one-finger drags into flicks and passes each accepted flick's vector and start point to
 * every registered callback. A drag starts when the touch count goes from 0 to 1. Any other change
 * of count ends it, and only a change from 1 to 0 judges it as a flick. While one finger stays
 * down, its position is tracked each frame, and the drag is dropped if the finger rests too long.
 */
using System.Collections.Generic ;
using UnityEngine ;

namespace Tiger.OutGame {
	public class InputFlick : MonoBehaviour{
		bool flick;						// フリックキャンセルクロージャ
		bool flickStop;					// イドキャンセルクロージャ
		Vector2 flickStart;				// フリック始点
		Vector2 flickPrevPos;			// 直前のタッチ位置
		float flickTime;				// フリック時間計測
		float flickStopTime;			// イドキャンセル時間
		int prevTouchNum;				// 直前のタッチ数
		[ SerializeField, Range( 0 , 1 ) ] public float flickNormalVecLimitX = 1;
		[ SerializeField, Range( 0 , 1 ) ] public float flickNormalVecLimitY = 1;
		public float flickStopRangeRate = 0.005f;	// イド判定開始位置のフリック許容範囲
		public float flickStopTimeLimit = 0.1f;		// フリック中断時の許容時間
		public float flickMinRangeRate = 0.15f;		// オンフリックが起こるフリック最小距離比率
		public delegate void OnFlickFunc( Vector2 flickVec , Vector2 startPos );
		List< OnFlickFunc > onFlickFunc = new List< OnFlickFunc >();
		public void AddOnFlickFunc( OnFlickFunc func ) {
			if( onFlickFunc == null || func == null ) return;
			onFlickFunc . Add( func );
		}
		public void RemoveOnFlickFunc( OnFlickFunc func ) {
			if( onFlickFunc == null || func == null ) return;
			onFlickFunc . Remove( func );
		}
		public void RemoveAllOnFlickFunc() {
			if( onFlickFunc == null ) return;
			onFlickFunc . Clear();
		}
	 
		// タッチを検知する処理
		void Update(){
			int curTouchNum = brivovio.TBinput.GetTouchCount();
			if( curTouchNum != prevTouchNum ){
				if( curTouchNum == 1 ){
					// 1本指フリックの開始
					if( prevTouchNum == 0 ){
						// flick takes the result of the position read, so a failed read starts no
						// drag.
						flick = brivovio.TBinput.GetTouchPosition( 0 , ref flickStart );
						flickPrevPos = flickStart;
						flickStopTime = 0.0f;
					}
				}else{
					// 1本指フリックの終了
					if( curTouchNum == 0 && prevTouchNum == 1 && flick ){
						OnFlick();
					}
					CancelFlick();
				}
			}else CheckFlickStop( curTouchNum );
			prevTouchNum = curTouchNum;
		}
		void FixedUpdate () {
			if( flick ) flickTime += Time.deltaTime;
			if( flickStop ) flickStopTime += Time.deltaTime;
		}
		void CancelFlick(){
			flick = false;
			flickPrevPos = flickStart = Vector3.zero;
			flickStopTime = 0.0f;
		}
		void OnFlick(){
			// flickPrevPos is the last position read while one finger was down, because the
			// release frame reads no position.
			Vector2 nowAngle = flickPrevPos - flickStart ;
			Vector2 nowNrm = nowAngle . normalized ;
			// With the defaults on a 1080-pixel-wide screen, the drag must exceed 162 pixels.
			// Limits of 1 accept any direction, while a flickNormalVecLimitY of 0.5 would reject
			// drags more than 30 degrees from horizontal.
			if(
				nowAngle . magnitude > Screen . width * flickMinRangeRate	&&
				nowNrm . x <=  flickNormalVecLimitX + Mathf.Epsilon			&&
				nowNrm . x >= -flickNormalVecLimitX - Mathf.Epsilon			&&
				nowNrm . y <=  flickNormalVecLimitY + Mathf.Epsilon			&&
				nowNrm . y >= -flickNormalVecLimitY - Mathf.Epsilon			){
				PlayOnFlickFunc( nowAngle , flickStart );
			}
		}
		void PlayOnFlickFunc( Vector2 flickVec , Vector2 startPos ) {
			if( onFlickFunc == null ) return;
			for( int i = 0 ; i < onFlickFunc.Count ; i++ ) onFlickFunc[ i ] ( flickVec , startPos );
		}
		void CheckFlickStop( int touchNum ) {
			if( touchNum != 1 || !flick ) return;				// フリック終了
			Vector2 nowPos = Vector2.zero;
			brivovio.TBinput.GetTouchPosition( 0 , ref nowPos );
			// Example: the default 0.005 on a 1080-wide screen treats moving less than 5.4 pixels
			// since the last frame as resting.
			flickStop = ( ( nowPos - flickPrevPos ) . magnitude < Screen.width * flickStopRangeRate ) ; // 画面横幅基準でフリック停止を判断
			// Any movement resets the rest timer, so only an unbroken pause longer than
			// flickStopTimeLimit cancels the drag.
			if( !flickStop ) flickStopTime = 0.0f;
			else if( flickStopTime > flickStopTimeLimit ) {
				CancelFlick();
			}
			flickPrevPos = nowPos;
		}

	}
}
