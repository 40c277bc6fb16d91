/*
 * Defines an ability's game data type, built on weapon attack ability data, that adds an area of
 * effect radius, plus a serializable reference that resolves it by ID. GetVengefulDefeatAOERadius
 * starts from the stored AOERadius, lets the owner's CharacterStats adjust it, and can record each
 * step in a StatBreakdown. GetAdditionalEffects uses that calculation to add a formatted radius
 * line and a hostile area target effect to the ability's description. The reference class caches
 * the resolved object, falls back to Empty when the lookup fails, and exposes each component layer
 * of the ability through the cached object.
 */
using System;
using System.Text;
using Onyx;
using UnityEngine;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class VengefulDefeatAbilityGameData : WeaponAttackAbilityGameData
    {
        public const string DataTypeID = "b9cd66c4-a5e9-458b-925a-a4e7702814ba";
        public const string BundleName = "abilities";
        public VengefulDefeatAbilityGameData() { }
        /// <summary>
        /// Shared fallback instance created on first read of Empty.
        /// </summary>
        private static VengefulDefeatAbilityGameData s_empty = null;
        public VengefulDefeatAbilityComponent VengefulDefeatAbilityComponent {get; private set;}
        public static VengefulDefeatAbilityGameData Empty 
        { 
            get
            {
                if( s_empty == null )
                {
                    s_empty = new VengefulDefeatAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            } 
        }
        /// <summary>
        /// The unadjusted radius as stored in the component; GetVengefulDefeatAOERadius gives the
        /// value after the owner's stats are applied.
        /// </summary>
        public float  AOERadius { get { return VengefulDefeatAbilityComponent.AOERadius; } }
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // Runs after the base class has linked its own components, so the inherited weapon
            // attack components are in place before this one is looked up.
            VengefulDefeatAbilityComponent = GetComponent(typeof(VengefulDefeatAbilityComponent)) as VengefulDefeatAbilityComponent;
            if( VengefulDefeatAbilityComponent == null )
            {
                VengefulDefeatAbilityComponent = GameData.VengefulDefeatAbilityComponent.Empty;
            }
        }
        /// <summary>
        /// The breakdown is optional; with null, only the returned value is produced. The instance
        /// argument plays no part in this calculation.
        /// </summary>
        public float GetVengefulDefeatAOERadius( GenericAbility instance, GameObject owner, StatBreakdown breakdown = null )
        {
            // SetBaseValue returns the starting value; with a breakdown, this radius becomes its
            // base entry.
            float value = StatBreakdown.SetBaseValue( breakdown, AOERadius );

            // Without CharacterStats on the owner, the base radius is returned unchanged, so an
            // AOERadius of 2.5 stays 2.5.
            CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>( owner );
            if( stats != null )
            {
                // The owner's stats adjust the radius and add their steps to the same breakdown;
                // the two null arguments are passed as they stand.
                value = stats.AdjustEffectRadius( value, null, null, breakdown );
            }

            return value;
        }
        public override void GetAdditionalEffects( System.Text.StringBuilder stringBuilder, GenericAbility instance, UnityEngine.GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode )
        {
            // The base class's effect text is added first, so the radius line comes after it.
            base.GetAdditionalEffects( stringBuilder, instance, owner, stringEffects, mode );

            // A fresh breakdown for the GUI string table, set to format its values in meters.
            StatBreakdown breakdown = new StatBreakdown( StringTableType.Gui, -1 );
            breakdown.SetFormatMeters();
            
            // Fills the breakdown's entries and stores the adjusted radius as its total, so the
            // formatted text shows both the base and the result.
            breakdown.Total = GetVengefulDefeatAOERadius( instance, owner, breakdown );
            // The label comes from GUI string 1590 and the value from formatting the breakdown,
            // written in the default key color.
            stringBuilder.AppendLine( StatBlockUtils.FormatWC( GuiStringTable.GetText( 1590 ), StatBlockUtils.StringKeyColors.Default, TextUtils.FormatBase( breakdown ) ) );

            // Records an effect under the hostile area target label, with its text from GUI string
            // 1615.
            StatBlockUtils.AddStringEffect( StatBlockUtils.AOE_TARGET.GetText( TargetType.Hostile ), new StringEffect( GuiStringTable.GetText( 1615 ), null, true ), stringEffects );
        }
    }

    [Serializable]
    public class VengefulDefeatAbilityGameDataReference : GameDataReference
    {
        private VengefulDefeatAbilityGameData m_data;
        private static Guid[] s_dataTypeIDs = new Guid[]
        {
           new Guid( VengefulDefeatAbilityGameData.DataTypeID ),
        };
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public VengefulDefeatAbilityGameData Data
        {
            get
            {
                if( m_data != null )
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Lets a reference be used where the data object is expected, resolving it on the way; a
        /// null reference throws, since it is dereferenced.
        /// </summary>
        public static implicit operator VengefulDefeatAbilityGameData( VengefulDefeatAbilityGameDataReference reference )
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // The cast gives null when ID finds no object or one of another type, and the fallback
            // below then stores Empty.
            m_data = ResourceManager.GetGameDataObject( ID ) as VengefulDefeatAbilityGameData;
            if( m_data == null )
            {
                m_data = VengefulDefeatAbilityGameData.Empty;
                if( Application.isPlaying )
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// GenericAbilityComponent, WeaponAttackAbilityComponent and ProgressionUnlockableComponent
        /// are not declared in VengefulDefeatAbilityGameData; they come through its
        /// WeaponAttackAbilityGameData base.
        /// </summary>
        public GenericAbilityComponent GenericAbilityComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.GenericAbilityComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.GenericAbilityComponent;
                }
            }
        }
        public WeaponAttackAbilityComponent WeaponAttackAbilityComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.WeaponAttackAbilityComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.WeaponAttackAbilityComponent;
                }
            }
        }
        public VengefulDefeatAbilityComponent VengefulDefeatAbilityComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.VengefulDefeatAbilityComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.VengefulDefeatAbilityComponent;
                }
            }
        }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.ProgressionUnlockableComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.ProgressionUnlockableComponent;
                }
            }
        }
        /// <summary>
        /// Forwards the stored, unadjusted radius; for the stat-adjusted value call
        /// GetVengefulDefeatAOERadius on Data.
        /// </summary>
        public float  AOERadius { get { return VengefulDefeatAbilityComponent.AOERadius; } }
    }
}
