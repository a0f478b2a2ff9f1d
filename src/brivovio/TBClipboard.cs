/*
 * Copies text to the system clipboard through Unity's GUIUtility.
 */
using UnityEngine;

namespace brivovio
{
	public static class TBClipboard {
		public static void SetText(string text) {
			GUIUtility.systemCopyBuffer = text;
		}
	}
}
