/*
 * Stores one configured AI action: what to use (an ability, an ability package or a consumable),
 * how to pick a target (filter and preference), how the character may move toward it, and a
 * cooldown. The values live in a private PersistentData object, and the public properties read and
 * write it directly. Each Set method replaces the whole "what to use" choice, clearing the other
 * references, and then calls ValidateTargetingData so the filter and preference stay ones that
 * CustomAIBehaviorManager supports for that choice. Save and SaveJson write the fields in a fixed
 * order. Load picks a reader by version number and turns each stored Guid back into a game data
 * object.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Game {


	[System.Serializable]
    public class AIActionSet : Onyx.IPersistentData, Onyx.IPersistentDataJson {
        /// <summary>
        /// Identifier returned by GetTypeID for this type.
        /// </summary>
        public static readonly Guid TypeID = new Guid("ea04c7a8-1374-4361-a864-980077aaf7c8");
        /// <summary>
        /// Version number returned by GetSaveVersion. It matches the layout Save writes, which only
        /// LoadVersion3 reads, so changing Save's field order needs a new version and a matching
        /// loader.
        /// </summary>
        public const int SaveVersion = 3;
        /// <summary>
        /// Holds the version passed to the last Load call. It is not serialized.
        /// </summary>
        [System.NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Owner of this action. SetAbility and SetAbilityPackage call AddSupportedClassForAbility
        /// on it without a null check, so it must be assigned before either runs. The parameterless
        /// constructor leaves it unset until SetParentBehavior, InitDefault or Duplicate assigns
        /// it.
        /// </summary>
        private CustomAIBehavior m_parentBehavior;

        /// <summary>
        /// Hidden from the Unity inspector. Its own fields are marked NonSerialized, so they
        /// persist only through Save and Load.
        /// </summary>
        [HideInInspector]
		private PersistentData m_persistentAIActionSet = new PersistentData();

        /// <summary>
        /// Leaves every field at its PersistentData default and the parent unset. Load and
        /// Duplicate use this path, and Load fills the fields afterwards.
        /// </summary>
        public AIActionSet() {
        }

        public AIActionSet(CustomAIBehavior parentBehavior, GameData.CustomAIActionSet actionSet, GameData.AllowedMovementToTargetType movementType, float cooldown) {
            // Must be assigned first, because SetAbility and SetAbilityPackage below call into the
            // parent.
            m_parentBehavior = parentBehavior;

            ActionType = GameData.CustomAIActionType.UseAbility;
            // A non-empty ability package takes precedence over the plain ability. Either setter
            // runs ValidateTargetingData, but the filter and preference copied afterwards
            // overwrite what it chose, so those two values are not rechecked here.
            if (!Onyx.DataObject.IsNullOrEmpty(actionSet.AbilityPackage)) {
                SetAbilityPackage(actionSet.AbilityPackage);
            } else {
                SetAbility(actionSet.Ability);
            }

            TargetingFilter = actionSet.TargetingFilter;
            TargetingPreference = actionSet.TargetingPreference;
            AllowedMovementToTarget = movementType;
            Cooldown = cooldown;
        }

        public void SetParentBehavior(CustomAIBehavior parentBehavior) {
            m_parentBehavior = parentBehavior;
        }

        /// <summary>
        /// Resets the action to a usable default: ability use with no ability, the first targeting
        /// preference ResourceManager knows of, movement into range and no cooldown.
        /// </summary>
        public void InitDefault(CustomAIBehavior parentBehavior) {
            m_parentBehavior = parentBehavior;
            ActionType = GameData.CustomAIActionType.UseAbility;
            // With a null ability, SetAbility passes null to GetAbilityPackage and to
            // AddSupportedClassForAbility. If no package comes back, ValidateTargetingData falls
            // through to the filters allowed for the UseAbility action type.
            SetAbility(null);
            
            // Set after SetAbility because ValidateTargetingData may have picked another
            // preference. This preference is not checked against the current filter.
            TargetingPreference = ResourceManager.GetFirstGameDataObject<GameData.AITargetingPreferenceGameData>();

            AllowedMovementToTarget = GameData.AllowedMovementToTargetType.MoveWithinRange;
            Cooldown = 0.0f;
        }

        /// <summary>
        /// If CustomAIBehaviorManager maps this ability to a package, the package form is stored
        /// instead. AbilityReference then ends up null and AbilityPackageReference holds the
        /// package.
        /// </summary>
        public void SetAbility(GameData.GenericAbilityGameData ability) {
            GameData.CustomAIAbilityPackageGameData abilityPackage = CustomAIBehaviorManager.GetAbilityPackage(ability);
            if (abilityPackage != null) {
                SetAbilityPackage(abilityPackage);
                return;
            }

            ActionType = GameData.CustomAIActionType.UseAbility;
            AbilityReference = ability;
            // Only one of the ability, package and consumable references is kept. The others are
            // set to null, not to their Empty objects.
            AbilityPackageReference = null ;
            ConsumableReference = null;
            m_parentBehavior.AddSupportedClassForAbility(ability);
            ValidateTargetingData();
        }

        /// <summary>
        /// The package's base ability is registered with the parent, so abilityPackage must not be
        /// null.
        /// </summary>
        public void SetAbilityPackage(GameData.CustomAIAbilityPackageGameData abilityPackage) {
            ActionType = GameData.CustomAIActionType.UseAbility;
            AbilityReference = null;
            AbilityPackageReference = abilityPackage;
            ConsumableReference = null;
            m_parentBehavior.AddSupportedClassForAbility(abilityPackage.BaseAbilityReference);
            ValidateTargetingData();
        }

        /// <summary>
        /// Switches the action to item use. The parent is not notified, unlike the two ability
        /// setters.
        /// </summary>
        public void SetConsumable(GameData.ConsumableGameData consumable) {
            ActionType = GameData.CustomAIActionType.UseItem;
            AbilityReference = null;
            AbilityPackageReference = null;
            ConsumableReference = consumable;
            ValidateTargetingData();
        }

        /// <summary>
        /// Clears every reference, so ValidateTargetingData takes the filter list for the action
        /// type alone.
        /// </summary>
        public void SetActionType(GameData.CustomAIActionType actionType) {
            ActionType = actionType;
            AbilityReference = null;
            AbilityPackageReference = null;
            ConsumableReference = null;
            ValidateTargetingData();
        }

        /// <summary>
        /// Corrects TargetingFilter and TargetingPreference, in that order, because the supported
        /// preferences depend on the filter. The filter source is chosen in priority order: the
        /// base ability (from the package if present, else the plain ability), then the consumable,
        /// then the action type. For example, with no package, a null ability and a set consumable,
        /// the consumable's filters are used.
        /// </summary>
        public void ValidateTargetingData() {
            GameData.GenericAbilityGameData baseAbility = Onyx.DataObject.IsNullOrEmpty(AbilityPackageReference) ? AbilityReference : AbilityPackageReference.BaseAbilityReference;

            List<GameData.CustomAITargetingFilterGameData> supportedTargetFilters = null;
            if (baseAbility != null) {
                supportedTargetFilters = CustomAIBehaviorManager.GetSupportedTargetingFiltersForAbility(baseAbility);
            } else if (!Onyx.DataObject.IsNullOrEmpty(ConsumableReference)) {
                supportedTargetFilters = CustomAIBehaviorManager.GetSupportedTargetingFiltersForConsumable(ConsumableReference);
            } else {
                supportedTargetFilters = CustomAIBehaviorManager.GetSupportedTargetFiltersForAction(ActionType);
            }

            // The current one is not supported, set it to a supported one
            if (!supportedTargetFilters.Contains(TargetingFilter)) {
                TargetingFilter = supportedTargetFilters[0];
            }

            List<GameData.AITargetingPreferenceGameData> supportedTargetPreferences = CustomAIBehaviorManager.GetSupportedTargetingPreferencesForTargetingType(TargetingFilter);
            if (!supportedTargetPreferences.Contains(TargetingPreference)) {
                TargetingPreference = supportedTargetPreferences[0];
            }
        }

        /// <summary>
        /// Returns true only for UseAbility actions whose ability instance the owner has and
        /// reports Ready. UseItem actions always return false here, and so does a missing instance.
        /// </summary>
        public bool CanRunAction(CharacterStats owner) {
            if (ActionType == GameData.CustomAIActionType.UseAbility) {
                GenericAbility ability = owner.FindAbilityInstance(Onyx.DataObject.IsNullOrEmpty(AbilityPackageReference) ? AbilityReference : AbilityPackageReference.BaseAbilityReference);
                if (ability != null) {
                    return ability.GetWhyNotReadyDecisionTree() == GenericAbilityContext.ReadyDecisionTreeCode.Ready;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the stored fields into a new action owned by newParentBehavior. The game data
        /// objects are shared, not cloned. ValidateTargetingData and AddSupportedClassForAbility
        /// are not called, so the copy keeps the same filter and preference as the source.
        /// </summary>
        public AIActionSet Duplicate(CustomAIBehavior newParentBehavior) {
            AIActionSet ret = new AIActionSet();
            ret.AbilityReference = AbilityReference;
            ret.AbilityPackageReference = AbilityPackageReference;
            ret.ConsumableReference = ConsumableReference;
            ret.ActionType = ActionType;
            ret.AllowedMovementToTarget = AllowedMovementToTarget;
            ret.Cooldown = Cooldown;
            ret.TargetingFilter = TargetingFilter;
            ret.TargetingPreference = TargetingPreference;
            // Set directly on the field, because the parent is the only link the copy should not
            // share with the source.
            ret.m_parentBehavior = newParentBehavior;
            return ret;
        }

        public virtual Guid GetTypeID() {
            return TypeID;
        }

        #region Persistent Data Properties

        public GameData.CustomAIActionType ActionType {
            get { return m_persistentAIActionSet.ActionType; }
            set { m_persistentAIActionSet.ActionType = value; }
        }

        public GameData.CustomAIAbilityPackageGameData AbilityPackageReference {
            get { return m_persistentAIActionSet.AbilityPackageReference; }
            set { m_persistentAIActionSet.AbilityPackageReference = value; }
        }

        public GameData.GenericAbilityGameData AbilityReference {
            get { return m_persistentAIActionSet.AbilityReference; }
            set { m_persistentAIActionSet.AbilityReference = value; }
        }

        public GameData.ConsumableGameData ConsumableReference {
            get { return m_persistentAIActionSet.ConsumableReference; }
            set { m_persistentAIActionSet.ConsumableReference = value; }
        }

        public GameData.CustomAITargetingFilterGameData TargetingFilter {
            get { return m_persistentAIActionSet.TargetingFilter; }
            set { m_persistentAIActionSet.TargetingFilter = value; }
        }

        public GameData.AITargetingPreferenceGameData TargetingPreference {
            get { return m_persistentAIActionSet.TargetingPreference; }
            set { m_persistentAIActionSet.TargetingPreference = value; }
        }

        public GameData.AllowedMovementToTargetType AllowedMovementToTarget {
            get { return m_persistentAIActionSet.AllowedMovementToTarget; }
            set { m_persistentAIActionSet.AllowedMovementToTarget = value; }
        }

        public float Cooldown {
            get { return m_persistentAIActionSet.Cooldown; }
            set { m_persistentAIActionSet.Cooldown = value; }
        }

		#endregion

		#region Save / Load

		/// <summary>
		/// No work is done before saving.
		/// </summary>
		public virtual void PreSave() {
		}

        /// <summary>
        /// No work is done after loading.
        /// </summary>
        public virtual void PostLoad() {
        }

        public virtual bool ShouldSave() {
            // The root item always gets saved
            return true;
        }

        public virtual int GetSaveVersion() {
            return SaveVersion;
        }

        /// <summary>
        /// Layout: action type, then five Guids (package, ability, consumable, filter, preference),
        /// then movement type, then cooldown. A null reference is written as Guid.Empty, so a
        /// missing object keeps its slot and the later fields stay aligned. An Empty object is not
        /// null and is written with its own ID.
        /// </summary>
        public virtual void Save(BinaryWriter writer) {
            Onyx.PersistentUtils.WriteEnum(writer, m_persistentAIActionSet.ActionType);

            if (m_persistentAIActionSet.AbilityPackageReference != null) {
                Onyx.PersistentUtils.WriteGuid(writer, m_persistentAIActionSet.AbilityPackageReference.ID);
            } else {
                Onyx.PersistentUtils.WriteGuid(writer, Guid.Empty);
            }

            if (m_persistentAIActionSet.AbilityReference != null) {
                Onyx.PersistentUtils.WriteGuid(writer, m_persistentAIActionSet.AbilityReference.ID);
            } else {
                Onyx.PersistentUtils.WriteGuid(writer, Guid.Empty);
            }

            if (m_persistentAIActionSet.ConsumableReference != null) {
                Onyx.PersistentUtils.WriteGuid(writer, m_persistentAIActionSet.ConsumableReference.ID);
            } else {
                Onyx.PersistentUtils.WriteGuid(writer, Guid.Empty);
            }

            if (m_persistentAIActionSet.TargetingFilter != null) {
                Onyx.PersistentUtils.WriteGuid(writer, m_persistentAIActionSet.TargetingFilter.ID);
            } else {
                Onyx.PersistentUtils.WriteGuid(writer, Guid.Empty);
            }

            if (m_persistentAIActionSet.TargetingPreference != null) {
                Onyx.PersistentUtils.WriteGuid(writer, m_persistentAIActionSet.TargetingPreference.ID);
            } else {
                Onyx.PersistentUtils.WriteGuid(writer, Guid.Empty);
            }

            Onyx.PersistentUtils.WriteEnum(writer, m_persistentAIActionSet.AllowedMovementToTarget);
            Onyx.PersistentUtils.WriteFloat(writer, m_persistentAIActionSet.Cooldown);
        }

        /// <summary>
        /// Writes the same fields and order as Save, as named JSON values. A comma follows every
        /// value except the last one, Cooldown.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer) {
            Onyx.PersistentUtils.WriteJsonEnum(writer, "ActionType", m_persistentAIActionSet.ActionType);
            Onyx.PersistentUtils.WriteJsonComma(writer);

            if (m_persistentAIActionSet.AbilityPackageReference != null) {
                Onyx.PersistentUtils.WriteJsonGuid(writer, "AbilityPackageReference", m_persistentAIActionSet.AbilityPackageReference.ID);
            } else {
                Onyx.PersistentUtils.WriteJsonGuid(writer, "AbilityPackageReference", Guid.Empty);
            }
            Onyx.PersistentUtils.WriteJsonComma(writer);

            if (m_persistentAIActionSet.AbilityReference != null) {
                Onyx.PersistentUtils.WriteJsonGuid(writer, "AbilityReference", m_persistentAIActionSet.AbilityReference.ID);
            } else {
                Onyx.PersistentUtils.WriteJsonGuid(writer, "AbilityReference", Guid.Empty);
            }
            Onyx.PersistentUtils.WriteJsonComma(writer);

            if (m_persistentAIActionSet.ConsumableReference != null) {
                Onyx.PersistentUtils.WriteJsonGuid(writer, "ConsumableReference", m_persistentAIActionSet.ConsumableReference.ID);
            } else {
                Onyx.PersistentUtils.WriteJsonGuid(writer, "ConsumableReference", Guid.Empty);
            }
            Onyx.PersistentUtils.WriteJsonComma(writer);

            if (m_persistentAIActionSet.TargetingFilter != null) {
                Onyx.PersistentUtils.WriteJsonGuid(writer, "TargetingFilter", m_persistentAIActionSet.TargetingFilter.ID);
            } else {
                Onyx.PersistentUtils.WriteJsonGuid(writer, "TargetingFilter", Guid.Empty);
            }
            Onyx.PersistentUtils.WriteJsonComma(writer);

            if (m_persistentAIActionSet.TargetingPreference != null) {
                Onyx.PersistentUtils.WriteJsonGuid(writer, "TargetingPreference", m_persistentAIActionSet.TargetingPreference.ID);
            } else {
                Onyx.PersistentUtils.WriteJsonGuid(writer, "TargetingPreference", Guid.Empty);
            }
            Onyx.PersistentUtils.WriteJsonComma(writer);

            Onyx.PersistentUtils.WriteJsonEnum(writer, "AllowedMovementToTarget", m_persistentAIActionSet.AllowedMovementToTarget);
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonFloat(writer, "Cooldown", m_persistentAIActionSet.Cooldown);
        }

        /// <summary>
        /// Registers the object with SaveLoadManager before reading, then reads the layout for the
        /// given version. Any version other than 1, 2 or 3 throws, including 0 or a version newer
        /// than SaveVersion.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version) {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion) {
                case 3:
                    LoadVersion3(reader);
                    break;
                case 2:
                    LoadVersion2(reader);
                    break;
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version.ToString() + " passed into AIActionSet.");
            }
        }

        /// <summary>
        /// Registers the object as version 1 and reads nothing from jsonReader, so every field
        /// keeps its current value.
        /// </summary>
        public virtual void LoadJson(JsonTextReader jsonReader) {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Reads the layout Save writes. Each Guid is looked up in ResourceManager and cast with
        /// "as". An unknown ID, Guid.Empty or an object of another type gives null, which is
        /// replaced by that type's Empty object so later code sees a non-null value.
        /// </summary>
        private void LoadVersion3(BinaryReader reader) {
            m_persistentAIActionSet.ActionType = (GameData.CustomAIActionType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.CustomAIActionType));

            m_persistentAIActionSet.AbilityPackageReference = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.CustomAIAbilityPackageGameData;
            if (m_persistentAIActionSet.AbilityPackageReference == null) {
                m_persistentAIActionSet.AbilityPackageReference = GameData.CustomAIAbilityPackageGameData.Empty;
            }

            m_persistentAIActionSet.AbilityReference = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.GenericAbilityGameData;
            if (m_persistentAIActionSet.AbilityReference == null) {
				m_persistentAIActionSet.AbilityReference = GameData.GenericAbilityGameData.Empty;
			}

            m_persistentAIActionSet.ConsumableReference = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.ConsumableGameData;
            if (m_persistentAIActionSet.ConsumableReference == null) {
                m_persistentAIActionSet.ConsumableReference = GameData.ConsumableGameData.Empty;
            }

            m_persistentAIActionSet.TargetingFilter = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.CustomAITargetingFilterGameData;
            if (m_persistentAIActionSet.TargetingFilter == null) {
                m_persistentAIActionSet.TargetingFilter = GameData.CustomAITargetingFilterGameData.Empty;
            }

            m_persistentAIActionSet.TargetingPreference = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.AITargetingPreferenceGameData;
            if (m_persistentAIActionSet.TargetingPreference == null) {
                m_persistentAIActionSet.TargetingPreference = GameData.AITargetingPreferenceGameData.Empty;
            }

            m_persistentAIActionSet.AllowedMovementToTarget = (GameData.AllowedMovementToTargetType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.AllowedMovementToTargetType));
            m_persistentAIActionSet.Cooldown = Onyx.PersistentUtils.ReadFloat(reader);
        }

        /// <summary>
        /// Reads the same layout as version 3 without the consumable Guid. ConsumableReference is
        /// not read and keeps its current value, which on a newly constructed object is the Empty
        /// default.
        /// </summary>
        private void LoadVersion2(BinaryReader reader) {
            m_persistentAIActionSet.ActionType = (GameData.CustomAIActionType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.CustomAIActionType));

            m_persistentAIActionSet.AbilityPackageReference = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.CustomAIAbilityPackageGameData;
            if (m_persistentAIActionSet.AbilityPackageReference == null) {
                m_persistentAIActionSet.AbilityPackageReference = GameData.CustomAIAbilityPackageGameData.Empty;
            }

            m_persistentAIActionSet.AbilityReference = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.GenericAbilityGameData;
            if (m_persistentAIActionSet.AbilityReference == null) {
                m_persistentAIActionSet.AbilityReference = GameData.GenericAbilityGameData.Empty;
            }

            m_persistentAIActionSet.TargetingFilter = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.CustomAITargetingFilterGameData;
            if (m_persistentAIActionSet.TargetingFilter == null) {
                m_persistentAIActionSet.TargetingFilter = GameData.CustomAITargetingFilterGameData.Empty;
            }

            m_persistentAIActionSet.TargetingPreference = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.AITargetingPreferenceGameData;
            if (m_persistentAIActionSet.TargetingPreference == null) {
                m_persistentAIActionSet.TargetingPreference = GameData.AITargetingPreferenceGameData.Empty;
            }

            m_persistentAIActionSet.AllowedMovementToTarget = (GameData.AllowedMovementToTargetType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.AllowedMovementToTargetType));
            m_persistentAIActionSet.Cooldown = Onyx.PersistentUtils.ReadFloat(reader);
        }

        /// <summary>
        /// Reads the oldest layout, which has neither an ability package nor a consumable Guid.
        /// Those two fields keep their current values, the Empty defaults on a new object.
        /// </summary>
        private void LoadVersion1(BinaryReader reader) {
            m_persistentAIActionSet.ActionType = (GameData.CustomAIActionType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.CustomAIActionType));

            m_persistentAIActionSet.AbilityReference = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.GenericAbilityGameData;
            if (m_persistentAIActionSet.AbilityReference == null) {
                m_persistentAIActionSet.AbilityReference = GameData.GenericAbilityGameData.Empty;
            }

            m_persistentAIActionSet.TargetingFilter = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.CustomAITargetingFilterGameData;
            if (m_persistentAIActionSet.TargetingFilter == null) {
                m_persistentAIActionSet.TargetingFilter = GameData.CustomAITargetingFilterGameData.Empty;
            }

            m_persistentAIActionSet.TargetingPreference = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.AITargetingPreferenceGameData;
            if (m_persistentAIActionSet.TargetingPreference == null) {
                m_persistentAIActionSet.TargetingPreference = GameData.AITargetingPreferenceGameData.Empty;
            }

            m_persistentAIActionSet.AllowedMovementToTarget = (GameData.AllowedMovementToTargetType)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.AllowedMovementToTargetType));
            m_persistentAIActionSet.Cooldown = Onyx.PersistentUtils.ReadFloat(reader);
        }

		#endregion

		/// <summary>
		/// Plain container for the action's state. The property wrappers and the Save and Load
		/// methods all go through it. The reference fields start as Empty objects rather than null,
		/// while the Set methods of the outer class may later store null.
		/// </summary>
		[System.Serializable]
		private class PersistentData {
			[System.NonSerialized]
            public GameData.CustomAIActionType ActionType;

            [System.NonSerialized]
            public GameData.CustomAIAbilityPackageGameData AbilityPackageReference = GameData.CustomAIAbilityPackageGameData.Empty;

			[System.NonSerialized]
            public GameData.GenericAbilityGameData AbilityReference = GameData.GenericAbilityGameData.Empty;

            [System.NonSerialized]
            public GameData.ConsumableGameData ConsumableReference = GameData.ConsumableGameData.Empty;

			[System.NonSerialized]
            public GameData.CustomAITargetingFilterGameData TargetingFilter = GameData.CustomAITargetingFilterGameData.Empty;

			[System.NonSerialized]
			public GameData.AITargetingPreferenceGameData TargetingPreference = GameData.AITargetingPreferenceGameData.Empty;

			[System.NonSerialized]
			public GameData.AllowedMovementToTargetType AllowedMovementToTarget;

			[System.NonSerialized]
			public float Cooldown;
		}
	}
}
