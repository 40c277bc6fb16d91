/*
 * Holds the sound events a visual effect plays when it is activated, while it stays active and
 * when it is deactivated, plus an optional duration override, all read from the effect's JSON game
 * data. Parse reads tokens until the component's object closes and sets each property whose name
 * it recognises. The three event lists are read as arrays of delayed or looping sound events.
 * Empty hands out one lazily built instance shared by effects that define no such component.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using UnityEngine;
using Random = System.Random;

namespace Game.GameData
{
    // Called by any visual effect (scatter object or other) that has its own set of sound events
    public class VisualEffectAudioEventListComponent : GameDataComponent
    {
        /// <summary>
        /// Backing store for Empty; it stays null until Empty is first read.
        /// </summary>
        private static VisualEffectAudioEventListComponent s_empty = null;

        // Use this for initialization
        public VisualEffectAudioEventListComponent() { }
        public static VisualEffectAudioEventListComponent Empty
        {
            get
            {
                // Built on first access and reused afterwards, so every caller of Empty gets the
                // same object, and a value set through its public setters would be seen by all of
                // them.
                if (s_empty == null)
                {
                    s_empty = new VisualEffectAudioEventListComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public DelayedSoundEvent[]      ActivateAudioEvents                     { get; set; }
        public LoopingSoundEvent[]      ActiveAudioEvents                       { get; set; }
        public DelayedSoundEvent[]      DeactivateAudioEvents                   { get; set; }
        public bool                     OverrideDuration                        { get; private set; }
        public float                    Duration                                { get; private set; }

        #region Parsing

        override public void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String currentPropertyName = jsonReader.Value as string;
                    // Names are matched case-sensitively, and a name not listed here assigns
                    // nothing. OverrideDuration goes through bool.Parse, so only true or false
                    // text in any letter case is accepted. Duration throws on a JSON null because
                    // .Value is taken on the nullable decimal.
                    if (currentPropertyName.Equals("ActivateAudioEvents"))
                        ActivateAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>(jsonReader);
                    else if (currentPropertyName.Equals("ActiveAudioEvents"))
                        ActiveAudioEvents = GameDataObject.ParseArray<LoopingSoundEvent>(jsonReader);
                    else if (currentPropertyName.Equals("DeactivateAudioEvents"))
                        DeactivateAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>(jsonReader);
                    else if (currentPropertyName.Equals("OverrideDuration"))
                        OverrideDuration = bool.Parse(jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("Duration"))
                        Duration = (float)jsonReader.ReadAsDecimal().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Stops at the first EndObject this loop sees, so each nested value must be
                    // fully consumed by the call that reads it, or the loop would end early.
                    break;
                }
            }
        }
        #endregion
    }
}
