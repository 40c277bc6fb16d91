/*
 * Gathers global ability tuning read from JSON: chant timing and radius, per-level accuracy and
 * penetration, empowered weapon bonuses, not-ready data, five default level-scaling structures,
 * opposed keyword pairs, and a fizzle effect with its attach point. Parse fills the fields.
 * UpdateReferences then makes sure OpposedKeywords is a non-null array and lets each pair resolve
 * its own references. Empty is a lazily created shared instance holding only an empty keyword
 * array.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    public class AbilitySettingsComponent : GameDataComponent
    {
        #region Private Fields

        private static AbilitySettingsComponent s_empty;

        #endregion // Private Fields

        #region Construction

        public AbilitySettingsComponent()
        {
        }

        public static AbilitySettingsComponent Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AbilitySettingsComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Saved Data

        public float BasePhraseRecitation
        {
            get;
            private set;
        }
        
        public float BasePhraseLinger
        {
            get;
            private set;
        }
        
        public float ChantRadius
        {
            get;
            private set;
        }
        
        /// <summary>
        /// The one per-level value stored as int while its neighbours are floats; Parse reads it
        /// with ReadAsInt32 rather than as a decimal.
        /// </summary>
        public int AbilityBaseAccuracyPerAbilityLevel
        {
            get;
            private set;
        }
        
        public float AbilityBasePenetrationPerAbilityLevel
        {
            get;
            private set;
        }

        public float EmpoweredWeaponAccuracyBonus
        {
            get;
            private set;
        }

        public float EmpoweredWeaponPenetrationBonus
        {
            get;
            private set;
        }

        /// <summary>
        /// Left null when absent from the JSON; neither UpdateReferences nor InitEmptyComponent
        /// assigns it.
        /// </summary>
        public WhyNotReadyData[] NotReadyData
        {
            get;
            set;
        }

        /// <summary>
        /// Each scaling property is null unless its name appears in the JSON, in which case Parse
        /// builds a fresh instance and fills it.
        /// </summary>
        public GenericAbilityLevelScaling DefaultMultiProjectileScaling
        {
            get;
            set;
        }

        public GenericAbilityLevelScaling DefaultBounceScaling
        {
            get;
            set;
        }

        public GenericAbilityLevelScaling DefaultEffectScaling
        {
            get;
            set;
        }

        public GenericAbilityLevelScaling DefaultWeaponAttackScaling
        {
            get;
            set;
        }

        public GenericAbilityLevelScaling DefaultFallbackScaling
        {
            get;
            set;
        }

        /// <summary>
        /// UpdateReferences replaces null with an empty array, so once it has run, callers can loop
        /// over this without a null check.
        /// </summary>
        public KeywordPair[] OpposedKeywords
        {
            get;
            set;
        }

        public string FizzleEffect
        {
            get;
            private set;
        }

        public EffectAttachType FizzleAttachPoint
        {
            get;
            private set;
        }

        #endregion // Saved Data

        #region UpdateReferences

        /// <summary>
        /// Runs after Parse. A missing OpposedKeywords becomes a zero-length array. Otherwise each
        /// KeywordPair, in array order, is handed the same provider to resolve what it refers to,
        /// so two parsed pairs mean two nested UpdateReferences calls.
        /// </summary>
        public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
        {
            // Opposed keywords
            if (OpposedKeywords == null)
            {
                OpposedKeywords = new KeywordPair[0];
            }
            for (int opposedIndex = 0; opposedIndex < OpposedKeywords.Length; ++opposedIndex)
            {
                OpposedKeywords[opposedIndex].UpdateReferences(gameDataManager);
            }
        }

        #endregion // UpdateReferences

        #region Initialization
        
        /// <summary>
        /// The shared Empty instance gets a zero-length keyword array, so UpdateReferences and
        /// readers find a non-null array. Every numeric setting stays 0 and the other reference
        /// properties stay null.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            OpposedKeywords = new KeywordPair[0];
        }

        #endregion // Initialization

        #region Parse

        /// <summary>
        /// Each name is matched to one field. Numeric fields are read as decimals and cast to
        /// float, except the accuracy value, which is read as int. A JSON null on any of them
        /// throws on .Value. Unknown names are skipped, and the first EndObject ends the loop.
        /// </summary>
        public override void Parse( JsonTextReader jsonReader )
        {
            while( jsonReader.Read() )
            {
                if( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    string value = jsonReader.Value as string;
                    if( value.Equals( "BasePhraseRecitation" ) )
                    {
                        BasePhraseRecitation = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if( value.Equals( "BasePhraseLinger" ) )
                    {
                        BasePhraseLinger = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if( value.Equals( "ChantRadius" ) )
                    {
                        ChantRadius = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if( value.Equals( "AbilityBaseAccuracyPerAbilityLevel" ) )
                    {
                        AbilityBaseAccuracyPerAbilityLevel = jsonReader.ReadAsInt32().Value;
                    }
                    else if( value.Equals( "AbilityBasePenetrationPerAbilityLevel" ) )
                    {
                        AbilityBasePenetrationPerAbilityLevel = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if( value.Equals( "EmpoweredWeaponAccuracyBonus" ) )
                    {
                        EmpoweredWeaponAccuracyBonus = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if( value.Equals( "EmpoweredWeaponPenetrationBonus" ) )
                    {
                        EmpoweredWeaponPenetrationBonus = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if( value.Equals( "NotReadyData" ) )
                    {
                        NotReadyData = GameDataObject.ParseArray<WhyNotReadyData>( jsonReader );
                    }
                    else if( value.Equals( "DefaultMultiProjectileScaling" ) )
                    {
                        // A new object is created before GameDataStructure.Parse fills it, so a
                        // repeated property replaces the earlier structure instead of merging into
                        // it.
                        DefaultMultiProjectileScaling = new GenericAbilityLevelScaling();
                        Onyx.GameDataStructure.Parse( jsonReader, DefaultMultiProjectileScaling );
                    }
                    else if( value.Equals( "DefaultBounceScaling" ) )
                    {
                        DefaultBounceScaling = new GenericAbilityLevelScaling();
                        Onyx.GameDataStructure.Parse( jsonReader, DefaultBounceScaling );
                    }
                    else if( value.Equals( "DefaultEffectScaling" ) )
                    {
                        DefaultEffectScaling = new GenericAbilityLevelScaling();
                        Onyx.GameDataStructure.Parse( jsonReader, DefaultEffectScaling );
                    }
                    else if( value.Equals( "DefaultWeaponAttackScaling" ) )
                    {
                        DefaultWeaponAttackScaling = new GenericAbilityLevelScaling();
                        Onyx.GameDataStructure.Parse( jsonReader, DefaultWeaponAttackScaling );
                    }
                    else if( value.Equals( "DefaultFallbackScaling" ) )
                    {
                        DefaultFallbackScaling = new GenericAbilityLevelScaling();
                        Onyx.GameDataStructure.Parse( jsonReader, DefaultFallbackScaling );
                    }
                    else if( value.Equals( "OpposedKeywords" ) )
                    {
                        // ParseArray yields the raw pairs; their references are only resolved
                        // later, in UpdateReferences.
                        OpposedKeywords = GameDataObject.ParseArray<KeywordPair>( jsonReader );
                    }
                    else if( value.Equals( "FizzleEffect" ) )
                    {
                        // Read as plain text, so a JSON null leaves FizzleEffect null.
                        FizzleEffect = jsonReader.ReadAsString();
                    }
                    else if( value.Equals( "FizzleAttachPoint" ) )
                    {
                        // Enum.Parse matches the name case-sensitively and throws on a value
                        // EffectAttachType does not define.
                        FizzleAttachPoint = (EffectAttachType)Enum.Parse( typeof( EffectAttachType ), jsonReader.ReadAsString() );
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
