/*
 * Describes a topic a companion reacts to: a topic and a topic weight referenced by GUID, an axis
 * enum, and a conditional expression. Parse fills the GUIDs and values, UpdateReferences resolves
 * both GUIDs with Empty fallbacks, and EvaluateConditional runs the stored expression through the
 * script manager.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
  public class CompanionTopic : GameDataStructure
  {
    public TopicGameData Topic { get; private set; }

    public Guid TopicID { get; private set; }

    public Axis Axis { get; private set; }

    public TopicWeightGameData Weight { get; private set; }

    public Guid WeightID { get; private set; }

    public ConditionalExpression Conditional { get; private set; }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      // A missing or wrongly typed object becomes Empty rather than null.
      this.Topic = gameDataManager.GetGameDataObject(this.TopicID) as TopicGameData;
      if (Topic == null)
        this.Topic = TopicGameData.Empty;
      this.Weight = gameDataManager.GetGameDataObject(this.WeightID) as TopicWeightGameData;
      if (Weight == null)
        this.Weight = TopicWeightGameData.Empty;
    }

    protected override void InitEmptyComponent()
    {
      this.Topic = TopicGameData.Empty;
      this.Weight = TopicWeightGameData.Empty;
    }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          if (propertyName.Equals("TopicID"))
            this.TopicID = new Guid(jsonReader.ReadAsString());
          else if (propertyName.Equals("Axis"))
            this.Axis = (Axis) Enum.Parse(typeof (Axis), jsonReader.ReadAsString());
          else if (propertyName.Equals("WeightID"))
            this.WeightID = new Guid(jsonReader.ReadAsString());
          else if (propertyName.Equals("Conditional"))
            this.Conditional = GameDataObject.ParseConditional(jsonReader);
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }

    /// <summary>
    /// Returns the expression's result, or true when evaluation throws a ScriptException, so a
    /// failing condition lets the topic pass rather than hiding it. The owner is used only for its
    /// DebugName in the warning.
    /// </summary>
    public bool EvaluateConditional(GameDataObject owner)
    {
      try
      {
        return ScriptManager.EvaluateExpression(this.Conditional, ExceptionMode.Rethrow);
      }
      catch (Onyx.ScriptException ex)
      {
        // The warning names the owner, then the inner exception is logged, both to the Design
        // department with the same 10f argument; exceptions other than ScriptException are not
        // caught.
        UIDebug.LogOnScreenWarning("Failed to execute conditionals on '" + owner.DebugName + "' Topics. See the following exception.", null, UIDebug.Department.Design, 10f);
        UIDebug.LogOnScreenException(ex.InnerException, null, UIDebug.Department.Design, 10f);
      }
      return true;
    }
  }
}
