/*
 * Three rules on call stack changing, implicitly numbered 0 to 2.
 */
namespace Jackpot {
    public enum BindableRules {
        NotAllowCallStackChanging, AllowCallStackChanging, ThroughCallStackChanging
    }
}
