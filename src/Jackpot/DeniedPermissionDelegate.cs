/*
 * Handler for a denied permission, given an after-denial action and a finishing action.
 */
using System;

namespace Jackpot {
    public delegate void DeniedPermissionDelegate(Action deniedAfterAction, Action finishAction);
}
