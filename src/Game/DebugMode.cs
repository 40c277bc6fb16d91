/*
 * The debug views of the fog shader, passed to it as an integer.
 */
using System;

namespace Game
{
    public enum DebugMode
    {
        None,
    }
}
