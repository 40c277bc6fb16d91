/*
 * Event data for a rest, carrying only a read-only full-restore flag.
 */
using UnityEngine;

namespace Game
{
    public struct RestEventArgs
    {
        public readonly bool IsFullRestore;

        public RestEventArgs(bool isFullRestore)
        {
            IsFullRestore = isFullRestore;
        }
    }
}
