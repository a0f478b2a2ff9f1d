/*
 * Outcomes of getting a Resemara detection id, including three Google Play Services states.
 */
namespace Jackpot {
    public enum ResemaraDetectionIdResultKind {
        Succeeded, Failed, GooglePlayServicesNotAvailable, GooglePlayServicesDisconnect, GooglePlayServicesRepairable, UnknownError
    }
}
