/*
 * Runs tasks for one owner, with Add and Remove only queuing work, so neither changes the task
 * list while it is being iterated. Each Update exits and drops queued removals, then executes the
 * rest. It then enters and appends queued additions, and finally exits tasks that ended during
 * that pass.
 */
using System.Collections.Generic;

namespace brivovio
{
	//タスククラス
	public abstract class TBtask<T> where T : class {
		public abstract void Enter( T entity );                 //タスク開始メソッド
		public abstract void Execute( T entity, float delta_time );
		public abstract void Exit( T entity );					//タスク終了

		private bool			_is_end;						//終了フラグ
		
		//コンストラクタ
		public TBtask() {}

		/// <summary>
		/// The flag is never cleared, so a re-added finished task is removed again after its first
		/// Execute.
		/// </summary>
		public void SetEnd() { _is_end = true; }				//タスク終了
		public bool IsEnd() { return _is_end; }					//タスクが終了したのか？
	}
	
	//タスク管理クラス
	public class TBtaskMachine<T> where T : class {
		private T						_owner;					//オーナー
		protected List<TBtask<T>>		_task_list;				//タスクリスト
		private List<TBtask<T>>			_add_list;				//追加予定のタスクリスト
		private List<TBtask<T>>			_remove_list;			//削除予定のタスクリスト

		//コンストラクタ
		public TBtaskMachine( T owner ) {
			_owner = owner;
			_task_list = new List<TBtask<T> >();
			_add_list = new List<TBtask<T> >();
			_remove_list = new List<TBtask<T> >();
		}

		//定期実行
		public void Update( float delta_time ) {
			int task_list_cnt = _remove_list.Count;
			for( int i = 0; i < task_list_cnt; ++i ) {
				TBtask<T>	del_task = _remove_list[i];
				
				//排除予定
				del_task.Exit( _owner );
				_task_list.Remove(del_task);
			}
			_remove_list.Clear();
			
			task_list_cnt = _task_list.Count;
			for( int i = 0; i < task_list_cnt; ++i ) {
				TBtask<T>	task = _task_list[i];
				
				//実行中
				task.Execute( _owner, delta_time );
				
				//終了チェック
				if(task.IsEnd()) {
					//終了していたら、移動する。
					this.Remove(task);
				}
			}
			
			task_list_cnt = _add_list.Count;
			for( int i = 0; i < task_list_cnt; ++i ) {
				TBtask<T>	add_task = _add_list[i];
				
				//追加予定
				add_task.Enter( _owner );
				_task_list.Add(add_task);
			}
			_add_list.Clear();
			
			task_list_cnt = _remove_list.Count;
			for( int i = 0; i < task_list_cnt; ++i ) {
				TBtask<T>	del_task = _remove_list[i];
				
				//排除予定
				del_task.Exit( _owner );
				_task_list.Remove(del_task);
			}
			_remove_list.Clear();
		}
				
		//タスク追加
		public	void Add( TBtask<T> task ) {
			if( task != null ) {
				_add_list.Add( task );
			}
		}
		
		//タスク削除
		public	void Remove( TBtask<T> task ) {
			if( task != null ) {
				_remove_list.Add( task );
			}
		}

		// 削除
		public void Clear() {
			// Only listed tasks are queued, so tasks still waiting to be added survive the next
			// Update.
			_remove_list.AddRange( this._task_list );
		}
	}
}
