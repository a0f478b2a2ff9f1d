/*
 * Signature taking a success action with a TValue result and a failure action with an object.
 */
using System;

namespace Jackpot {
    public delegate void AsyncFallbackDelegate<TValue>(Action<TValue> onSuccess, Action<object> onFailure);
}
