/*
 * Defines a new-game bonus, all read from a NewGameBonusComponent: a display string value with
 * string lookups, a Cost, a list of challenges and achievements it disables, scripts to run, and
 * when to run them. The data object links that component after the base links and uses the
 * component's Empty when it is missing. The serializable reference resolves the object by ID on
 * first use and caches it. On failure it falls back to NewGameBonusGameData.Empty, clearing the ID
 * only during play.
 */
using System;
using System.Collections.Generic;
using Onyx;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class NewGameBonusGameData : GameDataObject
    {
        public const string DataTypeID = "645bf8d6-1783-4ece-b4d5-399ae1e0bd38";
        public const string BundleName = "global";

        private static NewGameBonusGameData s_empty;

        public static NewGameBonusGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new NewGameBonusGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public NewGameBonusComponent NewGameBonusComponent { get; private set; }

        public int DisplayString => NewGameBonusComponent.DisplayString;

        public string GetDisplayString() { return NewGameBonusComponent.GetDisplayString(); }
        public string GetDisplayString(Gender gender) { return NewGameBonusComponent.GetDisplayString(gender); }

        /// <summary>
        /// Forwarded as a plain int; this type neither checks its range nor compares it against any
        /// budget.
        /// </summary>
        public int Cost => NewGameBonusComponent.Cost;

        public List<ChallengeGameData> DisabledChallengesAndAchievements => NewGameBonusComponent.DisabledChallengesAndAchievements;

        /// <summary>
        /// ScriptsToRun and WhenToRunScripts are forwarded separately; nothing here runs the
        /// scripts or checks the activation method.
        /// </summary>
        public List<ScriptCall> ScriptsToRun => NewGameBonusComponent.ScriptsToRun;

        public NewGameBonusActivationMethod WhenToRunScripts => NewGameBonusComponent.WhenToRunScripts;

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            NewGameBonusComponent = GetComponent(typeof(NewGameBonusComponent)) as NewGameBonusComponent;
            // Without this fallback every forwarding getter would dereference null on an object
            // that lacks the component.
            if (NewGameBonusComponent == null)
                NewGameBonusComponent = NewGameBonusComponent.Empty;
        }
    }

    [Serializable]
    public class NewGameBonusGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(NewGameBonusGameData.DataTypeID) };

        private NewGameBonusGameData m_data;

        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override GameDataObject GetGameDataObject() { return Data; }

        public NewGameBonusGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                // Triggers the ID lookup on the first read only; after that m_data is non-null,
                // even on failure, because the fallback is Empty.
                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as NewGameBonusGameData;
            if (m_data == null)
            {
                m_data = NewGameBonusGameData.Empty;
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        /// <summary>
        /// Forwarded through Data, so reading this before any other member also performs the
        /// lookup.
        /// </summary>
        public NewGameBonusComponent NewGameBonusComponent => Data.NewGameBonusComponent;

        public int DisplayString => NewGameBonusComponent.DisplayString;

        public string GetDisplayString() { return NewGameBonusComponent.GetDisplayString(); }
        public string GetDisplayString(Gender gender) { return NewGameBonusComponent.GetDisplayString(gender); }

        public int Cost => NewGameBonusComponent.Cost;

        public List<ChallengeGameData> DisabledChallengesAndAchievements => NewGameBonusComponent.DisabledChallengesAndAchievements;

        public List<ScriptCall> ScriptsToRun => NewGameBonusComponent.ScriptsToRun;

        public NewGameBonusActivationMethod WhenToRunScripts => NewGameBonusComponent.WhenToRunScripts;
    }
}
