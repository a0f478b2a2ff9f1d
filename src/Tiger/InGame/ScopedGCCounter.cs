/*
 * Records the generation-0 garbage collection count at construction and reads it again in Dispose,
 * to measure a using block.
 */
using System;
using UnityEngine;

namespace Tiger.InGame
{
    /// <summary>
    /// スコープ限定版
    /// </summary>
    public struct ScopedGCCounter : IDisposable
    {
        string name;
        int countOnBegin;

        /// <summary>
        /// Calling new ScopedGCCounter() with no arguments uses the struct's implicit default
        /// constructor instead, which leaves name null and countOnBegin 0.
        /// </summary>
        public ScopedGCCounter(string name = "GC Counter")
        {
            this.name = name;
            this.countOnBegin = System.GC.CollectionCount(0);
        }

        public void Dispose()
        {
            int count = System.GC.CollectionCount(0);
        }
    }
}
