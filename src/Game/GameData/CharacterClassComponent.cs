using Newtonsoft.Json;
using Onyx;
using OEIFormats;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.GameData
{
  public class CharacterClassComponent : GameDataComponent
  {
    // Reload Empty's component data
    static CharacterClassComponent s_empty;
    public static CharacterClassComponent Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new CharacterClassComponent();
          s_empty.InitEmptyComponent();
        }
        return s_empty;
      }
    }

    // Character Sheet - tray label for this component
    public int DisplayName { get; private set; }
    public StringTableType DisplayNameStringTable { get { return StringTableType.Gui; } }
    public String GetDisplayName() { return Game.StringTableManager.GetText(StringTableType.Gui, DisplayName); }
    public String GetDisplayName( Gender gender ) { return Game.StringTableManager.GetText(StringTableType.Gui, DisplayName, gender); }

    public int DisplayNamePlural { get; private set; }
    public StringTableType DisplayNamePluralStringTable { get { return StringTableType.Gui; } }
    public String GetDisplayNamePlural() { return Game.StringTableManager.GetText(StringTableType.Gui, DisplayNamePlural); }
    public String GetDisplayNamePlural(Gender gender) { return Game.StringTableManager.GetText(StringTableType.Gui, DisplayNamePlural, gender); }

    public int SummaryText { get; private set; }
    public StringTableType SummaryTextStringTable { get { return StringTableType.Cyclopedia; } }
    public String GetSummaryText() { return Game.StringTableManager.GetText(StringTableType.Cyclopedia, SummaryText); }
    public String GetSummaryText(Gender gender) { return Game.StringTableManager.GetText(StringTableType.Cyclopedia, SummaryText, gender); }

    public int DescriptionText { get; private set; }
    public StringTableType DescriptionTextStringTable { get { return StringTableType.Gui; } }
    public String GetDescriptionText() { return Game.StringTableManager.GetText(StringTableType.Gui, DescriptionText); }
    public String GetDescriptionText(Gender gender) { return Game.StringTableManager.GetText(StringTableType.Gui, DescriptionText, gender); }

    // Does this class require a subclass?
    public bool RequireSubclass { get; private set; }

    // Class icons
    public String Icon { get; private set; }
    public String PowerPoolIcon { get; private set; }
    public String TabNugget { get; private set; }
    public String AccruedResourceIcon { get; private set; }

    // List of skills and their minimum values when starting
    public SkillValue[] SkillsList { get; set; }

    // Base stats for this character type
    public BaseStatsGameData BaseStats { get; private set; }
    public Guid BaseStatsID { get; private set; }

    // Flag to indicate that this class has spellcasting capability
    public bool IsSpellcaster { get; private set; }

    // Total number of spells you can cast within each power level as a Spellcaster
    public IntCollection[] SpellcastsByPowerLevel { get; set; }

    // String ID value that identifies this class as a spellcaster type
    public int SpellIdentifierString { get; private set; }
    public StringTableType SpellIdentifierStringStringTable { get { return StringTableType.Gui; } }
    public String GetSpellIdentifierString() { return Game.StringTableManager.GetText(StringTableType.Gui, SpellIdentifierString); }
    public String GetSpellIdentifierString(Gender gender) { return Game.StringTableManager.GetText(StringTableType.Gui, SpellIdentifierString, gender); }

    public int SpellIdentifierStringPlural { get; private set; }
    public StringTableType SpellIdentifierStringPluralStringTable { get { return StringTableType.Gui; } }
    public String GetSpellIdentifierStringPlural() { return Game.StringTableManager.GetText(StringTableType.Gui, SpellIdentifierStringPlural); }
    public String GetSpellIdentifierStringPlural(Gender gender) { return Game.StringTableManager.GetText(StringTableType.Gui, SpellIdentifierStringPlural, gender); }

    // Does this class have a special resource system such as Essence, Influence, or Crucibles (which effect which party members can use them)?
    public bool HasAccruedResource { get; private set; }

    // String ID value that contains the identifier used in ECs for a spell that is cast ignoring/consuming the supply cost
    public int PowerPoolName { get; private set; }
    public StringTableType PowerPoolNameStringTable { get { return StringTableType.Gui; } }
    public String GetPowerPoolName() { return Game.StringTableManager.GetText(StringTableType.Gui, PowerPoolName); }
    public String GetPowerPoolName(Gender gender) { return Game.StringTableManager.GetText(StringTableType.Gui, PowerPoolName, gender); }

    public int AccruedResourceName { get; private set; }
    public StringTableType AccruedResourceNameStringTable { get { return StringTableType.Gui; } }
    public String GetAccruedResourceName() { return Game.StringTableManager.GetText(StringTableType.Gui, AccruedResourceName); }
    public String GetAccruedResourceName(Gender gender) { return Game.StringTableManager.GetText(StringTableType.Gui, AccruedResourceName, gender); }

    // Game tray class text color light variation
    public OEIColor LightColor { get; private set; }

    // Game tray class text color dark variation
    public OEIColor DarkColor { get; private set; }

    // Attributes to add for a first class Pro tier
    public List<AttributeGameData> ProTierAttributes { get; private set; }
    public List<Guid> ProTierAttributesIDs { get; private set; }

    // Attributes to add for a first class God tier
    public List<AttributeGameData> GodTierAttributes { get; private set; }
    public List<Guid> GodTierAttributesIDs { get; private set; }

    // This class's default decision tree.  Not all spellcasting classes will use the same default
    public AIDecisionTreeReference DefaultDecisionTree { get; private set; }

    // AI performance modifier to this class to determine how fast they take their turns (removes extraneous load times when class NPCs cast spells).
    // Every party NPC without equipment speed adjustments is AISpeedRating 0. The Hero is always AISpeedRating 2.
    public int AISpeedRating { get; private set; }

    // Accrued resources will convert if and how often you go up/down a level
    public float ResourceConversionRate { get; private set; }

    // Titles that change based on your multiclass combination
    public HybridClassTitleData[] HybridClassTitles { get; set; }

    // Use the improved unarmed attack from style upgrades
    public bool ImprovedUnarmedAttack { get; private set; }

    // Does this character type use grimoires?
    public bool UsesGrimoires { get; private set; }

    // Style perks that are spells should be considered spells for the purposes of learning styles
    public bool AccruedResourceAbilitiesAreSpells { get; private set; }

    // Special ability types/members should count as spellcasters or non-spellcasters based on this flag
    public bool SpellsAreShapable { get; private set; }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      BaseStats = gameDataManager.GetGameDataObject(BaseStatsID) as BaseStatsGameData;
      if (BaseStats == null)
      {
        BaseStats = BaseStatsGameData.Empty;
      }

      if (SkillsList == null)
      {
        SkillsList = new SkillValue[0];
      }

      for(int i = 0; i < SkillsList.Length; ++i)
      {
        SkillsList[i].UpdateReferences(gameDataManager);
      }

      if(HybridClassTitles == null)
      {
        HybridClassTitles = new HybridClassTitleData[0];
      }

      for(int i = 0; i < HybridClassTitles.Length; ++i)
      {
        HybridClassTitles[i].UpdateReferences(gameDataManager);
      }

      ProTierAttributes = new List<AttributeGameData>();
      if (ProTierAttributesIDs != null)
      {
        for (int i = 0; i < ProTierAttributesIDs.Count; ++i)
        {
          if (ProTierAttributesIDs[i] != Guid.Empty)
          {
            AttributeGameData temp = gameDataManager.GetGameDataObject(ProTierAttributesIDs[i]) as AttributeGameData;
            if (temp != null)
            {
              ProTierAttributes.Add(temp);
            }
            else
            {
              ProTierAttributes.Add(AttributeGameData.Empty);
            }
          }
          else
          {
            ProTierAttributes.Add(AttributeGameData.Empty);
          }
        }
      }

      GodTierAttributes = new List<AttributeGameData>();
      if (GodTierAttributesIDs != null)
      {
        for (int i = 0; i < GodTierAttributesIDs.Count; ++i)
        {
          if (GodTierAttributesIDs[i] != Guid.Empty)
          {
            AttributeGameData temp = gameDataManager.GetGameDataObject(GodTierAttributesIDs[i]) as AttributeGameData;
            if (temp != null)
            {
              GodTierAttributes.Add(temp);
            }
            else
            {
              GodTierAttributes.Add(AttributeGameData.Empty);
            }
          }
          else
          {
            GodTierAttributes.Add(AttributeGameData.Empty);
          }
        }
      }
    }

    /// <summary>
    /// Since the base implementation of the properties is null, we need to define a common
    /// empty component with all properties set to empty values in order to make sure we have a
    /// valid game data to access.
    /// </summary>
    protected override void InitEmptyComponent()
    {
      BaseStats = BaseStatsGameData.Empty;
      SkillsList = new SkillValue[0];
      HybridClassTitles = new HybridClassTitleData[0];
      ProTierAttributes = new List<AttributeGameData>();
      GodTierAttributes = new List<AttributeGameData>();
      DisplayName = -1;
      DisplayNamePlural = -1;
      SummaryText = -1;
      DescriptionText = -1;
      SpellIdentifierString = -1;
      SpellIdentifierStringPlural = -1;
      PowerPoolName = -1;
      AccruedResourceName = -1;
    }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          String readerValue = jsonReader.Value as String;
          if(readerValue.Equals("DisplayName"))
          {
            DisplayName = jsonReader.ReadAsInt32().Value;
          }
          else if(readerValue.Equals("DisplayNamePlural"))
          {
            DisplayNamePlural = jsonReader.ReadAsInt32().Value;
          }
          else if(readerValue.Equals("SummaryText"))
          {
            SummaryText = jsonReader.ReadAsInt32().Value;
          }
          else if(readerValue.Equals("DescriptionText"))
          {
            DescriptionText = jsonReader.ReadAsInt32().Value;
          }
          else if(readerValue.Equals("RequireSubclass"))
          {
            RequireSubclass = Boolean.Parse(jsonReader.ReadAsString());
          }
          else if(readerValue.Equals("Icon"))
          {
            Icon = jsonReader.ReadAsString();
          }
          else if(readerValue.Equals("PowerPoolIcon"))
          {
            PowerPoolIcon = jsonReader.ReadAsString();
          }
          else if(readerValue.Equals("TabNugget"))
          {
            TabNugget = jsonReader.ReadAsString();
          }    
          else if(readerValue.Equals("AccruedResourceIcon"))
          {
            AccruedResourceIcon = jsonReader.ReadAsString();
          }          
          else if(readerValue.Equals("SkillsList"))
          {
            SkillsList = ParseArray<SkillValue>(jsonReader);
          }
          else if(readerValue.Equals("BaseStatsID"))
          {
            BaseStatsID = new Guid(jsonReader.ReadAsString());
          }    
          else if(readerValue.Equals("IsSpellcaster"))
          {
            IsSpellcaster = Boolean.Parse(jsonReader.ReadAsString());
          }
          else if(readerValue.Equals("SpellcastsByPowerLevel"))
          {
            SpellcastsByPowerLevel = ParseArray<IntCollection>(jsonReader);
          }
          else if(readerValue.Equals("SpellIdentifierString"))
          {
            SpellIdentifierString = jsonReader.ReadAsInt32().Value;
          }
          else if (readerValue.Equals("SpellIdentifierStringPlural"))
          {
            SpellIdentifierStringPlural = jsonReader.ReadAsInt32().Value;
          }
          else if (readerValue.Equals("HasAccruedResource"))
          {
            HasAccruedResource = Boolean.Parse(jsonReader.ReadAsString());
          }
          else if (readerValue.Equals("PowerPoolName"))
          {
            PowerPoolName = jsonReader.ReadAsInt32().Value;
          }
          else if(readerValue.Equals("AccruedResourceName"))
          {
            AccruedResourceName = jsonReader.ReadAsInt32().Value;
          }          
          else if(readerValue.Equals("LightColor"))
          {
            LightColor = ParseColor(jsonReader);
          }
          else if(readerValue.Equals("DarkColor"))
          {
            DarkColor = ParseColor(jsonReader);
          }
          else if (readerValue.Equals("ProTierAttributesIDs"))
          {
            ProTierAttributesIDs = ParseGuidArray(jsonReader);
          }
          else if (readerValue.Equals("GodTierAttributesIDs"))
          {
            GodTierAttributesIDs = ParseGuidArray(jsonReader);
          }
          else if (readerValue.Equals("DefaultDecisionTree"))
          {
            DefaultDecisionTree = new AIDecisionTreeReference();
            DefaultDecisionTree.Assign(ParseReference(jsonReader));
          }
          else if(readerValue.Equals("AISpeedRating"))
          {
            AISpeedRating = jsonReader.ReadAsInt32().Value;
          }
          else if( readerValue.Equals("ResourceConversionRate"))
          {
            ResourceConversionRate = (float)jsonReader.ReadAsDecimal().Value;
          }
          else if(readerValue.Equals("HybridClassTitles"))
          {
            HybridClassTitles = ParseArray<HybridClassTitleData>(jsonReader);
          }
          else if(readerValue.Equals("ImprovedUnarmedAttack"))
          {
            ImprovedUnarmedAttack = Boolean.Parse(jsonReader.ReadAsString());
          }
          else if(readerValue.Equals("UsesGrimoires"))
          {
            UsesGrimoires = Boolean.Parse(jsonReader.ReadAsString());
          }          
          else if(readerValue.Equals("AccruedResourceAbilitiesAreSpells"))
          {
            AccruedResourceAbilitiesAreSpells = Boolean.Parse(jsonReader.ReadAsString());
          }          
          else if(readerValue.Equals("SpellsAreShapable"))
          {
            SpellsAreShapable = Boolean.Parse(jsonReader.ReadAsString());
          }
        }
        else if(jsonReader.TokenType == JsonToken.EndObject)
        {
          return;
        }
      }
    }
  }
}
