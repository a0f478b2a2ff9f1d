using System.Collections.Generic;

namespace Tiger.InGame
{
	// An order held in an OrderList; T is what the order carries.
	public interface IOrder<T>
	{
		void Order();
		void Lock();
		void Unlock();
		bool IsLocked();
		void OnAdd();
		void OnRemove();
		void OnUpdate(uint orderNumber);
		T GetValue();
	}

	public interface IOrderSendable<T>
	{
		void Send(IOrder<T> order);
	}

	public interface IOrderReceivable<T>
	{
		void Receive(IOrder<T> order);
	}

	// Decides which orders an OrderList keeps when one is added.
	public interface IOrderListThrottle<T>
	{
		bool Adjust(List<IOrder<T>> list, IOrder<T> nowOrder, List<IOrder<T>> dstCutOffList);
		bool Overflows(List<IOrder<T>> list, IOrder<T> nowOrder);
	}
}
