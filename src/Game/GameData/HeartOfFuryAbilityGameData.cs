/*
 * Defines the Heart of Fury ability record and a reference that resolves it lazily. The record
 * links its HeartOfFuryAbilityComponent after the base links are set and exposes that component's
 * FuryAoeRadius. It also adds a tooltip line showing the radius after the owner's character stats
 * have adjusted it. The reference looks its ID up in ResourceManager on first access and caches
 * the result. When the lookup yields nothing of this type, it falls back to the shared empty
 * record and clears the ID during play.
 */
using System;
using System.Text;
using Onyx;

namespace Game.GameData
{
    public class HeartOfFuryAbilityGameData : GenericAbilityGameData
    {
        #region Fields And Properties

        public const string DataTypeID = "59c2612a-f354-488d-b619-d86aa4011934";
        public const string BundleName = "abilities";

        /// <summary>
        /// Created on the first read of Empty and then handed to every reference whose lookup
        /// fails, so all of them share this one instance.
        /// </summary>
        private static HeartOfFuryAbilityGameData s_empty;
        public static HeartOfFuryAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new HeartOfFuryAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public HeartOfFuryAbilityComponent HeartOfFuryAbilityComponent { get; private set; }

        public float FuryAoeRadius { get { return HeartOfFuryAbilityComponent.FuryAoeRadius; } }


        #endregion // Fields And Properties

        #region Init

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // Runs after the base links, so the generic ability components are already set. A
            // record without this component gets the component type's shared Empty instead of a
            // null link.
            HeartOfFuryAbilityComponent = GetComponent(typeof(HeartOfFuryAbilityComponent)) as HeartOfFuryAbilityComponent;
            if (HeartOfFuryAbilityComponent == null)
            {
                HeartOfFuryAbilityComponent = Game.GameData.HeartOfFuryAbilityComponent.Empty;
            }
        }

        #endregion // Init

        #region Status Display 

        /// <summary>
        /// The radius starts from whatever StatBreakdown.SetBaseValue returns for the component's
        /// FuryAoeRadius; breakdown, which may be null, is passed along so it can record the base.
        /// If owner has CharacterStats, AdjustEffectRadius reworks the value and its result is cast
        /// back to float. Without stats, the starting value is returned unchanged. The instance
        /// argument is not read here.
        /// </summary>
        public float GetHeartOfFuryAOERadius(GenericAbility instance, UnityEngine.GameObject owner, StatBreakdown breakdown = null)
        {
            // GOAL: allow the attacker to adjust the effect radius

            float radius = StatBreakdown.SetBaseValue(breakdown, FuryAoeRadius);
            CharacterStats ownerStats = ComponentUtils.GetComponent<CharacterStats>(owner);
            if (ownerStats != null)
            {
                radius = (float)ownerStats.AdjustEffectRadius(radius, null, null, breakdown);
            }

            return radius;
        }

        public override void GetAdditionalEffects(StringBuilder stringBuilder, GenericAbility instance, UnityEngine.GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
        {
            base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);

            // A fresh breakdown, formatted in meters, is made for each call. It collects the base
            // and every adjustment that GetHeartOfFuryAOERadius makes, so the tooltip can show how
            // the total was reached.
            var breakdown = new StatBreakdown(StringTableType.Gui, -1);
            breakdown.SetFormatMeters();

            // The same breakdown is passed in to gather the adjustments and then receives the
            // final radius as its Total before formatting.
            breakdown.Total = GetHeartOfFuryAOERadius(instance, owner, breakdown);

            // Builds one line from the GUI string table label and the formatted breakdown,
            // appended after whatever the base class wrote.
            string str = StatBlockUtils.FormatWC(GuiStringTable.GetText(1590), StatBlockUtils.StringKeyColors.Default, TextUtils.FormatBase(breakdown));
            stringBuilder.AppendLine(str);
        }

        #endregion // Status Display 
    }

    [Serializable()]
    public class HeartOfFuryAbilityGameDataReference : GameDataReference
    {
        private HeartOfFuryAbilityGameData m_data;

        public HeartOfFuryAbilityGameDataReference() : base()
        {
        }

        public override System.Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        

        public HeartOfFuryAbilityGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }
                else
                {
                    AssignReference();
                    return m_data;
                }
            }
        }
        public static implicit operator HeartOfFuryAbilityGameData(HeartOfFuryAbilityGameDataReference reference)
        {
            return reference.Data;
        }

        /// <summary>
        /// Runs base.AssignReference first, then resolves ID. The as cast gives null for a missing
        /// ID or for an object of another type, and either way the empty record takes its place.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as HeartOfFuryAbilityGameData;
            
            //reset to default value if this is null
            if (m_data == null)
            {
                m_data = HeartOfFuryAbilityGameData.Empty;

                //in game this is considered an error
                if (UnityEngine.Application.isPlaying)
                {
                    ID = System.Guid.Empty;
                }
            }

        }

        public GenericAbilityComponent GenericAbilityComponent
        {
            get
            {
                if (m_data != null)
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

        public HeartOfFuryAbilityComponent HeartOfFuryAbilityComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.HeartOfFuryAbilityComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.HeartOfFuryAbilityComponent;
                }
            }
        }

        public ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get
            {
                if (m_data != null)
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
        /// Reads through the HeartOfFuryAbilityComponent property, so the first read resolves the
        /// record.
        /// </summary>
        public float FuryAoeRadius
        {
            get
            {
                return HeartOfFuryAbilityComponent.FuryAoeRadius;
            }
        }
        /// <summary>
        /// Holds the same GUID string as HeartOfFuryAbilityGameData.DataTypeID.
        /// </summary>
        private static System.Guid[] s_dataTypeIDs = { new System.Guid("59c2612a-f354-488d-b619-d86aa4011934") };
    }
}
