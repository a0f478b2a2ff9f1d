/*
 * Shows up to four effect icons for active battle actions and rotates through them when there are
 * more. Add and Remove keep a list of effects read from the action definitions. Update refreshes
 * at most every two seconds while icons are shown, and every frame while none are. Each refresh
 * picks at most one status effect plus buff effects, each time continuing after the UIDs shown
 * last, then loads each sprite asynchronously into the image slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DBaccessor;
using UniRx;

namespace Tiger.InGame.UI
{
	public class BuffImageController : MonoBehaviour
	{
		[SerializeField]
		private List<Image> _buffImages = null;

		const int ICON_MAX = 4;

		List<IconInfo> _effectList = new List<IconInfo>();
		uint _lastStatusUid = 0;
		uint _lastBuffUid = 0;
		/// <summary>
		/// Number of status effects in _effectList; selection looks for a status effect only when
		/// this is positive.
		/// </summary>
		int _statusCount = 0;

		// 表示更新タイマー
		const float VISIBLE_BUFF_UI_TIME = 2.0f;
		float _buffUiUpdateTime = 0.0f;
		bool _isDispBuffUI = false;

		private void Update()
		{
			if (null == _buffImages) {
				return;
			}

			_buffUiUpdateTime += Time.deltaTime;
			// While icons are shown, a refresh waits until more than VISIBLE_BUFF_UI_TIME seconds
			// have passed; with nothing shown it refreshes every frame.
			if (_isDispBuffUI && _buffUiUpdateTime <= VISIBLE_BUFF_UI_TIME) {
				return;
			}

			_buffUiUpdateTime = 0.0f;
			_isDispBuffUI = IconUpdate();
		}

		public void Initialize()
		{
			_effectList.Clear ();
			_lastStatusUid = 0;
			_lastBuffUid = 0;
			_statusCount = 0;
			_buffUiUpdateTime = 0.0f;
			_isDispBuffUI = false;
		}

		public void AddActionDefUid(uint addUid)
		{
			BuffImageController.IconInfo effectIconInfo = new BuffImageController.IconInfo (addUid);
			// A UID of 0 is not added.
			if (effectIconInfo.uid == 0) {
				return;
			} 
			if (effectIconInfo.isStatus) {
				_statusCount++;
			}
			_effectList.Add (effectIconInfo);
			_buffUiUpdateTime = VISIBLE_BUFF_UI_TIME + 1.0f;			// アイコン再選択を行わせるためここで値を上げておく
		}

		public void RemoveActionDefUid(uint removeUid)
		{
			// Removes only the first entry with this UID.
			int removeIdx = _effectList.FindIndex ( (IconInfo x) => {
				return (x.uid == removeUid);
			});
			if (removeIdx == -1) {
				return;
			}
			if (_effectList [removeIdx].isStatus) {
				_statusCount--;
			}
			_effectList.RemoveAt (removeIdx);
			// Forces a refresh on the next frame, as in AddActionDefUid.
			_buffUiUpdateTime = VISIBLE_BUFF_UI_TIME + 1.0f;
		}

		public bool IconUpdate()
		{
			// Hides every slot; returning false makes Update refresh again on the next frame.
			if (_effectList.Count == 0) {
				for (int n = 0; n < _buffImages.Count; n++) {
					_buffImages [n].gameObject.SetActive (false);
				}
				return false;
			}

			List<uint> iconResourceList = SelectDispIcon ();
			ChangeIcon (iconResourceList);
			return true;
		}

		private List<uint> SelectDispIcon()
		{
			List<uint> iconResourceList = new List<uint>();

			// Ascending UID order lets "next UID greater than the last shown" walk the effects in
			// a stable rotation.
			_effectList.Sort( (IconInfo x, IconInfo y) => {
				if (x.uid < y.uid) {
					return -1;
				}
				if (y.uid < x.uid) {
					return 1;
				}
				return 0;
			});
				
			if (0 < _statusCount) {
				// Takes the first status effect after the last one shown; when no later one
				// exists, it wraps to the lowest-UID status effect.
				int statusEfectIdx = _effectList.FindIndex ((IconInfo x) => {
					return ( x.isStatus && _lastStatusUid < x.uid );
				});
				if (statusEfectIdx == -1) {
					statusEfectIdx = _effectList.FindIndex ((IconInfo x) => {
						return ( x.isStatus && false == (0 > x.uid));
					});
				}
				if (statusEfectIdx != -1) {
					_lastStatusUid = _effectList [statusEfectIdx].uid;
					iconResourceList.Add (_effectList [statusEfectIdx].resource);
				}
			}

      bool isLast = false;
			// Each iteration fills at most one slot, and only one wrap to the lowest buff is
			// allowed; a second miss stops the loop. E.g. with buffs 3, 7, 9, last shown 7, and
			// one status icon already chosen, the three iterations add 9, wrap to 3, then add 7.
			for (int n = iconResourceList.Count; n < ICON_MAX; n++) {
				int buffEfectIdx = _effectList.FindIndex ((IconInfo x) => {
					return ( false == x.isStatus && _lastBuffUid < x.uid );
				});
				if (buffEfectIdx == -1 ) {
          if( isLast == true )
          {
            break;
          }
          isLast = true;
					buffEfectIdx = _effectList.FindIndex ((IconInfo x) => {
						return ( false == x.isStatus && false == (0 > x.uid));
					});
				}
				// An effect whose resource is already in the list is skipped and the last-shown
				// UID stays the same, but the iteration is still used up.
				if (buffEfectIdx != -1 && iconResourceList.Contains( _effectList [buffEfectIdx].resource ) == false) {
					_lastBuffUid = _effectList [buffEfectIdx].uid;
					iconResourceList.Add (_effectList [buffEfectIdx].resource);
				}

			}
			return iconResourceList;
		}

		/// <summary>
		/// アイコンを変更する
		/// </summary>
		/// <param name="iconResourceList">変更したいアイコンのリスト</param>
		private void ChangeIcon(List<uint> iconResourceList)
		{
			for (int i = 0; i < _buffImages.Count; i++) {
				if (i < iconResourceList.Count) {
					// Copying i gives each load callback its own slot index.
					var index = i;
					// The sprite arrives later through the supplier, and the slot is shown only
					// then, in SetIcon; AddTo ends the load if this object is destroyed.
					Observable.FromCoroutine (() => BattleFixUI.Instance.IconSupplier.Supply (iconResourceList[i], this.gameObject, (Sprite sprite) => {
						SetIcon (sprite, index);
					})).Subscribe().AddTo(this);
				} else {
					// Slots beyond the selected icons are hidden.
					_buffImages [i].gameObject.SetActive (false);
				}
			}
		}

		private void SetIcon(Sprite resource, int index)
		{
			_buffImages [index].sprite = resource;
			_buffImages [index].gameObject.SetActive (true);
		}

		private class IconInfo
		{
			uint _uid;
			uint _resource;
			bool _isStatus;

			public IconInfo(uint id)
			{
				// The icon resource and status flag are read from the action definition once,
				// here, and are not refreshed afterwards.
				BATTLEACTIONDEF battleActionDef = DB.Instance.BattleActionDef [id];

				_uid = id;
				_resource = battleActionDef.effectIconResource;
				_isStatus = battleActionDef.IsStatusEffect ();
			}

			public uint uid
			{
				get{ return _uid; }
			}
			public uint resource
			{
				get{ return _resource; }
			}
			public bool isStatus
			{
				get{ return _isStatus; }
			}
		}
	}
}
