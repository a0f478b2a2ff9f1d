/*
 * Parameterless callback signature for a granted permission.
 */
namespace Jackpot {
    public delegate void GrantedPermissionDelegate();
}
