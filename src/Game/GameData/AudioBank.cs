/*
 * A character's named sets of audio events ("Death", ...): PlayFrom plays one event, picked at
 * random, from the set of that name on the character.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AudioBank : OnyxBehavior
    {
        [Serializable]
        public class AudioSet
        {
            public string Name;
            public string[] AudioEvents = new string[0];
        }

        public AudioSet[] Sets = new AudioSet[0];

        public void PlayFrom(string setName)
        {
            foreach (AudioSet set in Sets)
            {
                if (set != null && string.Equals(set.Name, setName, StringComparison.OrdinalIgnoreCase) && set.AudioEvents.Length > 0)
                {
                    GlobalAudioManager.Instance.PlayEvent(set.AudioEvents[OEIRandom.Index(set.AudioEvents)], gameObject);
                    return;
                }
            }
        }
    }
}
