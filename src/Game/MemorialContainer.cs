/*
 * A memorial in the world: the names (with their epitaphs) carved on it, which the memorial window
 * lists when the player reads it.
 */
using System;
using System.Collections.Generic;
using Onyx;

namespace Game
{
    public class MemorialContainer : OnyxBehavior
    {
        /// <summary>Names this type in save files.</summary>
        public static readonly Guid TypeID = new Guid("add2b4bd-5300-4c90-a330-34599e59453d");

        [Serializable]
        public class Memorial
        {
            public string Name;
            public string Description;
        }

        public List<Memorial> m_Memorials = new List<Memorial>();
    }
}
