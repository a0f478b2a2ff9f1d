/*
 * Lets a provider block or unblock buttons by timing flag. Every handle joins one static list
 * shared by all instances and hands that list to ButtonBlockProvider on Awake. BlockSwitch
 * disables the adapter and its button when the handle's flags share a bit with the given flag, and
 * re-enables them otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Tiger.OutGame.ButtonAdapter))]
	public class ButtonAdapterHandle : MonoBehaviour
	{
		[SerializeField, EnumFlags]
		private ButtonBlockTyming tymings;

		private static List<ButtonAdapterHandle> handleList = new List<ButtonAdapterHandle> ();
		private Tiger.OutGame.ButtonAdapter adapter;

		#region UNITY_MONO_BEHAVIOR
		private void Awake ()
		{
			handleList.Add (this);
			ButtonBlockProvider.Instance.SetHandles (handleList);

			adapter = GetComponent<Tiger.OutGame.ButtonAdapter> ();
			if (null == adapter) {
				Destroy (this);
			}
		}

		private void OnDestroy ()
		{
			handleList.Remove (this);
		}
		#endregion

		public void BlockSwitch(ButtonBlockTyming flag)
		{
			if (null == adapter) {
				return;
			}

			// E.g. tymings 0b101 with flag 0b100 blocks the button; flag 0b010 unblocks it.
			bool block = 0 == ((int) tymings & (int) flag) ? false : true;
			adapter.enabled = ! block;
			adapter.targetButton.enabled = ! block;
		}
	}
}
