/*
 * Describes one ability entry that a progression step can grant or take away, read from JSON and
 * then linked to other game data. Parse fills the plain values and the AddAbilityID and
 * RemoveAbilityID GUIDs. UpdateReferences must then run to turn those GUIDs into objects, and the
 * tooltip and inspect members forward to whatever AddAbility resolved to. RequirementsMet and
 * GetRequirementsFailed test a character's CoreData against Prerequisites: character level, class
 * power level, an already known unlockable and a scripted conditional.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;
using Onyx;

namespace Game.GameData
{
    public class UnlockableAbility : GameDataStructure, IAbilityTooltipContent, IInspectable, IDisplayName, IIcon
    {
        /// <summary>
        /// Values are distinct powers of two so failures combine with bitwise OR; for example
        /// failing the level check and the conditional gives 8 | 32 = 40, and None (0) means no
        /// recorded failure.
        /// </summary>
        public enum RequirementsFailed
        {
            None = 0,
            InvalidSelectionState = 1,
            IncorrectCategory = 2,
            EmptyCharacter = 4,
            LevelRequirements = 8,
            RequiresAbility = 16,
            Conditionals = 32
        };

        /// <summary>
        /// Holds the flags from the most recent GetRequirementsFailed call; that method resets it
        /// to None first, so flags from an earlier call do not carry over.
        /// </summary>
        [EnumFlags]
        RequirementsFailed m_failedRequirements;

        public UnlockableAbility()
        {
        }

        public String Note { get; private set; }
        public ProgressionCategoryFlag Category { get; private set; }
        public ProgressionUnlockStyle UnlockStyle { get; private set; }
        public ProgressionActivationObject ActivationObject { get; private set; }
        /// <summary>
        /// Resolved from AddAbilityID in UpdateReferences; the tooltip, inspect, IsClassAbility,
        /// HideFromUI and ToString members of this class all read this object.
        /// </summary>
        public ProgressionUnlockableGameData AddAbility { get; private set; }
        /// <summary>
        /// Filled by Parse from the "AddAbilityID" string and read by UpdateReferences to set
        /// AddAbility.
        /// </summary>
        public Guid AddAbilityID { get; private set; }
        /// <summary>
        /// Resolved from RemoveAbilityID in UpdateReferences with the same Empty fallback as
        /// AddAbility.
        /// </summary>
        public ProgressionUnlockableGameData RemoveAbility { get; private set; }
        public Guid RemoveAbilityID { get; private set; }
        /// <summary>
        /// Has a public setter, unlike the other properties; InitEmptyComponent and Parse each
        /// assign a fresh ProgressionRequirement, and the requirement checks below read it without
        /// a null test.
        /// </summary>
        public ProgressionRequirement Prerequisites { get; set; }
                
        /// <summary>
        /// Must run after Parse, since it reads the GUIDs Parse stored. An ID that the provider
        /// does not map to a ProgressionUnlockableGameData, either because it is missing or because
        /// the as cast rejects another type, gives ProgressionUnlockableGameData.Empty instead of
        /// null.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            AddAbility = gameDataManager.GetGameDataObject(AddAbilityID) as ProgressionUnlockableGameData;
            if (AddAbility == null)
            {
                AddAbility = ProgressionUnlockableGameData.Empty;
            }

            RemoveAbility = gameDataManager.GetGameDataObject(RemoveAbilityID) as ProgressionUnlockableGameData;
            if (RemoveAbility == null)
            {
                RemoveAbility = ProgressionUnlockableGameData.Empty;
            }

            // Passes the same provider down so the nested requirement can resolve its own
            // references; this dereferences Prerequisites, so it relies on InitEmptyComponent or
            // Parse having set it.
            Prerequisites.UpdateReferences(gameDataManager);
        }

        /// <summary>
        /// A blank instance gets Empty in both ability slots and a default requirement, so the
        /// checks below can read Prerequisites even without a parsed "Prerequisites" block.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            AddAbility = ProgressionUnlockableGameData.Empty;
            RemoveAbility = ProgressionUnlockableGameData.Empty;
            Prerequisites = new ProgressionRequirement();
        }

        /// <summary>
        /// Reads property tokens until the EndObject that closes this object, then returns with the
        /// reader on that token for the caller. Each matched name is followed by a ReadAs call that
        /// moves onto its value.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);
                    if (elementName.Equals("Note"))
                    {
                        Note = jsonReader.ReadAsString();
                    }
                    else if (elementName.Equals("Category"))
                    {
                        // Enum.Parse matches the member name case-sensitively and throws
                        // ArgumentException for an unknown name or ArgumentNullException for a
                        // JSON null; UnlockStyle and ActivationObject below follow the same rule.
                        Category = (ProgressionCategoryFlag)Enum.Parse(typeof(ProgressionCategoryFlag), jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("UnlockStyle"))
                    {
                        UnlockStyle = (ProgressionUnlockStyle)Enum.Parse(typeof(ProgressionUnlockStyle), jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("ActivationObject"))
                    {
                        ActivationObject = (ProgressionActivationObject)Enum.Parse(typeof(ProgressionActivationObject), jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("AddAbilityID"))
                    {
                        // new Guid throws FormatException for a malformed string and
                        // ArgumentNullException for null, so each ID property that is present must
                        // hold a valid GUID string.
                        AddAbilityID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("RemoveAbilityID"))
                    {
                        RemoveAbilityID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("Prerequisites"))
                    {
                        // A new requirement object replaces the default one from
                        // InitEmptyComponent before GameDataStructure.Parse fills it from the
                        // nested object.
                        Prerequisites = new ProgressionRequirement();
                        GameDataStructure.Parse(jsonReader, Prerequisites);
                    }
                }
                else if (JsonToken.EndObject == jsonReader.TokenType)
                {
                    return;
                }
            }
        }

        #region IAbilityTooltipContent implementation

        /// <summary>
        /// Gets the name of the tooltip content.
        /// </summary>
        /// <value>The name of the tooltip content.</value>
        public String GetName(Gender gender)
        {
            // Returns null when AddAbility does not implement IAbilityTooltipContent, so callers
            // must handle a null name.
            var tooltipContent = GetTooltipObject();
            if (tooltipContent != null)
                return tooltipContent.GetName(gender);
            else
                return null;
        }

        /// <summary>
        /// Gets the sprite key for the stored icon
        /// </summary>
        public SpriteKey GetSpriteIcon()
        {
            // Falls back to SpriteKey.Empty rather than null, so icon callers get a value even
            // when AddAbility lacks the tooltip interface.
            var tooltipContent = GetTooltipObject();
            if (tooltipContent != null)
                return tooltipContent.GetSpriteIcon();
            else
                return SpriteKey.Empty;
        }

        /// <summary>
        /// Gets the tooltip.
        /// </summary>
        /// <value>The tooltip.</value>
        public String GetTooltipContent(GameObject owner, bool advancedMode)
        {
            // owner and advancedMode pass through unchanged to the resolved tooltip object; null
            // comes back when there is none.
            var tooltipContent = GetTooltipObject();
            if (tooltipContent != null)
                return tooltipContent.GetTooltipContent(owner, advancedMode);
            else
                return null;
        }

        /// <summary>
        /// Gets the stat block content
        /// </summary>
        /// <returns>The stat block content</returns>
        public String GetStatBlock(GameObject owner)
        {
            // GetStatBlock, GetTypeBlock, GetFlavorText and GetStatBlockEffects all go through
            // GetInspectableObject and return null when AddAbility does not implement
            // IInspectable.
            var inspectable = GetInspectableObject();
            if (inspectable != null)
                return inspectable.GetStatBlock(owner);
            else
                return null;
        }
        
        /// <summary>
        /// Gets the type block string
        /// </summary>
        /// <returns>The type block string</returns>
        public String GetTypeBlock()
        {
            var inspectable = GetInspectableObject();
            if (inspectable != null)
                return inspectable.GetTypeBlock();
            else
                return null;
        }

        /// <summary>
        /// Gets the flavor text
        /// </summary>
        /// <returns>The flavor text string</returns>
        public String GetFlavorText()
        {
            var inspectable = GetInspectableObject();
            if (inspectable != null)
                return inspectable.GetFlavorText();
            else
                return null;
        }

        /// <summary>
        /// Populates the stat block effects if there are any
        /// </summary>
        /// <returns>StringEffects</returns>
        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            // stringEffects is handed to the inspectable object and its return value is passed
            // back; on the fallback path null is returned and the argument is not touched.
            var inspectable = GetInspectableObject();
            if (inspectable != null)
                return inspectable.GetStatBlockEffects(stringEffects, owner);
            else
                return null;
        }

        /// <summary>
        /// Gets the type of hover window this should be
        /// </summary>
        /// <returns>InspectWindowType</returns>
        public InspectWindowType GetInspectWindowType()
        {
            // This is probably a bad idea but it seems we can't have UnlockableAbility implement
            // the two interfaces and require the usage of the Tooltip or the Inspectable interface getters.
            return GetInspectableObject().GetInspectWindowType();
        }

        /// <summary>
        /// Queries for an IAbilityTooltipContent based interface
        /// </summary>
        public IAbilityTooltipContent GetTooltipObject()
        {
            // An as cast, so the result is null both when AddAbility is null and when its type
            // lacks the interface; nothing is cached, and each call casts again.
            return AddAbility as IAbilityTooltipContent;
        }

        /// <summary>
        /// Queries for an IInspectable based interface
        /// </summary>
        public IInspectable GetInspectableObject()
        {
            return AddAbility as IInspectable;
        }
        #endregion

        /// <summary>
        /// True when the parsed Category flags include Subclass, as tested by the Has extension.
        /// </summary>
        public bool IsSubclassAbility
        {
            get { return Category.Has(ProgressionCategoryFlag.Subclass); }
        }

        /// <summary>
        /// Tests two possible types of AddAbility in turn, GenericAbilityGameData and then
        /// PhraseGameData, and returns true if either one's AbilityClass equals characterClass; any
        /// other type, or a null or empty object, gives false.
        /// </summary>
        public bool IsClassAbility(CharacterClassGameData characterClass)
        {
            GenericAbilityGameData generic = this.AddAbility as GenericAbilityGameData;
            if (!DataObject.IsNullOrEmpty(generic) && characterClass == generic.AbilityClass)
                return true;

            PhraseGameData phrase = this.AddAbility as PhraseGameData;
            if (!DataObject.IsNullOrEmpty(phrase) && characterClass == phrase.AbilityClass)
                return true;

            return false;
        }

        /// <summary>
        /// Only a GenericAbilityGameData can hide the entry; any other type of AddAbility, or a
        /// null or empty one, reports false.
        /// </summary>
        public bool HideFromUI()
        {
            GenericAbilityGameData generic = this.AddAbility as GenericAbilityGameData;
            if (!DataObject.IsNullOrEmpty(generic) && generic.HideFromUI)
                return true;

            return false;
        }

        /// <summary>
        /// Returns Whether the current player meets the requirements
        /// </summary>
        public bool RequirementsMet(CharacterStats.CoreData coreData)
        {
            // Stops at the first failing check, so the conditional script runs only when the level
            // and ability checks pass.
            if (!LevelRequirementsMet(coreData))
                return false;

            // An unset RequiresAbility skips this check; otherwise the character's
            // KnownUnlockables must already contain it.
            if (!DataObject.IsNullOrEmpty(Prerequisites.RequiresAbility))
            {
                if (!coreData.KnownUnlockables.Contains(Prerequisites.RequiresAbility))
                    return false;
            }

            // Once the earlier checks pass, the scripted condition alone decides the result.
            return ScriptManager.EvaluateExpressionForProgressionTable(Prerequisites.Conditional, coreData);
        }

        public bool LevelRequirementsMet(CharacterStats.CoreData coreData)
        {
            // Both limits must hold. With MinimumCharacterLevel 5, a level 4 character fails even
            // if the power level for PowerLevelRequirement.Class is high enough, and a level 6
            // character still fails when that class's power level is below MinimumPowerLevel.
            if (coreData.CharacterLevel < this.Prerequisites.MinimumCharacterLevel
                || coreData.GetClassPowerLevel(this.Prerequisites.PowerLevelRequirement.Class) < Prerequisites.PowerLevelRequirement.MinimumPowerLevel)
                return false;

            return true;
        }

        /// <summary>
        /// Runs the same three checks as RequirementsMet but does not stop at the first failure, so
        /// the caller sees every reason at once. It sets only the LevelRequirements,
        /// RequiresAbility and Conditionals flags, and None means all three checks passed.
        /// </summary>
        public RequirementsFailed GetRequirementsFailed(CharacterStats.CoreData coreData)
        {
            m_failedRequirements = RequirementsFailed.None;

            if (!this.LevelRequirementsMet(coreData))
            {
                m_failedRequirements |= RequirementsFailed.LevelRequirements;
            }

            if (!DataObject.IsNullOrEmpty(Prerequisites.RequiresAbility))
            {
                if (!coreData.KnownUnlockables.Contains(Prerequisites.RequiresAbility))
                {
                    m_failedRequirements |= RequirementsFailed.RequiresAbility;
                }
            }

            // Unlike in RequirementsMet, the script is evaluated even when an earlier check
            // already failed.
            if (!ScriptManager.EvaluateExpressionForProgressionTable(Prerequisites.Conditional, coreData))
            {
                m_failedRequirements |= RequirementsFailed.Conditionals;
            }

            return m_failedRequirements;

        }

        /// <summary>
        /// Returns String.Empty when AddAbility is null or empty, otherwise its DebugName.
        /// </summary>
        public override string ToString()
        {
            if (DataObject.IsNullOrEmpty(AddAbility))
            {
                return String.Empty;
            }
            else
            {
                return AddAbility.DebugName;
            }
        }
    }
}
