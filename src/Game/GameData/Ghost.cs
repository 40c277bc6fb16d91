/*
 * Makes a character a ghost: drawn see-through, as a watcher or a spirit companion is.
 */
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class Ghost : OnyxBehavior
    {
        /// <summary>Logs when characters become ghosts or stop being ghosts.</summary>
        public static bool Debug;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            if (Debug) UnityEngine.Debug.Log(name + " is a ghost");
        }

        protected override void OnyxDisable()
        {
            if (Debug) UnityEngine.Debug.Log(name + " is no longer a ghost");
            base.OnyxDisable();
        }
    }
}
