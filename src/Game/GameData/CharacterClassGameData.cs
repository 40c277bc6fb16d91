using GuiTextMsgId = Game.GuiStrings;
namespace Game.GameData
{
    using Game.UI;
    using OEIFormats;
    using Onyx;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using UnityEngine;

    public class CharacterClassGameData : GameDataObject, IInspectableWithShort, IAbilityTooltipContent, IInspectable, IDisplayName, IIcon
    {
        public new const string DataTypeID = "dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc";
        public new const string BundleName = "characters";

        private static CharacterClassGameData s_empty;

        /// <summary>
        /// Sprite tags for the two resource icons, each built once from the matching SpriteKey;
        /// null means the tag has not been built yet.
        /// </summary>
        private string m_powerPoolIconSpriteTag;
        private string m_accruedResourceIconSpriteTag;
        private IntToStringCache m_powerPoolCostStringCache;
        private string m_powerPoolCostObfuscatedString;
        private IntToStringCache m_accruedResourceCostStringCache;
        private string m_accruedResourceCostObfuscatedString;
        /// <summary>
        /// SpriteKey.Empty marks a key that still has to be built from its icon path.
        /// </summary>
        private SpriteKey m_powerPoolIconSprite = SpriteKey.Empty;
        private SpriteKey m_accruedResourceIconSprite = SpriteKey.Empty;
        private SpriteKey m_tabNuggetIconSprite = SpriteKey.Empty;

        public CharacterClassGameData()
        {
        }

        /// <summary>
        /// Shared placeholder built on first read; CharacterClassGameDataReference hands it out
        /// when its ID does not resolve.
        /// </summary>
        public static CharacterClassGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CharacterClassGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public CharacterClassComponent CharacterClassComponent
        {
            get;
            private set;
        }

        /// <summary>
        /// Every member from here through SpellsAreShapable only forwards to
        /// CharacterClassComponent, so each reads Empty's values when no component was found.
        /// </summary>
        public int DisplayName =>
            this.CharacterClassComponent.DisplayName;

        public string GetDisplayName() => 
            this.CharacterClassComponent.GetDisplayName();

        public string GetDisplayName(Gender gender) => 
            this.CharacterClassComponent.GetDisplayName(gender);

        public int DisplayNamePlural =>
            this.CharacterClassComponent.DisplayNamePlural;

        public string GetDisplayNamePlural() => 
            this.CharacterClassComponent.GetDisplayNamePlural();

        public string GetDisplayNamePlural(Gender gender) => 
            this.CharacterClassComponent.GetDisplayNamePlural(gender);

        public int SummaryText =>
            this.CharacterClassComponent.SummaryText;

        public string GetSummaryText() => 
            this.CharacterClassComponent.GetSummaryText();

        public string GetSummaryText(Gender gender) => 
            this.CharacterClassComponent.GetSummaryText(gender);

        public int DescriptionText =>
            this.CharacterClassComponent.DescriptionText;

        public string GetDescriptionText() => 
            this.CharacterClassComponent.GetDescriptionText();

        public string GetDescriptionText(Gender gender) => 
            this.CharacterClassComponent.GetDescriptionText(gender);

        public bool RequireSubclass =>
            this.CharacterClassComponent.RequireSubclass;

        public string Icon =>
            this.CharacterClassComponent.Icon;

        public string PowerPoolIcon =>
            this.CharacterClassComponent.PowerPoolIcon;

        public string TabNugget =>
            this.CharacterClassComponent.TabNugget;

        public string AccruedResourceIcon =>
            this.CharacterClassComponent.AccruedResourceIcon;

        public SkillValue[] SkillsList =>
            this.CharacterClassComponent.SkillsList;

        public BaseStatsGameData BaseStats =>
            this.CharacterClassComponent.BaseStats;

        public Guid BaseStatsID =>
            this.CharacterClassComponent.BaseStatsID;

        public bool IsSpellcaster =>
            this.CharacterClassComponent.IsSpellcaster;

        public IntCollection[] SpellcastsByPowerLevel =>
            this.CharacterClassComponent.SpellcastsByPowerLevel;

        public int SpellIdentifierString =>
            this.CharacterClassComponent.SpellIdentifierString;

        public string GetSpellIdentifierString() => 
            this.CharacterClassComponent.GetSpellIdentifierString();

        public string GetSpellIdentifierString(Gender gender) => 
            this.CharacterClassComponent.GetSpellIdentifierString(gender);

        public int SpellIdentifierStringPlural =>
            this.CharacterClassComponent.SpellIdentifierStringPlural;

        public string GetSpellIdentifierStringPlural() => 
            this.CharacterClassComponent.GetSpellIdentifierStringPlural();

        public string GetSpellIdentifierStringPlural(Gender gender) => 
            this.CharacterClassComponent.GetSpellIdentifierStringPlural(gender);

        public bool HasAccruedResource =>
            this.CharacterClassComponent.HasAccruedResource;

        public int PowerPoolName =>
            this.CharacterClassComponent.PowerPoolName;

