/*
 * Callback receiving a list of User objects as the user info result.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void GetUserInfoFinishedDelegate(List<User> list);
}
