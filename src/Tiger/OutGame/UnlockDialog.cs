/*
 * Declares a dialog that adds nothing to StageSelectDialogBase.
 */
using UnityEngine;
using DBaccessor;
using Message;

namespace Tiger.OutGame {
	public class UnlockDialog : StageSelectDialogBase {
	}
}
