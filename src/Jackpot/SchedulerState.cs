/*
 * Scheduler states Waiting, Working and Done, implicitly numbered 0 to 2.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jackpot {
    public enum SchedulerState {
        Waiting, Working, Done
    }
}
