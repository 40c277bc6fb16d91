/*
 * Describes one effect attached to a visual state: the effect asset path, where and how it
 * attaches, the mesh type, looping, an animation event id and the triggering event. Parse reads
 * these from one flat JSON object, such as an element of the "VisualEffects" array that
 * VisualState parses. It converts enum names with Enum.Parse and the loop flag with bool.Parse.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using System;
using Onyx;

namespace Game.GameData
{
    /// <example>
    /// {
    ///    "$type": "Game.GameData.VisualStateVisualEffect, Game",
    ///    "AnimEventID": -1,
    ///    "AttachMode": "VEA_AXIS_Z",
    ///    "AttachPoint": "VEA_ROOT",
    ///    "Event": "Normal",
    ///    "Loop": false,
    ///    "MeshType": "None",
    ///    "VisualEffect": "Assets/environment/Definitions/comet impact.prefab"
    /// }
    /// </example>
    public class VisualStateVisualEffect : GameDataStructure
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public VisualStateVisualEffect()
        {
        }

        #region Parsable Member Variables
        /// <summary>
        /// Stored as the raw asset path string from JSON, such as the ".prefab" path in the sample;
        /// it is not loaded here.
        /// </summary>
        public String VisualEffect { get; private set; }
        public EffectAttachType AttachPoint { get; private set; }
        public EffectAttachMode AttachMode { get; private set; }
        public EffectMeshType MeshType { get; private set; }
        public bool Loop { get; private set; }
        public int AnimEventID { get; private set; }
        public VisualStateEffectEvent Event { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Parses the content of the json reader into owned data members.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            // Loops until this object's EndObject and returns there, leaving the reader on that
            // token for the caller.
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);
                    if (elementName.Equals("VisualEffect"))
                    {
                        VisualEffect = jsonReader.ReadAsString();
                    }
                    else if (elementName.Equals("AttachPoint"))
                    {
                        // Each enum value must be spelled exactly as a member name, for example
                        // "VEA_ROOT" for AttachPoint and "VEA_AXIS_Z" for AttachMode in the
                        // sample; an unknown or null value makes Enum.Parse throw here and for
                        // AttachMode and MeshType below.
                        AttachPoint = (EffectAttachType) Enum.Parse(typeof(EffectAttachType), jsonReader.ReadAsString ());
                    }
                    else if (elementName.Equals("AttachMode"))
                    {
                        AttachMode = (EffectAttachMode) Enum.Parse(typeof(EffectAttachMode), jsonReader.ReadAsString ());
                    }
                    else if (elementName.Equals("MeshType"))
                    {
                        MeshType = (EffectMeshType) Enum.Parse(typeof(EffectMeshType), jsonReader.ReadAsString ());
                    }
                    else if (elementName.Equals("Loop"))
                    {
                        // "false" in the sample parses to false; bool.Parse ignores letter case
                        // but throws FormatException on other text.
                        Loop = bool.Parse (jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("AnimEventID"))
                    {
                        // ReadAsInt32 yields a nullable int, so a JSON null throws
                        // InvalidOperationException at .Value.
                        AnimEventID = jsonReader.ReadAsInt32().Value;
                    }
                    else if (elementName.Equals("Event"))
                    {
                        // Uses the same VisualStateEffectEvent enum as VisualStateMeshState.Event.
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
