/*
 * Describes one visual state: its name, triggering event, conditions, allowed transitions, an
 * unload state, visual effects, animations and mesh visibility. Parse stores GUIDs for the name,
 * unload state, transitions and animations, and parses effects and meshes straight into nested
 * objects. UpdateReferences then swaps each GUID for the game data object it names, and uses that
 * type's Empty object when the lookup fails. InitEmptyComponent sets the same reference members,
 * so a blank instance has Empty names and empty lists.
 */
using System;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    /// <example>
    /// Json Format Example: 
    ///{
    ///    "$type": "Game.GameData.VisualState, Assembly-CSharp",
    ///    "Animations": [
    ///        null
    ///    ],
    ///    "AnimationsIDs": [
    ///        "e101c46e-a232-4dcd-8bef-e47147767344"
    ///    ],
    ///    "Event": "Normal",
    ///    "Instant": false,
    ///    "StateNameID": "f8eb8cc5-3a83-400b-9ccd-f5bd09d25688",
    ///    "TransitionsIDs": [
    ///        null
    ///    ],
    ///    "UnloadStateID": null, 
    ///    "VisualEffects": [
    ///        {
    ///            "$type": "Game.GameData.VisualStateVisualEffect, Game",
    ///            "AnimEventID": -1,
    ///            "AttachMode": "VEA_AXIS_Z",
    ///            "AttachPoint": "VEA_ROOT",
    ///            "Event": "Normal",
    ///            "Loop": false,
    ///            "MeshType": "None",
    ///            "VisualEffect": "Assets/environment/Definitions/comet impact.prefab"
    ///        }
    ///        ]
    /// } 
    /// </example>
    public class VisualState : GameDataStructure
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public VisualState()
        {
        }

        #region Parsable Member Variables

        public VisualStateNameGameData StateName { get; private set; }
        public Guid StateNameID { get; private set; }

        public OVSEvent Event { get; private set; }

        public ConditionalExpression Conditions { get; private set; }

        public bool Instant { get; private set; }
        /// <summary>
        /// Built only by UpdateReferences from TransitionsIDs; Parse reads no "Transitions"
        /// property.
        /// </summary>
        public List<VisualStateNameGameData> Transitions { get; private set; }
        public List<Guid> TransitionsIDs { get; private set; }

        public VisualStateNameGameData UnloadState { get; private set; }
        public Guid UnloadStateID { get; private set; }
        
        /// <summary>
        /// Set only by Parse; InitEmptyComponent does not touch it, so it stays null when the JSON
        /// has no "VisualEffects" property, and Meshes behaves the same way.
        /// </summary>
        public VisualStateVisualEffect[] VisualEffects { get; set; }

        /// <summary>
        /// Not read from JSON even though the sample contains "Animations"; UpdateReferences
        /// rebuilds it from AnimationsIDs.
        /// </summary>
        public List<VisualStateAnimationGameData> Animations { get; private set; }
        public List<Guid> AnimationsIDs { get; private set; }

        public VisualStateMeshState[] Meshes { get; set; }

        #endregion

        #region Methods

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            StateName = gameDataManager.GetGameDataObject(StateNameID) as VisualStateNameGameData;
            if (StateName == null)
            {
                StateName = VisualStateNameGameData.Empty;
            }

            UnloadState = gameDataManager.GetGameDataObject(UnloadStateID) as VisualStateNameGameData;
            if (UnloadState == null)
            {
                UnloadState = VisualStateNameGameData.Empty;
            }

            // A new list replaces any earlier one, so calling UpdateReferences again does not
            // append duplicates, and a null TransitionsIDs leaves the list empty.
            Transitions = new List<VisualStateNameGameData>();
            if (TransitionsIDs != null)
            {
                for (int iIndex = 0; iIndex < TransitionsIDs.Count; ++iIndex)
                {
                    // Each ID adds exactly one entry, with Empty for Guid.Empty or an unresolved
                    // ID, so indexes stay aligned with TransitionsIDs: IDs [A, Guid.Empty, C]
                    // where C is unknown give [stateA, Empty, Empty].
                    if (TransitionsIDs[iIndex] != Guid.Empty)
                    {
                        var transition = gameDataManager.GetGameDataObject(TransitionsIDs[iIndex]) as VisualStateNameGameData;
                        if (transition != null)
                        {
                            Transitions.Add(transition);
                        }
                        else
                        {
                            Transitions.Add(VisualStateNameGameData.Empty);
                        }
                    }
                    else
                    {
                        Transitions.Add(VisualStateNameGameData.Empty);
                    }
                }
            }

            // Same rebuild as Transitions, one entry per AnimationsIDs item, with
            // VisualStateAnimationGameData.Empty in place of a blank or unresolved ID.
            Animations = new List<VisualStateAnimationGameData>();
            if (AnimationsIDs != null)
            {
                for (int iIndex = 0; iIndex < AnimationsIDs.Count; ++iIndex)
                {
                    if (AnimationsIDs[iIndex] != Guid.Empty)
                    {
                        var animation = gameDataManager.GetGameDataObject(AnimationsIDs[iIndex]) as VisualStateAnimationGameData;
                        if (animation != null)
                        {
                            Animations.Add(animation);
                        }
                        else
                        {
                            Animations.Add(VisualStateAnimationGameData.Empty);
                        }
                    }
                    else
                    {
                        Animations.Add(VisualStateAnimationGameData.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the empty member data component.
        /// Typically this directly owns individual variables.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            // Conditions, VisualEffects and Meshes are not set here.
            StateName = VisualStateNameGameData.Empty;
            UnloadState = VisualStateNameGameData.Empty;
            Transitions = new List<VisualStateNameGameData>();
            Animations = new List<VisualStateAnimationGameData>();
        }

        /// <summary>
        /// Parses the content of the json reader into owned data members.
        /// After, it recursively calls data members Parse.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);
                    if (elementName.Equals("StateNameID"))
                    {
                        StateNameID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("Event"))
                    {
                        // The Event text must match an OVSEvent member name exactly, such as
                        // "Normal" in the sample, or Enum.Parse throws.
                        Event = (OVSEvent)Enum.Parse(typeof(OVSEvent), jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("Conditions"))
                    {
                        Conditions = ParseConditional(jsonReader);
                    }
                    else if (elementName.Equals("Instant"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws
                        // FormatException on other text or ArgumentNullException on a JSON null.
                        Instant = bool.Parse (jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("TransitionsIDs"))
                    {
                        // The inherited ParseGuidArray fills the ID list that UpdateReferences
                        // later walks.
                        TransitionsIDs = ParseGuidArray(jsonReader);
                    }
                    else if (elementName.Equals("UnloadStateID"))
                    {
                        // A JSON null, as in the sample, reads as a null string, so the ??
                        // substitutes the text of Guid.Empty and new Guid does not throw;
                        // StateNameID above has no such fallback.
                        UnloadStateID = new Guid(jsonReader.ReadAsString() ?? Guid.Empty.ToString());
                    }
                    else if (elementName.Equals("VisualEffects"))
                    {
                        // The inherited ParseArray turns each array element into its own
                        // VisualStateVisualEffect; Meshes below works the same way with
                        // VisualStateMeshState.
                        VisualEffects = ParseArray<VisualStateVisualEffect>(jsonReader);
                    }
                    else if (elementName.Equals("AnimationsIDs"))
                    {
                        AnimationsIDs = ParseGuidArray(jsonReader);
                    }
                    else if (elementName.Equals("Meshes"))
                    {
                        Meshes = ParseArray<VisualStateMeshState>(jsonReader);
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
