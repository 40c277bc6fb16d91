/*
 * Unity asset holding an array of interstitials. Each one bundles optional voice-over and music
 * clips, a portrait string marked with ResourcesImageProperty, and area-notification text.
 */
using System;
using UnityEngine;

namespace Game
{
    public class InterstitialList : ScriptableObject
    {
        [Serializable]
        public class Interstitial
        {
            public AudioClip VoiceOver = null;
            public AudioClip Music = null;
            [ResourcesImageProperty]
            public string Portrait;
            public AreaNotificationsDatabaseString Text = new AreaNotificationsDatabaseString();

        }

        public Interstitial[] Interstitials;

    }
}
