/*
 * Explanation styles numbered from 1: Normal, AppFinish, OpenSettings; 0 has no name.
 */
namespace Jackpot {
    public enum PermissionExplainType {
        Normal = 1, AppFinish = 2, OpenSettings = 3
    }
}
