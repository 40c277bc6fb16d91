/*
 * Records whether a named mesh is shown or hidden, with an animation event id and a
 * VisualStateEffectEvent, read from a flat JSON object by Parse. Each property is matched by name
 * on its own, so their order in the JSON does not matter.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    /// <example>
    /// Json File Example:
    /// {
    ///    "AnimEventID": -1,
    ///    "Event": "Normal",
    ///    "MeshName": "Weapon_Both_Sword5",
    ///    "Visible": true
    /// }
    /// </example>
    public class VisualStateMeshState : GameDataStructure
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public VisualStateMeshState()
        {
        }

        #region Parsable Member Variables

        /// <summary>
        /// Kept as the raw string from JSON; nothing here checks that such a mesh exists.
        /// </summary>
        public string MeshName { get; private set; }
        public bool Visible { get; private set; }
        public int AnimEventID { get; private set; }
        public VisualStateEffectEvent Event { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Parses the member content of the json reader into owned data members.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);
                    if (elementName.Equals("MeshName"))
                    {
                        MeshName = jsonReader.ReadAsString();
                    }
                    else if (elementName.Equals("Visible"))
                    {
                        // bool.Parse accepts any letter case and throws FormatException on other
                        // text.
                        Visible = bool.Parse (jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("AnimEventID"))
                    {
                        // .Value on the nullable ReadAsInt32 result throws when the JSON value is
                        // null; -1 in the sample is stored unchanged.
                        AnimEventID = jsonReader.ReadAsInt32().Value;
                    }
                    else if (elementName.Equals("Event"))
                    {
                        // The text must equal a VisualStateEffectEvent member name, "Normal" in
                        // the sample, or Enum.Parse throws ArgumentException.
                        Event = (VisualStateEffectEvent)Enum.Parse(typeof(VisualStateEffectEvent), jsonReader.ReadAsString());
                    }
                }
                else if (JsonToken.EndObject == jsonReader.TokenType)
                {
                    return;
                }
            }
        }
        #endregion
    }
}
