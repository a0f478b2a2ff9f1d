using System.Collections.Generic;

namespace Tiger.InGame
{
	/// <summary>
	/// \~japanese バトルの追加行動順管理クラス
	/// </summary>
	public class AdditionalActionOrder
	{
		/// <summary>
		/// 行動順の列挙用情報
		/// </summary>
		public struct OrderData
		{
			/// <summary>
			/// 行動
			/// </summary>
			public readonly ActionData action;

			/// <summary>
			/// 行動の実行元情報
			/// </summary>
			public readonly SourceData source;

			public OrderData(ActionData action, SourceData source)
			{
				this.action = action;
				this.source = source;
			}
		}

		/// <summary>
		/// 追加行動1件に伴うメモリ保持用の型
		/// </summary>
		public struct ActionData
		{
			/// <summary>
			/// 追加行動を行う人物のポインタ
			/// </summary>
			public Actor actor;

			/// <summary>
			/// 追加行動のID（アビリティで使用するID）
			/// </summary>
			public uint actionUid;
		}

		/// <summary>
		/// 追加行動に紐づく情報
		/// </summary>
		public struct SourceData
		{
			/// <summary>
			/// 各パーティのID
			/// </summary>
			public TeamID teamId;

			/// <summary>
			/// パーティ内インデックス番号
			/// </summary>
			public int teamIndex;

			/// <summary>
			/// アビリティカテゴリ列挙のラベル
			/// </summary>
			public byte categoryUid;

			/// <summary>
			/// スキルなら使用スロット番号
			/// </summary>
			public int slotId;
		}

		/// <summary>
		/// 行動順リストそのもの
		/// </summary>
		private List<OrderData> orders = new List<OrderData>(
			TeamIDExtensions.TeamNum * 5 * 3);

		/// <summary>
		/// 行動順の取得
		/// </summary>
		public List<OrderData> Orders
		{
			get { return this.orders; }
		}

		/// <summary>
		/// \~japanese 行動順のクリア
		/// </summary>
		public void Clear()
		{
			this.orders.Clear();
		}

		/// <summary>
		/// \~japanese 対象者を指定してリストから削除する
		/// \~english Remove value on list by key actor
		/// </summary>
		/// <param name="actor">\~japanese 削除したい対象者のポインタ \~english Pointer to target you want to remove</param>
		public void RemoveByActor(Actor actor)
		{
			// Removes every queued action of this actor, whatever its slot.
			this.orders.RemoveAll(x => actor == x.action.actor);
		}

		/// <summary>
		/// \~japanese 対象者とスロットを指定してリストから削除する
		/// \~english Remove value on list by key actor and slot
		/// </summary>
		/// <param name="actor">\~japanese 削除したい対象者のポインタ \~english Pointer to target you want to remove</param>
		/// <param name="slotId">\~japanese 削除したい対象のスロット番号 \~english Target's slot ID you want to remove</param>
		public void Remove(Actor actor, int slotId)
		{
			// Only entries matching both the actor and the slot are removed, so other slots of the
			// same actor stay queued.
			this.orders.RemoveAll(x => actor == x.action.actor && slotId == x.source.slotId);
		}

		/// <summary>
		/// \~japanese 行動と行動実行元情報を取得リストに積む
		/// \~english Enqueue value by actor, actionUid and slot
		/// </summary>
		/// <param name="actor">\~japanese 対象者 \~english Target actor</param>
		/// <param name="actionUid">\~japanese 行動UID \~english Target's action</param>
		/// <param name="slotId">\~japanese スキルの場合のスロット番号 \~english Target's slot ID</param>
		public void Enqueue(Actor actor, uint actionUid, int slotId)
		{
			var actionInfo = new ActionData();
			actionInfo.actor = actor;
			actionInfo.actionUid = actionUid;

			var sourceInfo = new SourceData();
			// Team id, team index and category are copied at enqueue time, so later team changes
			// do not alter an order already queued.
			sourceInfo.teamId = actor.JoinTeam.teamId;
			sourceInfo.teamIndex = actor.JoinTeam.teamIndex;
			// The category comes from the action definition, not from the caller.
			sourceInfo.categoryUid = DBaccessor.DB.Instance.BattleActionParam.get_category(actionUid);
			sourceInfo.slotId = slotId;

			var info = new OrderData(actionInfo, sourceInfo);

			this.orders.Add(info);
		}

		/// <summary>
		/// \~japanese リストから積んだ行動順を取り出す
		/// </summary>
		/// <returns>\~japanese 行動順情報 \~english Order information</returns>
		public OrderData Dequeue()
		{
			// Throws when the list is empty; callers check the count or use GetFront first.
			var dstOrder = this.orders[0];
			this.orders.RemoveAt(0);
			return dstOrder;
		}

		/// <summary>
		/// Non-throwing peek; leaves the order in the list and returns false when empty.
		/// </summary>
		public bool GetFront(ref OrderData dstOrder)
		{
			if (0 >= this.orders.Count)
			{
				return false;
			}

			dstOrder = this.orders[0];
			return true;
		}
	}
}
