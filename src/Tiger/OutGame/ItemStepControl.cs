/*
 * Row control for choosing how many of an item to use. Assigning item shows it and loads its saved
 * step, or hides the row when the item is null. The Step setter clamps changes to the item's
 * count, writes them back to item.step and raises onStep. The buttons act through the reactive
 * step: down is enabled only above zero, up only while the command from SetStepMax can execute.
 * SetStepMax must be called before the up button can be used.
 */
using UnityEngine;
using UI = UnityEngine.UI;
using UniRx;
using System;
using UnityAction = UnityEngine.Events.UnityAction;
using UnityEvent = UnityEngine.Events.UnityEvent;

namespace Tiger.OutGame
{
	public class ItemStepControl : MonoBehaviour, IDataSelector<Item>, IDataHandler<Item> {
		public ItemIconControl	itemIcon;
		public UI.Text			itemName;
		public UI.Text			itemDetail;
		public UI.Text			itemCost;
		public UI.Graphic		busyFrame;
		public UI.Text			stepNumber;
		public UI.Button		stepUp;
		public UI.Button		stepDown;


		//	アイテムが選択された時
		[Serializable] public class ItemStepEvent : UnityEngine.Events.UnityEvent<ItemStepControl>{}
		public ItemStepEvent	onStep = new ItemStepEvent();

		private ReactiveProperty<Item>	_item = new ReactiveProperty<Item>();
		public Item item{
			get{ return _item.Value; }
			set{
				_item.Value = value;
				gameObject.SetActive(item != null);
				if(item != null){
					itemIcon.item = value;
					itemName.text = item.name;
					itemDetail.text = Message.MessageManager.Instance.GetMessage(13072, item.count);
					itemCost.text = string.Format("{0}", item.price);
					// The stored step is restored directly here, without clamping and without
					// raising onStep.
					step.Value = item.step;
				}else{
					step.Value = 0;
				}
			}
		}

		public ReactiveProperty<int>	step = new ReactiveProperty<int>();

		void Start(){
			//	数値0の場合はダウンボタンタブ不可
			ReactiveCommand	downCommand = step.Select((a)=>a>0).ToReactiveCommand();
			downCommand.BindTo(stepDown).AddTo(this);

			stepUp.onClick.AddListener(OnStepUp);
			stepDown.onClick.AddListener(OnStepDown);
			step.SubscribeToText(stepNumber);
			// The busy frame marks rows that have a non-zero amount chosen.
			step.Subscribe((a)=>busyFrame.gameObject.SetActive(0<a));
		}

		//	アイテム使用数を設定し、数量設定を反映する
		public int Step{
			get{ return step.Value; }
			set{
				if(item != null){
					// Example: with a count of 5, setting 7 gives 5 and setting -1 gives 0. If
					// item is null, the assignment is ignored entirely.
					step.Value = Mathf.Clamp(value, 0, item.count);
					item.step = step.Value;
					onStep.Invoke(this);
				}
			}
		}

		//	IDataHandlerインターフェイスを実装
		public Item Value{
			get{ return item; }
			set{ item = value; }
		}

		//	データをアイコンにセットするとき呼ばれる
		public void SetData(Item data){
			Value = data;
		}

		//	IDataSelectorインターフェイスを実装

		//	アイテムが選択されているかどうか
		public bool Selected{
			// The selection properties are derived from Step, and their setters ignore any value
			// given to them.
			get{ return 0<Step; }
			set{
			}
		}

		//	選択されているアイテムの数字
		public int SelectNumber{
			get{ return Step; }
			set{
			}
		}

		//	アイテム増
		//	keyRepeatにより長押しの繰り返し動作がされる
		private void OnStepUp(){
			Debug.LogWarningFormat(this, "OnStepUp: {0}, {1}", Step, stepMax.CanExecute);
			// Increments only while the stepMax command allows it, so an external limit can stop
			// further additions.
			if(stepMax.CanExecute.Value)Step ++;
		}

		//	アイテム減
		//	keyRepeatにより長押しの繰り返し動作がされる
		private void OnStepDown(){
			Debug.Log("OnStepDown: " + Step);
			Step --;
		}

		//	Star権を使用する添加アイテムのために、数量上限をコントロールする
		private ReactiveCommand	stepMax;
		/// <summary>
		/// Binds the up button's interactable state to the given command and registers the caller's
		/// onStep listener. It also makes both buttons repeat their step while held down.
		/// </summary>
		public void SetStepMax(ReactiveCommand command, UnityEngine.Events.UnityAction<ItemStepControl> call){
			stepMax = command;
			stepMax.BindTo(stepUp).AddTo(this);

			onStep.AddListener(call);
			stepUp.OnRepeatIntervalAsObservable().Subscribe(_=>OnStepUp()).AddTo(this);
			stepDown.OnRepeatIntervalAsObservable().Subscribe(_=>OnStepDown()).AddTo(this);
		}
	}
}
