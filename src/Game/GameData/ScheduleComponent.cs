using Newtonsoft.Json;
using Onyx;
using System;
using System.Linq;

namespace Game.GameData
{
  /// <summary>
  /// A game data component that describes when and where a non player character is
  /// in a zone at the current time.  Each zone has time slices instead of ending positions.
  /// This gives our level designers greater control over timing.
  /// </summary>
  public class ScheduleComponent : GameDataComponent
  {
    private static ScheduleComponent s_empty;

    /// <summary>
    /// Constructor
    /// </summary>
    public ScheduleComponent()
    {
    }

    /// <summary>
    /// Representation of an empty schedule (blank structure to prevent null pointer errors)
    /// </summary>
    public static ScheduleComponent Empty
    {
      get
      {
        if ( s_empty == null )
        {
          s_empty = new ScheduleComponent();
          s_empty.InitEmptyComponent();
        }
        return s_empty;
      }
    }

    /// <summary>
    /// The list of schedule slices, defines where this character is, and for how long
    /// </summary>
    public TimeSliceStructure[] TimeSlices { get; set; }

    // Public Methods (1) 

    /// <summary>
    /// Parses a schedule from a json file
    /// </summary>
    /// <param name="jsonReader">Json reader positioned at the start of the object</param>
    public override void Parse(JsonTextReader jsonReader)
    {
      while ( jsonReader.Read() )
      {
        if ( jsonReader.TokenType == JsonToken.PropertyName )
        {
          string name = jsonReader.Value as string;
          if ( name.Equals("TimeSlices") )
          {
            this.TimeSlices = ParseArray<TimeSliceStructure>(jsonReader);
          }
        }
        else if ( jsonReader.TokenType == JsonToken.EndObject )
        {
          return;
        }
      }
    }
  }
}
