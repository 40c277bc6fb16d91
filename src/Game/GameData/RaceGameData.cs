/*
 * Describes a race: its Race enum value, whether it is kith, localized name, summary and
 * description texts, an icon path, six attribute values and the subraces offered at character
 * creation, all read from a RaceComponent. The data class also builds the text shown in inspect
 * windows and tooltips from those values and maps attribute types to the matching value. The
 * serializable reference resolves an ID to the data object on first use and forwards the same
 * component values. As with the other game data wrappers, a missing component or object is
 * replaced by an Empty placeholder, and AssignComponentLinks must run before any forwarded value
 * is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class RaceGameData : GameDataObject, IAbilityTooltipContent, IInspectableWithShort, IDisplayName, IIcon
    {
        public const string DataTypeID = "00fef633-262a-46a3-91bd-b4a0d0b84bc3";
        public const string BundleName = "characters";

        public RaceGameData()
        {
        }

        /// <summary>
        /// Lazily created, shared race placeholder that references fall back to.
        /// </summary>
        static RaceGameData s_empty = null;
        public static RaceGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new RaceGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public RaceComponent RaceComponent { get; private set; }

        public Race Type { get { return RaceComponent.Type; } }

        public bool IsKith { get { return RaceComponent.IsKith; } }

        /// <summary>
        /// The int members DisplayName, DisplayNamePlural, SummaryText and DescriptionText are kept
        /// apart from the Get methods that return text. GetFlavorText and GetShortDescription treat
        /// a negative SummaryText or DescriptionText as absent.
        /// </summary>
        public int DisplayName { get { return RaceComponent.DisplayName; } }

        public string GetDisplayName() { return RaceComponent.GetDisplayName(); }

        public string GetDisplayName(Gender gender) { return RaceComponent.GetDisplayName(gender); }

        public int DisplayNamePlural { get { return RaceComponent.DisplayNamePlural; } }

        public string GetDisplayNamePlural() { return RaceComponent.GetDisplayNamePlural(); }

        public string GetDisplayNamePlural(Gender gender) { return RaceComponent.GetDisplayNamePlural(gender); }

        public int SummaryText { get { return RaceComponent.SummaryText; } }

        public string GetSummaryText() { return RaceComponent.GetSummaryText(); }

        public string GetSummaryText(Gender gender) { return RaceComponent.GetSummaryText(gender); }

        public int DescriptionText { get { return RaceComponent.DescriptionText; } }

        public string GetDescriptionText() { return RaceComponent.GetDescriptionText(); }

        public string GetDescriptionText(Gender gender) { return RaceComponent.GetDescriptionText(gender); }

        public string Icon { get { return RaceComponent.Icon; } }

        public int Resolve { get { return RaceComponent.Resolve; } }

        public int Might { get { return RaceComponent.Might; } }

        public int Dexterity { get { return RaceComponent.Dexterity; } }

        public int Intellect { get { return RaceComponent.Intellect; } }

        public int Constitution { get { return RaceComponent.Constitution; } }

        public int Perception { get { return RaceComponent.Perception; } }

        /// <summary>
        /// Returns the component's list itself, so adding to or removing from it changes what every
        /// reader of this race sees.
        /// </summary>
        public List<SubraceGameData> CharacterCreationSubraces { get { return RaceComponent.CharacterCreationSubraces; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // If no RaceComponent is attached, the Empty one is used, so every forwarding property
            // and the display methods below have a component to read.
            RaceComponent = GetComponent(typeof(RaceComponent)) as RaceComponent;
            if (RaceComponent == null)
            {
                RaceComponent = Game.GameData.RaceComponent.Empty;
            }
        }

        /// <summary>
        /// Maps an attribute type to this race's value for it. For example, AttributeType.Dexterity
        /// returns Dexterity.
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
                    // Any attribute type other than the six handled above throws instead of
                    // returning zero.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The owner argument is not used. The block is built from the six attribute values in the
        /// order Might, Constitution, Dexterity, Perception, Intellect, Resolve.
        /// </summary>
        public string GetStatBlock(GameObject owner)
        {
            return IInspectableUtility.GenerateStatBlock(Might, Constitution, Dexterity, Perception, Intellect, Resolve);
        }

        public string GetTypeBlock()
        {
            // The type line is a fixed GUI string, the same for every race.
            return GuiStringTable.GetText(304);
        }

        public string GetFlavorText()
        {
            // Falls back when there is no description. For example, with DescriptionText of -1 and
            // SummaryText of 12 the summary text is returned; if both are negative the result is
            // string.Empty.
            return DescriptionText < 0 ? GetShortDescription() : GetDescriptionText();
        }

        public string GetShortDescription()
        {
            // A negative SummaryText yields an empty string instead of looking up text.
            return SummaryText < 0 ? string.Empty : GetSummaryText();
        }

        /// <summary>
        /// Adds no effects of its own and returns the given collection unchanged.
        /// </summary>
        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            return stringEffects;
        }

        public InspectWindowType GetInspectWindowType()
        {
            return InspectWindowType.Small;
        }

        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }

        public SpriteKey GetSpriteIcon()
        {
            // Only the file name of Icon without its extension is used as the sprite key. For
            // example, "Art/UI/race_a.png" becomes "race_a" within the game system icon atlas.
            return new SpriteKey(Game.UI.UIAtlasManager.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension(Icon));
        }

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            // The tooltip is the stat block and the gender-less summary text separated by a blank
            // line; advancedMode and the owner do not change it.
            return TextUtils.Join("\n\n", GetStatBlock(owner), GetSummaryText());
        }

        /// <summary>
        /// Lets a race data object be used wherever the Race enum is expected, by returning Type.
        /// Passing null throws.
        /// </summary>
        public static implicit operator Race(RaceGameData gameData)
        {
            return gameData.Type;
        }
    }

    [Serializable]
    public class RaceGameDataReference : GameDataReference
    {
        /// <summary>
        /// Accepted type IDs for race references, parsed once from RaceGameData.DataTypeID.
        /// </summary>
        static private Guid[] s_dataTypeIDs = new[] { new Guid(RaceGameData.DataTypeID) };

        RaceGameData m_data;

        public RaceGameDataReference()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// Resolves on the first read only. After that, m_data holds either the found race or Empty
        /// and is returned directly.
        /// </summary>
        public RaceGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // A failed lookup or wrong type stores Empty. During play the ID is also cleared to
            // Guid.Empty, while editing outside play mode leaves it unchanged.
            m_data = ResourceManager.GetGameDataObject(ID) as RaceGameData;
            if (m_data == null)
            {
                m_data = RaceGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Duplicates the lazy resolution of Data and returns the resolved race's component.
        /// </summary>
        public RaceComponent RaceComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.RaceComponent;
                }

                AssignReference();
                return m_data.RaceComponent;
            }
        }

        /// <summary>
        /// The reference's forwarders all go through RaceComponent, so the first one read resolves
        /// the ID.
        /// </summary>
        public Race Type { get { return RaceComponent.Type; } }

        public bool IsKith { get { return RaceComponent.IsKith; } }

        public int DisplayName { get { return RaceComponent.DisplayName; } }

        public string GetDisplayName() { return RaceComponent.GetDisplayName(); }

        public string GetDisplayName(Gender gender) { return RaceComponent.GetDisplayName(gender); }

        public int DisplayNamePlural { get { return RaceComponent.DisplayNamePlural; } }

        public string GetDisplayNamePlural() { return RaceComponent.GetDisplayNamePlural(); }

        public string GetDisplayNamePlural(Gender gender) { return RaceComponent.GetDisplayNamePlural(gender); }

        public int SummaryText { get { return RaceComponent.SummaryText; } }

        public string GetSummaryText() { return RaceComponent.GetSummaryText(); }

        public string GetSummaryText(Gender gender) { return RaceComponent.GetSummaryText(gender); }

        public int DescriptionText { get { return RaceComponent.DescriptionText; } }

        public string GetDescriptionText() { return RaceComponent.GetDescriptionText(); }

        public string GetDescriptionText(Gender gender) { return RaceComponent.GetDescriptionText(gender); }

        public string Icon { get { return RaceComponent.Icon; } }

        public int Resolve { get { return RaceComponent.Resolve; } }

        public int Might { get { return RaceComponent.Might; } }

        public int Dexterity { get { return RaceComponent.Dexterity; } }

        public int Intellect { get { return RaceComponent.Intellect; } }

        public int Constitution { get { return RaceComponent.Constitution; } }

        public int Perception { get { return RaceComponent.Perception; } }

        public List<SubraceGameData> CharacterCreationSubraces { get { return RaceComponent.CharacterCreationSubraces; } }

    }
}
