/*
 * Runs the auto-formation condition dialog. Three groups of toggles choose an attribute, a
 * preferred parameter and an assign type, and the current choices sit in fields that GetCondition
 * packs into an AutoDeckCondition. Show does the one-time setup, resets every group to
 * AutoDeckCondition.Default and opens the dialog. The confirm and cancel buttons only record which
 * one was pressed; the callback from SetCloseAction receives that state when the dialog closes, so
 * closing by any other route reports CANCEL. As a serializable plain class, it does nothing until
 * its owner calls Show.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{

	/// <summary>
	/// バトルラインナップシーンの自動編成条件ダイアログ
	/// </summary>
	[System.Serializable]
	public class AutoDeckConditionDialog
	{
		public enum ButtonState
		{
			OK,
			CANCEL,
		}

		public delegate void OnButtonEvent(ButtonState button);

		// 確定ダイアログ
		[SerializeField]
		DialogControl _dialog;

		///-------------------------------------------
		/// Attributeのリスト

		[Header("Attribute")]

		// ○
		[SerializeField]
		Toggle _attributeToggle_red;
		// △
		[SerializeField]
		Toggle _attributeToggle_green;
		// ☆
		[SerializeField]
		Toggle _attributeToggle_blue;
		// □
		[SerializeField]
		Toggle _attributeToggle_white;
		// ●
		[SerializeField]
		Toggle _attributeToggle_black;
		// なし
		[SerializeField]
		Toggle _attributeToggle_none;

		/// <summary>
		/// Built in Init and null until Show has run at least once; SetAttribute iterates it, so it
		/// must exist first.
		/// </summary>
		ToggleUintHolder[] _attributeToggles;


		///-------------------------------------------
		/// Parameterのリスト

		[Header("Parameter")]

		// 編成力
		[SerializeField]
		Toggle _parameterToggle_totalPower;
		// 攻撃力
		[SerializeField]
		Toggle _parameterToggle_attack;
		// 防御力
		[SerializeField]
		Toggle _parameterToggle_defense;

		ToggleParameterHolder[] _parameterToggles;


		///-------------------------------------------
		/// AssignTypeのリスト

		[Header("AssignType")]

		// 均等割
		[SerializeField]
		Toggle _assignTypeToggle_evenly;
		// 大人数連合
		[SerializeField]
		Toggle _assignTypeToggle_forMulti;

		ToggleAssignTypeHolder[] _assignTypeToggles;

		///-------------------------------------------

		// 初期化したかどうか
		bool _isInitialzed;

		// 現在の選択属性
		uint _currentAttribute;

		// 現在の選択優先パラメータ
		AutoDeckDirector.AutoDeckCondition.PreferredParameter _currentParameter;

		// 現在の選択割り振りタイプ
		AutoDeckDirector.AutoDeckCondition.AssignLogicType _currentAssignType;

		// ボタンが押されたかどうか
		ButtonState _buttonState = ButtonState.CANCEL;

		// (Exp) ボタンが押された時に実行する処理登録
		OnButtonEvent _clickEvent;

		public void Show()
		{
			Init();
			// Reset on every showing so a button pressed in an earlier showing does not carry
			// over.
			_buttonState = ButtonState.CANCEL;

			// 自動編成条件初期化(Default値送りで実施)
			AutoDeckDirector.AutoDeckCondition cond = AutoDeckDirector.AutoDeckCondition.Default;
			// These setters iterate the toggle arrays, so they must run after Init.
			SetAttribute(cond.Attribute);
			SetParameter(cond.Parameter);
			SetAssignType(cond.AssignType);

			if (_dialog != null)
			{
				_dialog.Show();
			}
		}


		public AutoDeckDirector.AutoDeckCondition GetCondition()
		{
			return new AutoDeckDirector.AutoDeckCondition(_currentAttribute, _currentParameter, _currentAssignType);
		}

		/// <summary>
		/// Replaces any earlier action; only one callback is kept.
		/// </summary>
		public void SetCloseAction(OnButtonEvent ev)
		{
			_clickEvent = ev;
		}

		void Init()
		{
			if (_isInitialzed)
			{
				return;
			}

			if (_dialog != null)
			{
				// 閉じるイベント登録
				_dialog.onClose.AddListener(OnClose);
				// はいボタン
				_dialog.confirmButton.onClick.AddListener(() =>
				{
					OnClickButton(ButtonState.OK);
				});
				// いいえボタン
				_dialog.cancelButton.onClick.AddListener(() =>
				{
					OnClickButton(ButtonState.CANCEL);
				});
			}

			if (_attributeToggles == null)
			{
				List<ToggleUintHolder> temp = new List<ToggleUintHolder>();
				// Attribute values 1 to 5 go to the five symbol toggles and 0 to the "none"
				// toggle. Because Default uses attribute 0, Show starts with the "none" toggle
				// selected.
				this.RegisterToggleHolder(temp, new ToggleUintHolder(_attributeToggle_red, 1));
				this.RegisterToggleHolder(temp, new ToggleUintHolder(_attributeToggle_green, 2));
				this.RegisterToggleHolder(temp, new ToggleUintHolder(_attributeToggle_blue, 3));
				this.RegisterToggleHolder(temp, new ToggleUintHolder(_attributeToggle_white, 4));
				this.RegisterToggleHolder(temp, new ToggleUintHolder(_attributeToggle_black, 5));
				this.RegisterToggleHolder(temp, new ToggleUintHolder(_attributeToggle_none, 0));

				temp.ForEach(t =>
				{
					// C# overload resolution picks the SetData overload whose holder type matches
					// this list's data type.
					t.onValueChanged = this.SetData;
				});

				_attributeToggles = temp.ToArray();
			}

			if (_parameterToggles == null)
			{
				List<ToggleParameterHolder> temp = new List<ToggleParameterHolder>();
				this.RegisterToggleHolder(temp, new ToggleParameterHolder(_parameterToggle_totalPower, AutoDeckDirector.AutoDeckCondition.PreferredParameter.TotalPower));
				this.RegisterToggleHolder(temp, new ToggleParameterHolder(_parameterToggle_attack, AutoDeckDirector.AutoDeckCondition.PreferredParameter.Attack));
				this.RegisterToggleHolder(temp, new ToggleParameterHolder(_parameterToggle_defense, AutoDeckDirector.AutoDeckCondition.PreferredParameter.Defense));

				temp.ForEach(t =>
				{
					t.onValueChanged = this.SetData;
				});

				_parameterToggles = temp.ToArray();
			}

			if (_assignTypeToggles == null)
			{
				List<ToggleAssignTypeHolder> temp = new List<ToggleAssignTypeHolder>();
				this.RegisterToggleHolder(temp, new ToggleAssignTypeHolder(_assignTypeToggle_evenly, AutoDeckDirector.AutoDeckCondition.AssignLogicType.Evenly));
				this.RegisterToggleHolder(temp, new ToggleAssignTypeHolder(_assignTypeToggle_forMulti, AutoDeckDirector.AutoDeckCondition.AssignLogicType.ForMulti));

				temp.ForEach(t =>
				{
					t.onValueChanged = this.SetData;
				});

				_assignTypeToggles = temp.ToArray();
			}

			_isInitialzed = true;
		}

		/// <summary>
		/// A null list or null holder adds nothing, so an unassigned toggle field simply has no
		/// entry in its group.
		/// </summary>
		void RegisterToggleHolder<T>(List<T> list, T toggleHolder)
		{
			if (list == null)
			{
				return;
			}
			if (toggleHolder != null)
			{
				list.Add(toggleHolder);
			}
		}

		/// <summary>
		/// Acts only when a toggle turns on with a value different from the current one. Turning a
		/// toggle off, or resyncing toggles to the value already stored, never calls SetAttribute
		/// again.
		/// </summary>
		private void SetData(ToggleDataHolder<uint> toggle, bool isOn)
		{
			// 今選択してる属性と違う属性のトグルがIsOnになったら変更
			if (isOn && toggle.Data != _currentAttribute)
			{
				SetAttribute(toggle.Data);
			}
		}

		private void SetData(ToggleDataHolder<AutoDeckDirector.AutoDeckCondition.PreferredParameter> toggle, bool isOn)
		{
			// 今選択してる優先パラメータと違うパラメータのトグルがIsOnになったら変更
			if (isOn && toggle.Data != _currentParameter)
			{
				SetParameter(toggle.Data);
			}

		}

		private void SetData(ToggleDataHolder<AutoDeckDirector.AutoDeckCondition.AssignLogicType> toggle, bool isOn)
		{
			// 今選択してる割り振りタイプと違うタイプのトグルがIsOnになったら変更
			if (isOn && toggle.Data != _currentAssignType)
			{
				SetAssignType(toggle.Data);
			}
		}

		void SetAttribute(uint attribute)
		{
			_currentAttribute = attribute;
			// The value is stored before the toggles are resynced, so any SetData call raised
			// during the loop already sees it as current.
			_attributeToggles.ForEach(t =>
			{
				t.EqualToToggleValue(attribute);
			});
		}

		void SetParameter(AutoDeckDirector.AutoDeckCondition.PreferredParameter param)
		{
			_currentParameter = param;
			_parameterToggles.ForEach(t =>
			{
				t.EqualToToggleValue(param);
			});
		}

		void SetAssignType(AutoDeckDirector.AutoDeckCondition.AssignLogicType assignType)
		{
			_currentAssignType = assignType;
			_assignTypeToggles.ForEach(t =>
			{
				t.EqualToToggleValue(assignType);
			});
		}

		void OnClose(DialogControl dialog)
		{
			// Null when SetCloseAction was never called; the close then reports to no one.
			if (_clickEvent != null)
			{
				_clickEvent(_buttonState);
			}
		}

		void OnClickButton(ButtonState button)
		{
			// Only records the choice; OnClose passes it on when the dialog closes.
			_buttonState = button;
		}


		/// <summary>
		/// 優先パラメータ用Toggleのホルダー
		/// </summary>
		[System.Serializable]
		class ToggleParameterHolder : ToggleDataHolder<AutoDeckDirector.AutoDeckCondition.PreferredParameter>
		{
			/// <summary>
			/// Only fixes the data type, so the holder can be kept in a typed array and matched to
			/// its SetData overload.
			/// </summary>
			public ToggleParameterHolder(Toggle toggle, AutoDeckDirector.AutoDeckCondition.PreferredParameter data)
				: base(toggle, data)
			{
			}
		}

		/// <summary>
		/// 割り振りタイプ用Toggleのホルダー
		/// </summary>
		[System.Serializable]
		class ToggleAssignTypeHolder : ToggleDataHolder<AutoDeckDirector.AutoDeckCondition.AssignLogicType>
		{
			public ToggleAssignTypeHolder(Toggle toggle, AutoDeckDirector.AutoDeckCondition.AssignLogicType data)
				: base(toggle, data)
			{
			}
		}
	}
}