        public string GetPowerPoolName() => 
            this.CharacterClassComponent.GetPowerPoolName();

        public string GetPowerPoolName(Gender gender) => 
            this.CharacterClassComponent.GetPowerPoolName(gender);

        public int AccruedResourceName =>
            this.CharacterClassComponent.AccruedResourceName;

        public string GetAccruedResourceName() => 
            this.CharacterClassComponent.GetAccruedResourceName();

        public string GetAccruedResourceName(Gender gender) => 
            this.CharacterClassComponent.GetAccruedResourceName(gender);

        public OEIColor LightColor =>
            this.CharacterClassComponent.LightColor;

        public OEIColor DarkColor =>
            this.CharacterClassComponent.DarkColor;

        public List<AttributeGameData> ProTierAttributes =>
            this.CharacterClassComponent.ProTierAttributes;

        public List<AttributeGameData> GodTierAttributes =>
            this.CharacterClassComponent.GodTierAttributes;

        public AIDecisionTreeReference DefaultDecisionTree =>
            this.CharacterClassComponent.DefaultDecisionTree;

        public int AISpeedRating =>
            this.CharacterClassComponent.AISpeedRating;

        public float ResourceConversionRate =>
            this.CharacterClassComponent.ResourceConversionRate;

        public HybridClassTitleData[] HybridClassTitles =>
            this.CharacterClassComponent.HybridClassTitles;

        public bool ImprovedUnarmedAttack =>
            this.CharacterClassComponent.ImprovedUnarmedAttack;

        public bool UsesGrimoires =>
            this.CharacterClassComponent.UsesGrimoires;

        public bool AccruedResourceAbilitiesAreSpells =>
            this.CharacterClassComponent.AccruedResourceAbilitiesAreSpells;

        public bool SpellsAreShapable =>
            this.CharacterClassComponent.SpellsAreShapable;

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CharacterClassComponent = base.GetComponent(typeof(CharacterClassComponent)) as CharacterClassComponent;
            // With the Empty fallback, the pass-through members never meet a null component once
            // this method has run.
            if (this.CharacterClassComponent == null)
            {
                this.CharacterClassComponent = Game.GameData.CharacterClassComponent.Empty;
            }
        }

        /// <summary>
        /// Scans SkillsList in order and returns the Value of the first entry whose Skill equals
        /// the argument, or 0 when none matches; with duplicate entries only the first counts.
        /// </summary>
        public int GetSkillBonus(SkillGameData skill)
        {
            for (int i = 0; i < this.SkillsList.Length; i++)
            {
                if (this.SkillsList[i].Skill == skill)
                {
                    return this.SkillsList[i].Value;
                }
            }
            return 0;
        }

        public int GetMulticlassedSkillBonus(SkillGameData skill)
        {
            for (int i = 0; i < this.SkillsList.Length; i++)
            {
                if (this.SkillsList[i].Skill == skill)
                {
                    // Integer division halves the bonus and truncates toward zero: a bonus of 3
                    // gives 1, and -3 gives -1.
                    return this.SkillsList[i].Value / 2;
                }
            }
            return 0;
        }

