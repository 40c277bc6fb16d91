using System;
using OEIFormats.FlowCharts;
using OEICommon;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Utilities;
using Game.GameData;
using Game.UI;
using JetBrains.Annotations;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// Game data defining a character's culture
    /// </summary>
    public class CultureGameData : GameDataObject, IAbilityTooltipContent, IInspectableWithShort, IDisplayName, IIcon, IInspectable
    {
        public const string DataTypeID = "f825c334-8f97-44a2-bb5e-da1178af67c1";
        public const string BundleName = "characters";

        private static CultureGameData s_empty;

        /// <summary>
        /// Constructor for base data objects. This handles setting up the components, and the
        /// ID for this object.
        /// </summary>
        public CultureGameData ()
        {
        }

        /// <summary>
        /// Create empty game data objects (place holders / et cetera) like this to handle any
        /// situations where there are references that haven't been setup. This way we never
        /// get any null references.
        /// </summary>
        public static CultureGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CultureGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CultureComponent CultureComponent
        {
            get;
            private set;
        }

        public int DisplayName
        {
            get { return CultureComponent.DisplayName; }
        }

        /// <summary>
        /// Return the string key for this object's display name as the default text.
        /// </summary>
        public string GetDisplayName()
        {
            return CultureComponent.GetDisplayName();
        }

        /// <summary>
        /// Returns the key for this object's display name as gendered text.
        /// </summary>
        public string GetDisplayName(Gender gender)
        {
            return CultureComponent.GetDisplayName(gender);
        }

        public int SummaryText
        {
            get { return CultureComponent.SummaryText; }
        }

        /// <summary>
        /// Return the string key for this object's summary text as the default text.
        /// </summary>
        public string GetSummaryText()
        {
            return CultureComponent.GetSummaryText();
        }

        /// <summary>
        /// Returns the key for this object's summary text as gendered text.
        /// </summary>
        public string GetSummaryText(Gender gender)
        {
            return CultureComponent.GetSummaryText(gender);
        }

        public int DescriptionText
        {
            get { return CultureComponent.DescriptionText; }
        }

        /// <summary>
        /// Return the string key for this object's description text as the default text.
        /// </summary>
        public string GetDescriptionText()
        {
            return CultureComponent.GetDescriptionText();
        }

        /// <summary>
        /// Returns the key for this object's description text as gendered text.
        /// </summary>
        public string GetDescriptionText(Gender gender)
        {
            return CultureComponent.GetDescriptionText(gender);
        }

        public string Icon
        {
            get { return CultureComponent.Icon; }
        }

        public int Resolve
        {
            get { return CultureComponent.Resolve; }
        }

        public int Might
        {
            get { return CultureComponent.Might; }
        }

        public int Dexterity
        {
            get { return CultureComponent.Dexterity; }
        }

        public int Intellect
        {
            get { return CultureComponent.Intellect; }
        }

        public int Constitution
        {
            get { return CultureComponent.Constitution; }
        }

        public int Perception
        {
            get { return CultureComponent.Perception; }
        }

        public List<BackgroundGameData> CharacterCreationBackgrounds
        {
            get { return CultureComponent.CharacterCreationBackgrounds; }
        }

        //-----------------------------------------------------------------------
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CultureComponent = GetComponent(typeof(CultureComponent)) as CultureComponent;

            if (this.CultureComponent == null)
            {
                this.CultureComponent = CultureComponent.Empty;
            }
        }

        /// <summary>
        /// Returns the bonus this culture grants to the given attribute.
        /// </summary>
        public int GetAttributeBonus(AttributeType attribute)
        {
            switch (attribute)
            {
                case AttributeType.Might:
                    return Might;
                case AttributeType.Dexterity:
                    return Dexterity;
                case AttributeType.Constitution:
                    return Constitution;
                case AttributeType.Intellect:
                    return Intellect;
                case AttributeType.Resolve:
                    return Resolve;
                case AttributeType.Perception:
                    return Perception;
                default:
                    throw new NotImplementedException();
            }
        }

        public string GetFlavorText()
        {
            return DescriptionText < 0 ? GetSummaryText() : GetDescriptionText();
        }

        public string GetShortDescription()
        {
            return SummaryText < 0 ? string.Empty : GetSummaryText();
        }

        public string GetStatBlock(GameObject owner)
        {
            return IInspectableUtility.GenerateStatBlock(Might, Constitution, Dexterity, Perception, Intellect, Resolve);
        }

        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            return stringEffects;
        }

        public string GetTypeBlock()
        {
            return GuiStringTable.GetText(551);
        }

        public InspectWindowType GetInspectWindowType()
        {
            return InspectWindowType.Small;
        }

        public SpriteKey GetSpriteIcon()
        {
            return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, System.IO.Path.GetFileNameWithoutExtension(Icon));
        }

        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            return TextUtils.Join("\n\n", GetStatBlock(owner), GetSummaryText());
        }
    }

    /// <summary>
    /// Reference to a Culture Game Data object
    /// </summary>
    [Serializable]
    public class CultureGameDataReference : GameDataReference
    {

        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CultureGameData.DataTypeID) };
        private CultureGameData m_data;

        /// <summary>
        /// Constructor
        /// </summary>
        public CultureGameDataReference()
            : base()
        {
        }

        /// <summary>
        /// Returns the type id for the data type referenced by this object.
        /// </summary>
        /// <returns></returns>
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        /// <summary>
        /// Retrieves and assigns the reference to the referenced data object. If
        /// no data object can be found, an empty instance will be shown instead.
        /// </summary>
        public CultureGameData Data
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data;
                }
            }
        }

        /// <summary>
        /// This is called to link this reference to the referenced data object.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            this.m_data = ResourceManager.GetGameDataObject(this.ID) as CultureGameData;
            if (this.m_data == null)
            {
                this.m_data = CultureGameData.Empty;
                if (Application.isPlaying)
                {
                    this.ID = Guid.Empty;
                }
            }
        }
        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CultureComponent CultureComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.CultureComponent;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data.CultureComponent;
                }
            }
        }

        public int DisplayName
        {
            get { return CultureComponent.DisplayName; }
        }

        /// <summary>
        /// Return the string key for this object's display name as the default text.
        /// </summary>
        public string GetDisplayName()
        {
            return this.CultureComponent.GetDisplayName();
        }

        /// <summary>
        /// Returns the key for this object's display name as gendered text.
        /// </summary>
        public string GetDisplayName(Gender gender)
        {
            return this.CultureComponent.GetDisplayName(gender);
        }

        public int SummaryText
        {
            get { return CultureComponent.SummaryText; }
        }

        /// <summary>
        /// Return the string key for this object's summary text as the default text.
        /// </summary>
        public string GetSummaryText()
        {
            return this.CultureComponent.GetSummaryText();
        }

        /// <summary>
        /// Returns the key for this object's summary text as gendered text.
        /// </summary>
        public string GetSummaryText(Gender gender)
        {
            return this.CultureComponent.GetSummaryText(gender);
        }

        public int DescriptionText
        {
            get { return CultureComponent.DescriptionText; }
        }

        /// <summary>
        /// Return the string key for this object's description text as the default text.
        /// </summary>
        public string GetDescriptionText()
        {
            return this.CultureComponent.GetDescriptionText();
        }

        /// <summary>
        /// Returns the key for this object's description text as gendered text.
        /// </summary>
        public string GetDescriptionText(Gender gender)
        {
            return this.CultureComponent.GetDescriptionText(gender);
        }

        public string Icon
        {
            get { return CultureComponent.Icon; }
        }

        public int Resolve
        {
            get { return CultureComponent.Resolve; }
        }

        public int Might
        {
            get { return CultureComponent.Might; }
        }

        public int Dexterity
        {
            get { return CultureComponent.Dexterity; }
        }

        public int Intellect
        {
            get { return CultureComponent.Intellect; }
        }

        public int Constitution
        {
            get { return CultureComponent.Constitution; }
        }

        public int Perception
        {
            get { return CultureComponent.Perception; }
        }

        public List<BackgroundGameData> CharacterCreationBackgrounds
        {
            get { return CultureComponent.CharacterCreationBackgrounds; }
        }
    }

}
