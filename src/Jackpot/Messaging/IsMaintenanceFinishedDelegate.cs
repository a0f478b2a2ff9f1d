/*
 * Callback receiving one bool, named resule, as the maintenance check result.
 */
namespace Jackpot.Messaging {
    public delegate void IsMaintenanceFinishedDelegate(bool resule);
}