        public string GetSkillStatBlock(GameObject owner, bool isMulticlassed)
        {
            // Multiclassed characters get the skill block, a blank line and an explanatory line;
            // otherwise only the block is returned.
            if (isMulticlassed)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(IInspectableUtility.GenerateSkillBlock(this.SkillsList, isMulticlassed));
                builder.AppendLine(string.Empty);
                builder.AppendLine(GuiStringTable.GetText(GuiTextMsgId.MulticlassDisableSkillsDescription));
                // Passing an empty char array makes TrimEnd strip trailing whitespace, which
                // removes the newline left by the final AppendLine.
                return builder.ToString().TrimEnd(new char[0]);
            }
            return IInspectableUtility.GenerateSkillBlock(this.SkillsList, isMulticlassed);
        }

        public SpriteKey GetPowerPoolIcon()
        {
            // Built once from the GameSystemIcons atlas using the icon path's file name without
            // its extension, so "icons/pool.png" becomes the sprite name "pool".
            if (m_powerPoolIconSprite.IsEmpty)
                m_powerPoolIconSprite = new SpriteKey(UIAtlasManager.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension( PowerPoolIcon ));
            return m_powerPoolIconSprite;
        }

        public string GetPowerPoolIconSpriteTag()
        {
            // The tag wraps the cached SpriteKey and is kept after the first call.
            if (m_powerPoolIconSpriteTag == null)
                m_powerPoolIconSpriteTag = TextTagging.CreateSpriteTag( GetPowerPoolIcon() );
            return m_powerPoolIconSpriteTag;
        }

        public string GetPowerPoolCostString(OnyxInt cost)
        {
            if (GodChallengeGameData.DoObfuscateNumbers)
            {
                if (m_powerPoolCostObfuscatedString == null)
                    m_powerPoolCostObfuscatedString = GetPowerPoolIconSpriteTag() + GuiStringTable.ObfuscatedValue();
                return m_powerPoolCostObfuscatedString;
            }
            else
            {
                // The cache is created on first use with GetPowerPoolCostStringHelper as its
                // builder; because the flag is read on every call, either branch can be taken
                // later without the other's cache being cleared.
                if (m_powerPoolCostStringCache == null)
                    m_powerPoolCostStringCache = new IntToStringCache(GetPowerPoolCostStringHelper, 10);
                return m_powerPoolCostStringCache.GetString( cost );
            }
        }
        /// <summary>
        /// Builds one uncached label: the icon tag followed by the cost's ToString, so a cost of 4
        /// gives the tag plus "4".
        /// </summary>
        private string GetPowerPoolCostStringHelper( OnyxInt cost )
        {
            return GetPowerPoolIconSpriteTag() + cost.ToString();
        }

        public SpriteKey GetAccruedResourceIcon()
        {
            // Same lazy build as GetPowerPoolIcon, but from the AccruedResourceIcon path in the
            // GameSystemIcons atlas.
            if (m_accruedResourceIconSprite.IsEmpty)
                m_accruedResourceIconSprite = new SpriteKey( UIAtlasManager.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension( AccruedResourceIcon ) );
            return m_accruedResourceIconSprite;
        }

        public string GetAccruedResourceIconSpriteTag()
        {
            if (m_accruedResourceIconSpriteTag == null)
                m_accruedResourceIconSpriteTag = TextTagging.CreateSpriteTag( GetAccruedResourceIcon() );
            return m_accruedResourceIconSpriteTag;
        }

        public string GetAccruedResourceCostString(OnyxInt cost)
        {
            // Mirrors GetPowerPoolCostString, using the accrued resource's icon tag and its own
            // two caches.
            if (GodChallengeGameData.DoObfuscateNumbers)
            {
                if (m_accruedResourceCostObfuscatedString == null)
                    m_accruedResourceCostObfuscatedString = GetAccruedResourceIconSpriteTag() + GuiStringTable.ObfuscatedValue();
                return m_accruedResourceCostObfuscatedString;
            }
            else
            {
                if (m_accruedResourceCostStringCache == null)
                    m_accruedResourceCostStringCache = new IntToStringCache( GetAccruedResourceCostStringHelper, 10 );
                return m_accruedResourceCostStringCache.GetString( cost );
            }
        }
        /// <summary>
        /// Builder handed to the accrued-resource cache; it prefixes the accrued resource icon tag
        /// to the cost text.
        /// </summary>
        public string GetAccruedResourceCostStringHelper(OnyxInt cost)
        {
            return GetAccruedResourceIconSpriteTag() + cost.ToString();
        }

        public SpriteKey GetTabNuggetIcon()
        {
            if (m_tabNuggetIconSprite.IsEmpty)
            {
                // Unlike the resource icons, the tab nugget sprite comes from the ActionBar atlas.
                m_tabNuggetIconSprite = new SpriteKey(UIAtlasManager.Instance.ActionBar,
                    Path.GetFileNameWithoutExtension(TabNugget));
            }
            return m_tabNuggetIconSprite;
        }

        /// <summary>
        /// Static forms of the ImprovedUnarmedAttack and UsesGrimoires reads, usable as delegates
        /// that take a CharacterClassGameData.
        /// </summary>
        public static bool ImprovedUnarmedAttackLambda(CharacterClassGameData characterClass) => characterClass.ImprovedUnarmedAttack;
        public static bool UsesGrimoiresLambda(CharacterClassGameData characterClass) => characterClass.UsesGrimoires;

        /// <summary>
        /// owner and advancedMode are ignored; the tooltip is always the summary text.
        /// </summary>
        public string GetTooltipContent(GameObject owner, bool advancedMode) =>
            GetSummaryText();

        public string GetName(Gender gender) =>
            GetDisplayName(gender);

        /// <summary>
        /// Not cached: each call builds a new SpriteKey from the Icon path's file name in
        /// GameSystemIcons.
        /// </summary>
        public SpriteKey GetSpriteIcon() => 
            new SpriteKey(UIAtlasManager.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension(Icon));

        /// <summary>
        /// A class has no stat block here, and GetStatBlockEffects below likewise returns its input
        /// unchanged.
        /// </summary>
        public string GetStatBlock(GameObject owner) =>
            string.Empty;

        public string GetTypeBlock() =>
            GuiStringTable.GetText(GuiTextMsgId.GuiCharacterClassType);

        /// <summary>
        /// A negative DescriptionText counts as no description, so a value of -1 falls back to the
        /// summary text.
        /// </summary>
        public string GetFlavorText() =>
            (DescriptionText < 0) ? GetSummaryText() : GetDescriptionText();

        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner) => 
            stringEffects;

        /// <summary>
        /// A negative SummaryText gives an empty short description instead of a text lookup.
        /// </summary>
        public string GetShortDescription() =>
            (SummaryText < 0) ? string.Empty : GetSummaryText();

        /// <summary>
        /// Class inspection always opens the small inspect window.
        /// </summary>
        public InspectWindowType GetInspectWindowType() => 
            InspectWindowType.Small;
    }
}
