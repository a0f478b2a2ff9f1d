/*
 * Finite-state machine for an owner object, holding one current state and one optional global
 * state. Update runs the global state before the current one. A change exits the old state before
 * entering the new one.
 */
namespace brivovio
{
	//ステート（任意の状態）クラス
	public abstract class TBstate<T> where T : class {
		public abstract void Enter( T entity );                 //ステートのメソッド
		public abstract void Execute( T entity, float delta_frame );
		public abstract void Exit( T entity );
		public abstract int GetStateType();
	}


	//ステート管理クラス
	public class TBstateMachine<T> where T : class {
		private T						_owner;					//オーナー
		private TBstate<T> _current;                    //カレントのステート
		private TBstate<T> _prev;                       //前のステート
		private TBstate<T> _global;                     //globalステート

		public TBstateMachine( T owner ) {
			_owner = owner;
		}

		public TBstate<T> CurrentState { get{ return _current; } }
		public TBstate<T> PrevState { get{ return _prev; } }
		public TBstate<T> GlobalState { get{ return _global; } }

		//定期実行
		public void Update( float delta_frame ) {
			if( _global != null ) {
				_global.Execute( _owner, delta_frame );
			}
			if( _current != null ) {
				_current.Execute( _owner, delta_frame );
			}
		}
		
		//グローバルステート切り替え
		public void ChangeGlobalState( TBstate<T> new_state ) {
			if( _global != null ) _global.Exit( _owner );
			_global = new_state;
			if( _global != null ) _global.Enter( _owner );
		}

		//ステート切り替え
		public	void ChangeState( TBstate<T> new_state ) {
			// The previous state is kept so a revert can return to it. After A→B, a revert goes to
			// A and records B as previous, so a second revert returns to B.
			_prev = _current;
			if( _current != null ) _current.Exit( _owner );
			_current = new_state;
			if( _current != null ) _current.Enter( _owner );
		}

		//前のステートに戻る
		public void RevertToPrevState() {
			this.ChangeState( _prev );
		}
	}
}
