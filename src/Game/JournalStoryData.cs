/*
 * Asset listing journal story entries, each pairing a string key with a backstory database string.
 */
using System;
using UnityEngine;

namespace Game
{
    public class JournalStoryData : ScriptableObject
    {
        [Serializable]
        public class StoryItem
        {
            public string Key;
            public BackstoryDatabaseString Text;
        }

        public StoryItem[] Items;
    }
}
