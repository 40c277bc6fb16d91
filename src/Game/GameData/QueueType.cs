/*
 * Offers two choices: Queue (0, the default) and Discard (1).
 */
using System.Collections.Generic;

namespace Game.GameData
{
    public enum QueueType
    {
        Queue,

        Discard
    }
}
