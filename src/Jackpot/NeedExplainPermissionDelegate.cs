/*
 * Callback given an explanation type plus OK and cancel actions for a permission prompt.
 */
using System;

namespace Jackpot {
    public delegate void NeedExplainPermissionDelegate(PermissionExplainType type, Action okAction, Action cancelAction);
}
