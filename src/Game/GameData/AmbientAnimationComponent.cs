/*
 * Describes how an ambient animation plays: a controller name, an exit time, prop flags, a
 * weapon-hiding mode, a conversation setting and a stealth-detection flag. It also holds Guid
 * links to a prop set and a creature rig. Parse fills the values and the two Guids.
 * UpdateReferences then looks the Guids up in the data provider and replaces any missing or
 * wrong-typed result with that type's Empty object, so Props and ValidCreatureRig are not null
 * after it runs.
 */
using System;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AmbientAnimationComponent : GameDataComponent
    {
        private static AmbientAnimationComponent s_empty;
        public AmbientAnimationComponent() { }

        /// <summary>
        /// Shared instance built on first access. Its InitEmptyComponent sets both links to Empty,
        /// and every other property keeps its default, such as a null Controller.
        /// </summary>
        public static AmbientAnimationComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AmbientAnimationComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public string Controller { get; private set; }

        public float ExitTime { get; private set; }

        public bool ClearProps { get; private set; }

        public bool ShowPropsOnInstant { get; private set; }

        public PropInfoGameData Props{ get; private set; }
        public Guid PropsID{ get; private set; }

        public bool KithAnimation{ get; private set; }

        public CreatureRigTypeGameData ValidCreatureRig { get; private set; }
        public Guid ValidCreatureRigID { get; private set; }

        public WeaponHideType HideWeapons { get; private set; }

        public AmbientAnimationConversationSetting AnimationConversationSetting { get; private set; }

        public bool DisableStealthDetection { get; private set; }

        /// <summary>
        /// Must follow Parse, which stores only the IDs; an absent ID stays Guid.Empty and is still
        /// passed to the lookup.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            Props = gameDataManager.GetGameDataObject(PropsID) as PropInfoGameData;
            if (Props == null)
                Props = PropInfoGameData.Empty;
            ValidCreatureRig = gameDataManager.GetGameDataObject(ValidCreatureRigID) as CreatureRigTypeGameData;
            if ( ValidCreatureRig == null )
                ValidCreatureRig = CreatureRigTypeGameData.Empty;
        }

        protected override void InitEmptyComponent()
        {
            Props = PropInfoGameData.Empty;
            ValidCreatureRig = CreatureRigTypeGameData.Empty;
        }

        /// <summary>
        /// Each boolean is read as a string and passed to bool.Parse, which throws on anything
        /// other than a true or false word. Enum names must match a member exactly, and ExitTime is
        /// narrowed from decimal to float.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName == "Controller")
                        Controller = jsonReader.ReadAsString();
                    else if (propName == "ExitTime")
                        ExitTime = (float) jsonReader.ReadAsDecimal().Value;
                    else if (propName == "ClearProps")
                        ClearProps = bool.Parse(jsonReader.ReadAsString());
                    else if (propName == "ShowPropsOnInstant")
                        ShowPropsOnInstant = bool.Parse(jsonReader.ReadAsString());
                    else if (propName == "PropsID")
                        PropsID = new Guid(jsonReader.ReadAsString());
                    else if (propName == "KithAnimation")
                        KithAnimation = bool.Parse(jsonReader.ReadAsString());
                    else if (propName == "ValidCreatureRigID")
                        ValidCreatureRigID = new Guid(jsonReader.ReadAsString());
                    else if (propName == "HideWeapons")
                        HideWeapons = (WeaponHideType)Enum.Parse(typeof(WeaponHideType), jsonReader.ReadAsString());
                    else if (propName == "AnimationConversationSetting")
                        AnimationConversationSetting = (AmbientAnimationConversationSetting)Enum.Parse(typeof(AmbientAnimationConversationSetting), jsonReader.ReadAsString());
                    else if (propName == "DisableStealthDetection")
                        DisableStealthDetection = bool.Parse( jsonReader.ReadAsString() );
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
