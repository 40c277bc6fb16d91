/*
 * Holds three integer values for reputation, disposition and relationship, plus two string-table
 * IDs for a character sheet label and its value format, all read from JSON by Parse. It resolves
 * no references, so it has no UpdateReferences override.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class ChangeStrengthComponent : GameDataComponent
  {
    public int ReputationValue { get; private set; }

    public int DispositionValue { get; private set; }

    public int RelationshipValue { get; private set; }

    // Character Sheet - tray label for this component
    public int DisplayName { get; private set; }
    public StringTableType DisplayNameStringTable { get { return StringTableType.Gui; } }
    /// <summary>
    /// Both overloads look up DisplayName in the Gui table, the same table that
    /// DisplayNameStringTable reports. The Gender overload passes the gender through to the lookup.
    /// </summary>
    public String GetDisplayName() { return Game.StringTableManager.GetText(StringTableType.Gui, DisplayName); }
    public String GetDisplayName(Gender gender) { return Game.StringTableManager.GetText(StringTableType.Gui, DisplayName, gender); }

    // format string for the value (+#) to use with the string "Innocent"
    public int FormatString { get; private set; }
    public StringTableType FormatStringStringTable { get { return StringTableType.Gui; } }
    public String GetFormatString() { return Game.StringTableManager.GetText(StringTableType.Gui, FormatString); }
    public String GetFormatString(Gender gender) { return Game.StringTableManager.GetText(StringTableType.Gui, FormatString, gender); }

    // Reload Empty's component data
    static ChangeStrengthComponent s_empty;
    public static ChangeStrengthComponent Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new ChangeStrengthComponent();
          s_empty.InitEmptyComponent();
        }
        return s_empty;
      }
    }

    /// <summary>
    /// Empty gets -1 for both text IDs, whereas a constructed but unparsed instance holds 0. The
    /// three values stay 0 in both cases.
    /// </summary>
    protected override void InitEmptyComponent()
    {
      DisplayName = -1;
      FormatString = -1;
    }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          String readerValue = jsonReader.Value as String;
          if (readerValue.Equals("ReputationValue"))
          {
            // ReadAsInt32 returns null for a JSON null, and .Value then throws
            // InvalidOperationException, so each of these integer properties must hold a number.
            ReputationValue = jsonReader.ReadAsInt32().Value;
          }
          else if (readerValue.Equals("DispositionValue"))
          {
            DispositionValue = jsonReader.ReadAsInt32().Value;
          }
          else if (readerValue.Equals("RelationshipValue"))
          {
            RelationshipValue = jsonReader.ReadAsInt32().Value;
          }
          else if (readerValue.Equals("DisplayName"))
          {
            DisplayName = jsonReader.ReadAsInt32().Value;
          }
          else if (readerValue.Equals("FormatString"))
          {
            FormatString = jsonReader.ReadAsInt32().Value;
          }
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
        {
          return;
        }
      }
    }
  }
}
