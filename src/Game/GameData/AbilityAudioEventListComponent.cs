/*
 * Holds ability sound events grouped by phase, from begin-casting through deactivation, each as an
 * array parsed from JSON, plus the flag ApplyToSingleProjectile. Most arrays hold
 * DelayedSoundEvent entries, while CastingAudioEvents and ActiveAudioEvents hold
 * LoopingSoundEvent. Parse matches each property name to one array and hands the reader to
 * GameDataObject.ParseArray with that element type. Nothing here resolves references or sets
 * defaults.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AbilityAudioEventListComponent : GameDataComponent
    {
        #region Private Fields

        private static AbilityAudioEventListComponent s_empty;

        #endregion // Private Fields

        #region Construction

        public AbilityAudioEventListComponent()
        {
        }

        /// <summary>
        /// Lazily created on first access and then reused. This class assigns no defaults, so the
        /// arrays on this instance are null unless someone sets them.
        /// </summary>
        public static AbilityAudioEventListComponent Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AbilityAudioEventListComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Saved Data

        /// <summary>
        /// Every array has a public setter and stays null when its property is absent from the
        /// JSON, so code reading these arrays has to handle null.
        /// </summary>
        public DelayedSoundEvent[] BeginCastingAudioEvents { get; set; }
        /// <summary>
        /// Looping events, unlike the delayed arrays around it; the same holds for
        /// ActiveAudioEvents.
        /// </summary>
        public LoopingSoundEvent[] CastingAudioEvents { get; set; }
        public DelayedSoundEvent[] ActivateCasterAudioEvents { get; set; }
        public DelayedSoundEvent[] ActivateTargetAudioEvents { get; set; }
        public DelayedSoundEvent[] HitAudioEvents { get; set; }
        public DelayedSoundEvent[] ImpactAudioEvents { get; set; }
        public LoopingSoundEvent[] ActiveAudioEvents { get; set; }
        public DelayedSoundEvent[] PulseAudioEvents { get; set; }
        public DelayedSoundEvent[] BounceAudioEvents { get; set; }
        public DelayedSoundEvent[] DeactivateAudioEvents { get; set; }
        public DelayedSoundEvent[] ScriptedInteractionAudioEvents { get; set; }

        public bool ApplyToSingleProjectile
        {
            get;
            private set;
        }

        #endregion // Saved Data

        #region Parse

        /// <summary>
        /// Each known name selects exactly one array. The element type passed to ParseArray matches
        /// the property, so CastingAudioEvents and ActiveAudioEvents use LoopingSoundEvent and the
        /// rest use DelayedSoundEvent. A name given twice replaces the earlier array, unknown names
        /// are skipped, and the loop stops at the first EndObject.
        /// </summary>
        public override void Parse( JsonTextReader jsonReader )
        {
            while( jsonReader.Read() )
            {
                if( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    string value = jsonReader.Value as string;
                    if( value.Equals( "BeginCastingAudioEvents" ) )
                    {
                        BeginCastingAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "CastingAudioEvents" ) )
                    {
                        CastingAudioEvents = GameDataObject.ParseArray<LoopingSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "ActivateCasterAudioEvents" ) )
                    {
                        ActivateCasterAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "ActivateTargetAudioEvents" ) )
                    {
                        ActivateTargetAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "HitAudioEvents" ) )
                    {
                        HitAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "ImpactAudioEvents" ) )
                    {
                        ImpactAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "ActiveAudioEvents" ) )
                    {
                        ActiveAudioEvents =GameDataObject.ParseArray<LoopingSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "PulseAudioEvents" ) )
                    {
                        PulseAudioEvents =  GameDataObject.ParseArray<DelayedSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "BounceAudioEvents" ) )
                    {
                        BounceAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "DeactivateAudioEvents" ) )
                    {
                        DeactivateAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "ScriptedInteractionAudioEvents" ) )
                    {
                        ScriptedInteractionAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>( jsonReader );
                    }
                    else if( value.Equals( "ApplyToSingleProjectile" ) )
                    {
                        // bool.Parse accepts true or false in any casing. A JSON null reaches it
                        // as null and throws ArgumentNullException.
                        ApplyToSingleProjectile = bool.Parse( jsonReader.ReadAsString() );
                    }
                }
                else if( jsonReader.TokenType == JsonToken.EndObject )
                {
                    return;
                }
            }
        }

        #endregion // Parse
    }
}
