/*
 * Callback receiving the list of Stamp objects loaded for a user.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void LoadUserStampFinishedDlegate(List<Stamp> list);
}
