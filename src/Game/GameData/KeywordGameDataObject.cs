/*
 * Wraps a keyword's display strings and icons and turns them into names, nouns, inline text tags,
 * sprite keys and tooltip text for the UI. KeywordGameData links its KeywordComponent in
 * AssignComponentLinks and reads every string ID and icon path through it; string IDs below zero
 * are treated as absent. Name and icon checks feed the inline-icon, advanced-mode and noun
 * builders. Static Lambda methods expose several of these checks and builders in a form that takes
 * the keyword as an argument. KeywordGameDataReference resolves a serialized ID to the keyword on
 * first access and forwards the same component values.
 */
using Game.UI;
using Onyx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using UnityEngine;

namespace Game.GameData
{
  public class KeywordGameData : GameDataObject, IAbilityTooltipContent, IStatCheckIcon, IDisplayName, IIcon
  {
    /// <summary>
    /// Created on the first read of Empty and then shared.
    /// </summary>
    private static KeywordGameData s_empty = null;

    /// <summary>
    /// Shared read-only list with no keywords in it.
    /// </summary>
    public static readonly ReadOnlyCollection<KeywordGameData> EmptyList = new ReadOnlyCollection<KeywordGameData>(new List<KeywordGameData>());

    public static new KeywordGameData Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new KeywordGameData();
          s_empty.InitEmptyGameDataObject();
        }
        return s_empty;
      }
    }
    /// <summary>
    /// Assigned by AssignComponentLinks; the forwarding members below dereference it.
    /// </summary>
    public KeywordComponent KeywordComponent
    {
      get;
      private set;
    }
    /// <summary>
    /// String table ID; a value below zero means the keyword has no GUI name, as GetAdjective and
    /// HasName test.
    /// </summary>
    public int GuiDisplayString
    {
      get
      {
        return KeywordComponent.GuiDisplayString;
      }
    }
    public string GetGuiDisplayString()
    {
      return KeywordComponent.GetGuiDisplayString();
    }
    public string GetGuiDisplayString(Gender gender)
    {
      return KeywordComponent.GetGuiDisplayString(gender);
    }
    public int AbilitiesDisplayString
    {
      get
      {
        return KeywordComponent.AbilitiesDisplayString;
      }
    }
    public string GetAbilitiesDisplayString()
    {
      return KeywordComponent.GetAbilitiesDisplayString();
    }
    public string GetAbilitiesDisplayString(Gender gender)
    {
      return KeywordComponent.GetAbilitiesDisplayString(gender);
    }
    public int Description
    {
      get
      {
        return KeywordComponent.Description;
      }
    }
    public string GetDescription()
    {
      return KeywordComponent.GetDescription();
    }
    public string GetDescription(Gender gender)
    {
      return KeywordComponent.GetDescription(gender);
    }
    public int OverridePluralEffect
    {
      get
      {
        return KeywordComponent.OverridePluralEffect;
      }
    }
    public string GetOverridePluralEffect()
    {
      return KeywordComponent.GetOverridePluralEffect();
    }
    public string GetOverridePluralEffect(Gender gender)
    {
      return KeywordComponent.GetOverridePluralEffect(gender);
    }
    public string Icon
    {
      get
      {
        return KeywordComponent.Icon;
      }
    }
    public string TintableIcon
    {
      get
      {
        return KeywordComponent.TintableIcon;
      }
    }

    public const string DataTypeID = "09e6580a-15ce-451c-9abc-210d2dcfddb4";
    public const string BundleName = "gui";

    public override void AssignComponentLinks()
    {
      base.AssignComponentLinks();
      // If the object lacks the component, KeywordComponent.Empty is used, so the forwarding
      // members never read through null.
      KeywordComponent = GetComponent(typeof(KeywordComponent)) as KeywordComponent;
      if (KeywordComponent == null)
      {
        KeywordComponent = GameData.KeywordComponent.Empty;
      }
    }
    /// <summary>
    /// Gets the adjective for the specified keyword.
    /// </summary>
    /// <param name="gender">The gender.</param>
    public string GetAdjective(Gender gender = Gender.Neuter)
    {
      // Prefers the GUI display string and falls back to the abilities string only when the GUI ID
      // is negative; the abilities string is returned even if its own ID is also negative.
      if (GuiDisplayString >= 0)
      {
        return GetGuiDisplayString(gender);
      }
      return GetAbilitiesDisplayString(gender);
    }

    /// <summary>
    /// Determines if the specified keyword has either a gui or ability display string.
    /// </summary>
    public bool HasName()
    {
      // True when at least one of the two string IDs is zero or above.
      return GuiDisplayString >= 0 || AbilitiesDisplayString >= 0;
    }

    /// <summary>
    /// Static form of HasName that fits wherever a method taking a keyword and returning bool is
    /// expected; the two lambdas below combine it with HasIcon the same way.
    /// </summary>
    public static bool HasNameLambda(KeywordGameData keyword)
    {
      return keyword.HasName();
    }
    public static bool HasNameOrIconLambda(KeywordGameData keyword)
    {
      return keyword.HasName() || keyword.HasIcon();
    }
    public static bool HasNameAndIconLambda(KeywordGameData keyword)
    {
      return keyword.HasName() && keyword.HasIcon();
    }

    /// <summary>
    /// Gets the noun for the specified keyword.
    /// </summary>
    public string GetNoun()
    {
      // The override text serves as both singular and plural noun, so GetNoun and GetNounPlural
      // return the same string when it is set.
      if (OverridePluralEffect >= 0)
      {
        return GuiStringTable.GetText(OverridePluralEffect);
      }
      // Otherwise the adjective, in the default Neuter gender, is inserted into format string
      // 1504; the plural form uses 1505.
      return GuiStringTable.Format(1504, GetAdjective());
    }

    /// <summary>
    /// Gets the plural noun for the specified keyword.
    /// </summary>
    public string GetNounPlural()
    {
      if (OverridePluralEffect >= 0)
      {
        return GuiStringTable.GetText(OverridePluralEffect);
      }
      return GuiStringTable.Format(1505, GetAdjective());
    }

    public bool HasIcon()
    {
      // A null or empty path counts as no icon.
      return !string.IsNullOrEmpty(Icon);
    }
    public string GetInlineIcon()
    {
      if (HasIcon())
      {
        // The sprite tag uses only the file name without its extension, e.g. an Icon of
        // "Icons/fire.png" gives "fire".
        return TextTagging.CreateSpriteTag(Path.GetFileNameWithoutExtension(Icon));
      }
      // Without an icon, the display name is returned instead.
      return IDisplayNameUtilities.GetName(this);
    }
    public string GetInlineIconAndName()
    {
      // Three outcomes: the icon tag, a space and the name when both exist; the icon tag alone
      // when there is no name; the name alone when there is no icon.
      if (HasIcon())
      {
        if (HasName())
        {
          return TextTagging.CreateSpriteTag(Path.GetFileNameWithoutExtension(Icon)) + " " + IDisplayNameUtilities.GetName(this);
        }
        return TextTagging.CreateSpriteTag(Path.GetFileNameWithoutExtension(Icon));
      }
      return IDisplayNameUtilities.GetName(this);
    }
    /// <summary>
    /// True only when the keyword has both an icon and a name.
    /// </summary>
    public bool HasAdvancedMode
    {
      get
      {
        return HasIcon() && HasName();
      }
    }

    public static string GetInlineIconLambda(KeywordGameData keyword)
    {
      return keyword.GetInlineIcon();
    }
    public static string GetInlineIconAndNameLambda(KeywordGameData keyword)
    {
      return keyword.GetInlineIconAndName();
    }

    public static bool HasAdvancedModeLambda(KeywordGameData keyword)
    {
      return keyword.HasAdvancedMode;
    }

    /// <summary>
    /// The display name is the adjective for the given gender.
    /// </summary>
    public string GetName(Gender gender)
    {
      return GetAdjective(gender);
    }

    public SpriteKey GetSpriteIcon()
    {
      string spriteName = Path.GetFileNameWithoutExtension(Icon);
      // Looks up the icon's file name, without extension, in the dynamic spell and ability icon
      // atlas.
      return UIAtlasManager.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, spriteName);
    }

    public SpriteKey GetSpriteIconForStatCheck()
    {
      // Prefers TintableIcon, taken from the game system icon atlas; without one it falls back to
      // the regular icon from the dynamic atlas.
      if (string.IsNullOrEmpty(TintableIcon))
      {
        return GetSpriteIcon();
      }
      else
      {
        string spriteName = Path.GetFileNameWithoutExtension(TintableIcon);
        return new SpriteKey(UIAtlasManager.Instance.GameSystemIcons, spriteName);
      }
    }

    public string GetTooltipContent(GameObject owner, bool advancedMode)
    {
      // Stays empty unless the description ID is zero or more; in that case the description is
      // joined onto it with a blank-line separator.
      string footerString = string.Empty;
      if (Description >= 0)
      {
        footerString = TextUtils.Join("\n\n", footerString, GetDescription());
      }
      return footerString;
    }
  }
  [Serializable]
  public class KeywordGameDataReference : GameDataReference
  {
    /// <summary>
    /// Same value as KeywordGameData.DataTypeID, reported through GetDataTypes.
    /// </summary>
    static Guid[] s_dataTypeIDs = new[] { new Guid("09e6580a-15ce-451c-9abc-210d2dcfddb4") };
    KeywordGameData m_data;
    public override Guid[] GetDataTypes()
    {
      return s_dataTypeIDs;
    }
    protected override GameDataObject GetGameDataObject()
    {
      return Data;
    }

    /// <summary>
    /// Lazy: the first read resolves through AssignReference, and later reads return the cached
    /// keyword.
    /// </summary>
    public KeywordGameData Data
    {
      get
      {
        if (m_data != null)
          return m_data;

        AssignReference();
        return m_data;
      }
    }

    public override void AssignReference()
    {
      base.AssignReference();
      // A missing ID and an object of another type both give null here and take the Empty
      // fallback.
      m_data = ResourceManager.GetGameDataObject(ID) as KeywordGameData;
      if (m_data == null)
      {
        m_data = KeywordGameData.Empty;
        // The unresolved ID is cleared to Guid.Empty only while the game is playing; in the editor
        // it is left unchanged.
        if (Application.isPlaying)
        {
          ID = Guid.Empty;
        }
      }
    }
    /// <summary>
    /// Resolves on first use, like Data; every forwarding member below reads through this
    /// component.
    /// </summary>
    public KeywordComponent KeywordComponent
    {
      get
      {
        if (m_data != null)
          return m_data.KeywordComponent;

        AssignReference();
        return m_data.KeywordComponent;
      }
    }
    public int GuiDisplayString
    {
      get
      {
        return KeywordComponent.GuiDisplayString;
      }
    }
    public string GetGuiDisplayString()
    {
      return KeywordComponent.GetGuiDisplayString();
    }
    public string GetGuiDisplayString(Gender gender)
    {
      return KeywordComponent.GetGuiDisplayString(gender);
    }
    public int AbilitiesDisplayString
    {
      get
      {
        return KeywordComponent.AbilitiesDisplayString;
      }
    }
    public string GetAbilitiesDisplayString()
    {
      return KeywordComponent.GetAbilitiesDisplayString();
    }
    public string GetAbilitiesDisplayString(Gender gender)
    {
      return KeywordComponent.GetAbilitiesDisplayString(gender);
    }
    public int Description
    {
      get
      {
        return KeywordComponent.Description;
      }
    }
    public string GetDescription()
    {
      return KeywordComponent.GetDescription();
    }
    public string GetDescription(Gender gender)
    {
      return KeywordComponent.GetDescription(gender);
    }
    public int OverridePluralEffect
    {
      get
      {
        return KeywordComponent.OverridePluralEffect;
      }
    }
    public string GetOverridePluralEffect()
    {
      return KeywordComponent.GetOverridePluralEffect();
    }
    public string GetOverridePluralEffect(Gender gender)
    {
      return KeywordComponent.GetOverridePluralEffect(gender);
    }
    public string Icon
    {
      get
      {
        return KeywordComponent.Icon;
      }
    }
    public string TintableIcon
    {
      get
      {
        return KeywordComponent.TintableIcon;
      }
    }
  }
}
