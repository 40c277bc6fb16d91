/*
 * Holds a party member's AI auto-attack preferences (enabled state, aggression type, per-rest
 * ability use, decision trees) and pushes them onto the owner's AIController through
 * ApplyDecisionTrees. The effective values are layered: a temporary override forces On with its
 * own type, tactical mode forces controllable party members to Off and Passive, and only then do
 * the stored settings apply. Persisted fields live in a nested PersistentData object. PreSave
 * turns the tree array into GUIDs, Load reads one of four binary layouts, and PostLoad rebuilds
 * the trees from those GUIDs through CustomAIBehaviorManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class AutoAttackSettings : IPersistentData, IPersistentDataJson
	{
		public AutoAttackSettings()
		{

		}

		/// <summary>
		/// Leaves the owner null, so ApplyDecisionTrees does nothing until
		/// InitializePartyMemberData attaches one.
		/// </summary>
		public AutoAttackSettings(AutoAttackState state)
		{
			m_enabledState = state;
		}

		public AutoAttackState EnabledState
		{
			get
			{
				// Precedence is override, then tactical mode, then the stored value. For example,
				// with no override, a controllable member in tactical mode reads Off even if On
				// was stored.
				if (m_overrideSettings)
				{
					return AutoAttackState.On;
				}
				if(PartyManager.IsControllablePartyMember(m_owner) && TacticalModeManager.IsTacticalModeEnabled)
				{
					return AutoAttackState.Off;
				}
				else
				{
					return m_enabledState;
				}
			}
			set
			{
				// Compares against the stored value, not the effective one the getter returns.
				// Only a real change reapplies the trees and raises OnEnabledStateChanged, and the
				// event carries the stored value.
				if (m_enabledState != value)
				{
					m_enabledState = value;
					ApplyDecisionTrees();
					OnEnabledStateChanged.Trigger(this, m_enabledState);
				}
			}
		}

		/// <summary>
		/// Flag that determines whether or not ai will use per rest abilities
		/// </summary>
		public bool UsePerRestAbilities
		{
			get
			{
				return m_usePerRestAbilities;
			}
			set
			{
				m_usePerRestAbilities = value;
			}
		}

		/// <summary>
		/// Top level decision trees for the ai controller
		/// </summary>
		public AIDecisionTreeData[] DecisionTrees
		{
			get
			{
				return m_decisionTrees;
			}
			set
			{
				// Reapplied at once so the controller gets the new array when the effective state
				// is On.
				m_decisionTrees = value;
				ApplyDecisionTrees();
			}
		}

		/// <summary>
		/// Auto attack type used by aggression check in decision tree evaluator
		/// </summary>
		public AutoAttackType AutoAttackType
		{
			get 
			{
				// Same precedence as EnabledState, with one more step: a stored state of Off also
				// reads as Passive.
				if (m_overrideSettings)
				{
					return m_autoAttackTypeOverride;
				}
				if (PartyManager.IsControllablePartyMember(m_owner) && TacticalModeManager.IsTacticalModeEnabled)
				{
					return AutoAttackType.Passive;
				}
				if(m_enabledState == AutoAttackState.Off)
				{
					return AutoAttackType.Passive;
				}
				return m_autoAttackType;
			}

			set
			{
				m_autoAttackType = value;
			}
		}

		/// <summary>
		/// Raw stored type with none of the layering in AutoAttackType; both setters write the same
		/// field.
		/// </summary>
		public AutoAttackType SettingsAutoAttackType
		{
			get
			{
				return m_autoAttackType;
			}

			set
			{
				m_autoAttackType = value;
			}
		}

		/// <summary>
		/// Used to determine if we need to generate default behaviors.
		/// We need to do this when we first use custom behavior, this
		/// way an existing analyzed team will respect their current settings.
		/// </summary>
		public void SetBehaviorsInitialized()
		{
			m_initializedDefaultCustomBehaviors = true;
		}

		/// <summary>
		/// Used to determine if we need to generate default behaviors.
		/// We need to do this when we first use custom behavior, this
		/// way an existing analyzed team will respect their current settings.
		/// </summary>
		public bool AreBehaviorsInitialized()
		{
			return m_initializedDefaultCustomBehaviors;
		}

		public void CycleEnabledState()
		{
			// Adds one to the integer value of the effective state and wraps modulo 3, so it
			// relies on the enum's three values being 0, 1 and 2. Because it starts from the
			// effective value, under an override it starts from On, and under tactical mode it
			// starts from Off.
			EnabledState = (AutoAttackState) ((int) (EnabledState + 1) % 3);
		}

		public static void CycleEnabledState(IEnumerable<GameObject> gameObjects)
		{
			// Only the first object with a PartyMember actually cycles; every later one is set to
			// that result, so a mixed selection ends up uniform. Objects without a PartyMember are
			// skipped, and an empty sequence changes nothing.
			AutoAttackState? state = null;

			foreach (GameObject go in gameObjects)
			{
				PartyMember member = ComponentUtils.GetComponent<PartyMember>(go);
				if (member != null)
				{
					if (!state.HasValue)
					{
						member.AutoAttackSettings.CycleEnabledState();
						state = member.AutoAttackSettings.EnabledState;
					}
					else
					{
						member.AutoAttackSettings.EnabledState = state.Value;
					}
				}
			}
		}

		/// <summary>
		/// Returns the shared effective state, or null if the members disagree or none has a
		/// PartyMember. For example, On, On, Off gives null at the third member.
		/// </summary>
		public static AutoAttackState? GetState(IEnumerable<CharacterStats> characters)
		{
			AutoAttackState? state = null;

			foreach (CharacterStats stats in characters)
			{
				PartyMember member = ComponentUtils.GetComponent<PartyMember>(stats);
				if (member != null)
				{
					if (!state.HasValue)
					{
						state = member.AutoAttackSettings.EnabledState;
					}
					else if (state.Value != member.AutoAttackSettings.EnabledState)
					{
						return null;
					}
				}
			}
			return state;
		}

		public AIDecisionTreeSelectionType DecisionTreeSelectionType
		{
			get
			{
				return m_decisionTreeSelectionType;
			}
			set
			{
				m_decisionTreeSelectionType = value;
			}
		}

		/// <summary>
		/// Perform any initialization steps for the party member data after it's loaded in
		/// </summary>
		public void InitializePartyMemberData(PartyMember owner)
		{
			// The owner must be set before ApplyDecisionTrees can reach its AIController.
			m_owner = owner;
			ApplyDecisionTrees();
		}

		/// <summary>
		/// From now on EnabledState reports On and AutoAttackType reports the given type. The
		/// controller's trees change only at the next ApplyDecisionTrees call.
		/// </summary>
		public void OverrideSettings(AutoAttackType autoAttackType)
		{
			m_overrideSettings = true;
			m_autoAttackTypeOverride = autoAttackType;
		}

		public void ClearOverrideSettings()
		{
			m_overrideSettings = false;
			// Reapplied so the controller falls back to the stored state straight away.
			ApplyDecisionTrees();
		}

		public void Copy(AutoAttackSettings autoAttackSettings)
		{
			// Goes through the setter, so a change reapplies trees and fires the event. It copies
			// the source's effective state, not its stored one. The two fields below are written
			// raw, and trees, selection type and the remaining flags are not copied.
			EnabledState = autoAttackSettings.EnabledState;
			m_usePerRestAbilities = autoAttackSettings.m_usePerRestAbilities;
			m_autoAttackType = autoAttackSettings.m_autoAttackType;
		}

		/// <summary>
		/// Recreate the decision trees from the behaviors in our ids
		/// </summary>
		public void RebuildDecisionTrees()
		{
			// Null slots are skipped, and each known behavior's GUID is swapped for its freshly
			// generated tree. At the first unknown GUID the loop stops: with an owner, default
			// custom AI is reapplied; without one, the whole array is dropped.
			for (int i = 0; m_decisionTrees != null && i < m_decisionTrees.Length; ++i)
			{
				if(m_decisionTrees[i] == null)
				{
					continue;
				}

				CustomAIBehavior behavior = CustomAIBehaviorManager.GetBehavior(m_decisionTrees[i].ID);
				if (behavior != null)
				{
					m_decisionTrees[i] = behavior.GeneratedDecisionTree;
				}
				else
				{
					// Uses Unity's object bool conversion, which is also false for a destroyed
					// component.
					if(m_owner)
					{
						CharacterProgression.ApplyDefaultCustomAI(m_owner.GetComponent<CharacterStats>(), true);
					}
					else
					{
						m_decisionTrees = null;
					}

					break;
				}
			}

			ApplyDecisionTrees();
		}

		public void ApplyDecisionTrees()
		{
			if (m_owner != null)
			{
				// Reads the effective state, so an override or tactical mode decides whether the
				// controller gets the trees or null.
				if (EnabledState == AutoAttackState.On)
				{
					m_owner.AIController.SetDecisionTrees(m_decisionTrees);
				}
				else
				{
					m_owner.AIController.SetDecisionTrees(null);
				}
			}
		}

		private PartyMember m_owner;
		private AIDecisionTreeData[] m_decisionTrees;
		private bool m_overrideSettings;
		/// <summary>
		/// Type reported while an override is active; OverrideSettings replaces it.
		/// </summary>
		private AutoAttackType m_autoAttackTypeOverride = AutoAttackType.Aggressive;

		public readonly OnyxEvent<AutoAttackSettings, AutoAttackState> OnEnabledStateChanged = new OnyxEvent<AutoAttackSettings, AutoAttackState>();

		#region Persistance

		/// <summary>
		/// Matches the layout read by LoadVersion4.
		/// </summary>
		public const int SaveVersion = 4;

		public virtual void PreSave()
		{
			// Must run before Save, since Save writes this GUID list and not the trees. One GUID
			// is added per array slot, in order.
			m_decisionTreeGuids.Clear();
			for (int i = 0; m_decisionTrees != null && i < m_decisionTrees.Length; ++i)
			{
				m_decisionTreeGuids.Add(m_decisionTrees[i].ID);
			}
		}

		/// <summary>
		/// Set by Load and read by PostLoad to upgrade older saves.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion = 0;

		public virtual void PostLoad()
		{
			// Saves before version 3 carried no enabled state, so it stays Off from Clear; an
			// enabled flag maps to On through the setter, which also reapplies trees and fires the
			// event.
			if (m_loadVersion < 3 && m_isEnabled)
			{
				EnabledState = AutoAttackState.On;
			}

			// Array.Resize creates the array if it is null. Existing slots are kept and new ones
			// start null; the loop then overwrites them in order, and after a break any later
			// slots keep whatever they held.
			Array.Resize(ref m_decisionTrees, m_decisionTreeGuids.Count);
			for (int i = 0; i < m_decisionTreeGuids.Count; ++i)
			{
				CustomAIBehavior behavior = CustomAIBehaviorManager.GetBehavior(m_decisionTreeGuids[i]);
				if (behavior != null)
				{
					m_decisionTrees[i] = behavior.GeneratedDecisionTree;
				}
				else
				{
					if(m_owner)
					{
						CharacterProgression.ApplyDefaultCustomAI(m_owner.GetComponent<CharacterStats>(), true);
					}
					else
					{
						m_decisionTrees = null;
					}

					break;
				}
			}
		}

		public static SpriteKey GetAbilityBarSprite(AutoAttackState state)
		{
			// Any state not listed falls back to the On icon.
			switch (state)
			{
			case AutoAttackState.AutoAttack:
				return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "ICO_ai_attack");
			case AutoAttackState.Off:
				return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "ICO_ai_none");
			case AutoAttackState.On:
			default:
				return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.ActionBar, "ICO_ai_on");
			}
		}

		public static int GetAbilityBarTooltip(AutoAttackState state)
		{
			// Any state not listed gives -1, unlike the sprite lookup, which falls back to On.
			switch (state)
			{
			case AutoAttackState.AutoAttack:
				return 4782;
			case AutoAttackState.Off:
				return 2373;
			case AutoAttackState.On:
				return 2372;
			default:
				return -1;
			}
		}

		/// <summary>
		/// Fixed identity returned by GetTypeID for the persistence system.
		/// </summary>
		public static readonly Guid TypeID = new Guid("12bd1c90-bdfd-45a4-ba93-9bfe6dd55580");
		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}
		/// <summary>
		/// Every field is NonSerialized, so it is written only by the explicit Save and SaveJson
		/// code.
		/// </summary>
		[Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public bool m_isEnabled = false;
			[NonSerialized]
			public AutoAttackState m_enabledState = AutoAttackState.Off;
			[NonSerialized]
			public bool m_initializedDefaultCustomBehaviors = false;
			[NonSerialized]
			public bool m_usePerRestAbilities = true;
			[NonSerialized]
			public AutoAttackType m_autoAttackType = AutoAttackType.Aggressive;
			[NonSerialized]
			public List<Guid> m_decisionTreeGuids = new List<Guid>();
			[NonSerialized]
			public AIDecisionTreeSelectionType m_decisionTreeSelectionType = AIDecisionTreeSelectionType.RandomOrder;
			[NonSerialized]
			public bool AttackAsDefaultAction = true;
			/// <summary>
			/// Restores the same defaults as the initializers, so fields an older layout does not
			/// contain keep these values after a load.
			/// </summary>
			public void Clear()
			{
				m_isEnabled = false;
				m_enabledState = AutoAttackState.Off;
				m_usePerRestAbilities = true;
				m_autoAttackType = AutoAttackType.Aggressive;
				m_decisionTreeGuids.Clear();
				m_decisionTreeSelectionType = AIDecisionTreeSelectionType.RandomOrder;
				m_initializedDefaultCustomBehaviors = false;
				AttackAsDefaultAction = true;
			}
		}
		/// <summary>
		/// Single store for all persisted state; the private properties below forward to it, so the
		/// rest of the class reads and writes through them.
		/// </summary>
		[HideInInspector]
		private PersistentData m_persistentAutoAttackSettings = new PersistentData();
		private bool m_isEnabled { get { return m_persistentAutoAttackSettings.m_isEnabled; } set { m_persistentAutoAttackSettings.m_isEnabled = value; } }
		private AutoAttackState m_enabledState { get { return m_persistentAutoAttackSettings.m_enabledState; } set { m_persistentAutoAttackSettings.m_enabledState = value; } }
		private bool m_usePerRestAbilities { get { return m_persistentAutoAttackSettings.m_usePerRestAbilities; } set { m_persistentAutoAttackSettings.m_usePerRestAbilities = value; } }
		private AutoAttackType m_autoAttackType { get { return m_persistentAutoAttackSettings.m_autoAttackType; } set { m_persistentAutoAttackSettings.m_autoAttackType = value; } }
		private List<Guid> m_decisionTreeGuids { get { return m_persistentAutoAttackSettings.m_decisionTreeGuids; } set { m_persistentAutoAttackSettings.m_decisionTreeGuids = value; } }
		private AIDecisionTreeSelectionType m_decisionTreeSelectionType { get { return m_persistentAutoAttackSettings.m_decisionTreeSelectionType; } set { m_persistentAutoAttackSettings.m_decisionTreeSelectionType = value; } }
		private bool m_initializedDefaultCustomBehaviors { get { return m_persistentAutoAttackSettings.m_initializedDefaultCustomBehaviors; } set { m_persistentAutoAttackSettings.m_initializedDefaultCustomBehaviors = value; } }
		/// <summary>
		/// Persisted like the private fields, but public; it is written last in the version 4
		/// layout.
		/// </summary>
		public bool AttackAsDefaultAction {
			get
			{
				return m_persistentAutoAttackSettings.AttackAsDefaultAction;
			}
			set
			{
				m_persistentAutoAttackSettings.AttackAsDefaultAction = value;
			}
		}
		/// <summary>
		/// Always saved, even when every value is at its default.
		/// </summary>
		public virtual bool ShouldSave()
		{
			return true;
		}

		/// <summary>
		/// Fixed order that LoadVersion4 reads back, with the GUID count written before the GUIDs
		/// themselves.
		/// </summary>
		public virtual void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteBool(writer, m_persistentAutoAttackSettings.m_isEnabled);
			PersistentUtils.WriteEnum(writer, m_persistentAutoAttackSettings.m_enabledState);
			PersistentUtils.WriteBool(writer, m_persistentAutoAttackSettings.m_usePerRestAbilities);
			PersistentUtils.WriteEnum(writer, m_persistentAutoAttackSettings.m_autoAttackType);
			PersistentUtils.WriteInt(writer, m_persistentAutoAttackSettings.m_decisionTreeGuids.Count);
			for (int i = 0; i < m_persistentAutoAttackSettings.m_decisionTreeGuids.Count; ++i)
			{
				PersistentUtils.WriteGuid(writer, m_persistentAutoAttackSettings.m_decisionTreeGuids[i]);
			}
			PersistentUtils.WriteEnum(writer, m_persistentAutoAttackSettings.m_decisionTreeSelectionType);
			PersistentUtils.WriteBool(writer, m_persistentAutoAttackSettings.m_initializedDefaultCustomBehaviors);
			PersistentUtils.WriteBool(writer, m_persistentAutoAttackSettings.AttackAsDefaultAction);
		}

		/// <summary>
		/// Same fields as the binary layout, as named members separated by commas; GUIDs are
		/// written as strings.
		/// </summary>
		public virtual void SaveJson(StringBuilder writer)
		{
			PersistentUtils.WriteJsonBool(writer, "m_isEnabled", m_persistentAutoAttackSettings.m_isEnabled);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonEnum(writer, "m_enabledState", m_persistentAutoAttackSettings.m_enabledState);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonBool(writer, "m_usePerRestAbilities", m_persistentAutoAttackSettings.m_usePerRestAbilities);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonEnum(writer, "m_autoAttackType", m_persistentAutoAttackSettings.m_autoAttackType);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonArrayBegin(writer, "m_decisionTreeGuids");

			for (int i = 0; i < m_persistentAutoAttackSettings.m_decisionTreeGuids.Count; ++i)
			{
				// A comma comes before every element except the first, so the array has no
				// trailing comma.
				if (i > 0) PersistentUtils.WriteJsonComma(writer);

				PersistentUtils.WriteJsonArrayValue(writer, m_persistentAutoAttackSettings.m_decisionTreeGuids[i].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonEnum(writer, "m_decisionTreeSelectionType", m_persistentAutoAttackSettings.m_decisionTreeSelectionType);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonBool(writer, "m_initializedDefaultCustomBehaviors", m_persistentAutoAttackSettings.m_initializedDefaultCustomBehaviors);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonBool(writer, "AttackAsDefaultAction", m_persistentAutoAttackSettings.AttackAsDefaultAction);
		}

		/// <summary>
		/// Reads exactly what Save writes, in the same order.
		/// </summary>
		private void LoadVersion4(BinaryReader reader)
		{
			m_persistentAutoAttackSettings.Clear();

			m_persistentAutoAttackSettings.m_isEnabled = PersistentUtils.ReadBool(reader);
			m_persistentAutoAttackSettings.m_enabledState = (AutoAttackState) PersistentUtils.ReadEnum(reader, typeof(AutoAttackState));
			m_persistentAutoAttackSettings.m_usePerRestAbilities = PersistentUtils.ReadBool(reader);
			m_persistentAutoAttackSettings.m_autoAttackType = (AutoAttackType)PersistentUtils.ReadEnum(reader, typeof(AutoAttackType));

			m_decisionTreeGuids.Clear();
			int count = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < count; ++i)
			{
				m_persistentAutoAttackSettings.m_decisionTreeGuids.Add(PersistentUtils.ReadGuid(reader));
			}

			m_persistentAutoAttackSettings.m_decisionTreeSelectionType = (AIDecisionTreeSelectionType) PersistentUtils.ReadEnum(reader, typeof(AIDecisionTreeSelectionType));
			m_persistentAutoAttackSettings.m_initializedDefaultCustomBehaviors = PersistentUtils.ReadBool(reader);
			m_persistentAutoAttackSettings.AttackAsDefaultAction = PersistentUtils.ReadBool(reader);
		}

		/// <summary>
		/// Version 3 lacks the trailing AttackAsDefaultAction, so it stays true from Clear.
		/// </summary>
		private void LoadVersion3(BinaryReader reader)
		{
			m_persistentAutoAttackSettings.Clear();

			m_persistentAutoAttackSettings.m_isEnabled = PersistentUtils.ReadBool(reader);
			m_persistentAutoAttackSettings.m_enabledState = (AutoAttackState) PersistentUtils.ReadEnum(reader, typeof(AutoAttackState));
			m_persistentAutoAttackSettings.m_usePerRestAbilities = PersistentUtils.ReadBool(reader);
			m_persistentAutoAttackSettings.m_autoAttackType = (AutoAttackType) PersistentUtils.ReadEnum(reader, typeof(AutoAttackType));

			m_decisionTreeGuids.Clear();
			int count = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < count; ++i)
			{
				m_persistentAutoAttackSettings.m_decisionTreeGuids.Add(PersistentUtils.ReadGuid(reader));
			}

			m_persistentAutoAttackSettings.m_decisionTreeSelectionType = (AIDecisionTreeSelectionType) PersistentUtils.ReadEnum(reader, typeof(AIDecisionTreeSelectionType));
			m_persistentAutoAttackSettings.m_initializedDefaultCustomBehaviors = PersistentUtils.ReadBool(reader);
		}

		/// <summary>
		/// Version 2 has no enabled state; PostLoad derives it from m_isEnabled.
		/// </summary>
		private void LoadVersion2(BinaryReader reader)
		{
			m_persistentAutoAttackSettings.Clear();

			m_persistentAutoAttackSettings.m_isEnabled = PersistentUtils.ReadBool(reader);
			m_persistentAutoAttackSettings.m_usePerRestAbilities = PersistentUtils.ReadBool(reader);
			m_persistentAutoAttackSettings.m_autoAttackType = (AutoAttackType)PersistentUtils.ReadEnum(reader, typeof(AutoAttackType));

			m_decisionTreeGuids.Clear();
			int count = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < count; ++i)
			{
				m_persistentAutoAttackSettings.m_decisionTreeGuids.Add(PersistentUtils.ReadGuid(reader));
			}

			m_persistentAutoAttackSettings.m_decisionTreeSelectionType = (AIDecisionTreeSelectionType)PersistentUtils.ReadEnum(reader, typeof(AIDecisionTreeSelectionType));
			m_persistentAutoAttackSettings.m_initializedDefaultCustomBehaviors = PersistentUtils.ReadBool(reader);
		}

		/// <summary>
		/// Version 1 also lacks the initialized flag, so it stays false from Clear.
		/// </summary>
		private void LoadVersion1(BinaryReader reader)
		{
			m_persistentAutoAttackSettings.Clear();

			m_persistentAutoAttackSettings.m_isEnabled = PersistentUtils.ReadBool(reader);
			m_persistentAutoAttackSettings.m_usePerRestAbilities = PersistentUtils.ReadBool(reader);
			m_persistentAutoAttackSettings.m_autoAttackType = (AutoAttackType) PersistentUtils.ReadEnum(reader, typeof(AutoAttackType));

			m_decisionTreeGuids.Clear();
			int count = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < count; ++i)
			{
				m_persistentAutoAttackSettings.m_decisionTreeGuids.Add(PersistentUtils.ReadGuid(reader));
			}

			m_persistentAutoAttackSettings.m_decisionTreeSelectionType = (AIDecisionTreeSelectionType) PersistentUtils.ReadEnum(reader, typeof(AIDecisionTreeSelectionType));
		}

		public virtual void Load(BinaryReader reader, int version)
		{
			// Stored before dispatch so PostLoad can see which layout was read.
			m_loadVersion = version;

			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			switch (m_loadVersion)
			{
				case 4:
					LoadVersion4(reader);
					break;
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
					// Any version outside 1 to 4 throws before anything is read.
					throw new Exception("Invalid version number " + version + " passed into AutoAttackSettings.");
			}
		}

		public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			// Reads nothing from the reader, so every field keeps its current value. It registers
			// as version 1 and leaves m_loadVersion unchanged.
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
		}

		/// <summary>
		/// One shared instance with the state On and no owner, so ApplyDecisionTrees on it does
		/// nothing.
		/// </summary>
		static public AutoAttackSettings NPCSettings = new AutoAttackSettings(AutoAttackState.On);

		#endregion 
	}
}
