/*
 * Battery states numbered implicitly, Unknown as 0 through Full as 3.
 */
namespace Jackpot {
    public enum BatteryStatusKind {
        Unknown, Discharging, Charging, Full
    }
}
