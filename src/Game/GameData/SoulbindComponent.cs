/*
 * Describes how something can be soulbound: whether unbinding is barred, which character classes
 * may bind it, a conditional expression for the bind, and an array of unlock stages. Parse stores
 * the classes only as GUIDs. UpdateReferences must run afterwards to turn them into
 * CharacterClassGameData objects and to let each stage resolve its own references.
 * GetBindableClassesString reads the resolved list, so UpdateReferences or InitEmptyComponent must
 * have filled it first.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections.Generic;


namespace Game.GameData
{
    public class SoulbindComponent : GameDataComponent
    {
        #region Singleton Empty Object
        private static SoulbindComponent s_empty;
        #endregion
        
        #region Constructors
        public SoulbindComponent()
            : base()
        {
        }
        #endregion Constructors
        
        
        #region Properties
        public static SoulbindComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SoulbindComponent();
                    s_empty.InitEmptyComponent();
                }
                
                return s_empty;
            }
        }

        public bool ProhibitUnbind
        {
            get;
            private set;
        }

        /// <summary>
        /// Built from BindableClassesIDs by UpdateReferences, with one entry per ID in the same
        /// order.
        /// </summary>
        public List<CharacterClassGameData> BindableClasses
        {
            get;
            private set;
        }

        /// <summary>
        /// Raw IDs from the JSON; null if the key was never read.
        /// </summary>
        public List<Guid> BindableClassesIDs
        {
            get;
            private set;
        }

        public ConditionalExpression BindConditions
        {
            get;
            private set;
        }
        
        public SoulbindStage[] UnlockStages
        {
            get;
            set;
        }

        #endregion
        
        #region Methods
        /// <summary>
        /// Must run after Parse, because it reads the IDs and stage data that Parse stored.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A missing UnlockStages key leaves the array null. It is replaced here with an empty
            // array, so the loop below and any later reader can count on a non-null value.
            if (UnlockStages == null)
            {
                UnlockStages = new SoulbindStage[0];
            }
            
            for (int i = 0; i < UnlockStages.Length; i++)
            {
                UnlockStages[i].UpdateReferences(gameDataManager);
            }

            // The list is rebuilt from scratch on each call, so calling this again does not add
            // duplicate entries.
            BindableClasses = new List<CharacterClassGameData>();
            if (BindableClassesIDs != null)
            {
                for (int i = 0; i < BindableClassesIDs.Count; i++)
                {
                    // An empty GUID, or an ID that does not resolve to CharacterClassGameData,
                    // adds CharacterClassGameData.Empty instead of being skipped. This keeps each
                    // list index equal to its ID index: IDs [A, empty, unknown] give [class A,
                    // Empty, Empty].
                    if (BindableClassesIDs[i] != Guid.Empty)
                    {
                        CharacterClassGameData classData = gameDataManager.GetGameDataObject(BindableClassesIDs[i]) as CharacterClassGameData;
                        if (classData != null)
                        {
                            BindableClasses.Add(classData);
                        }
                        else
                        {
                            BindableClasses.Add(CharacterClassGameData.Empty);
                        }
                    }
                    else
                    {
                        BindableClasses.Add(CharacterClassGameData.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the shared empty instance non-null stage and class collections; BindableClassesIDs
        /// and BindConditions stay unset.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            UnlockStages = new SoulbindStage[0];
            BindableClasses = new List<CharacterClassGameData>();
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    
                    if (propertyName.Equals("ProhibitUnbind"))
                    {
                        // The value is read as text and passed to bool.Parse. That accepts true or
                        // false in any letter case and throws FormatException on any other text.
                        ProhibitUnbind = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("BindableClassesIDs"))
                    {
                        BindableClassesIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (propertyName.Equals("BindConditions"))
                    {
                        BindConditions = GameDataObject.ParseConditional(jsonReader);
                    }
                    else if (propertyName.Equals("UnlockStages"))
                    {
                        UnlockStages = GameDataObject.ParseArray<SoulbindStage>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Joins the display name of each bindable class with the GUI comma string. Placeholder
        /// Empty entries are joined the same way as real classes.
        /// </summary>
        public string GetBindableClassesString()
        {
            return TextUtils.FuncJoin(cl => cl.GetDisplayName(), BindableClasses, GuiStringTable.Comma());
        }
        #endregion
    }
}
