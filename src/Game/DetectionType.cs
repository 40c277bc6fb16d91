/*
 * The senses by which a character notices another.
 */
using System;

namespace Game
{
    public enum DetectionType
    {
        Vision,
        Hearing,
    }
}
