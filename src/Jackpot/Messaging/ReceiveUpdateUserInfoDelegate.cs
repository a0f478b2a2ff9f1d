/*
 * Callback receiving a list of User objects with updated user info.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void ReceiveUpdateUserInfoDelegate(List<User> list);
}
