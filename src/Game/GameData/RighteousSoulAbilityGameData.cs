/*
 * Describes the Righteous Soul ability from the abilities bundle. It extends
 * GenericAbilityGameData with a RighteousSoulAbilityComponent, whose values are the resisted
 * keywords, the resisted status effects, a defense adjustment and a duration adjustment.
 * AssignComponentLinks attaches that component, or its Empty instance if the record has none.
 * GetAdditionalEffects first lets the base ability write its effects, then builds one combined
 * list of resisted names and adds a single text line that pairs the list with both adjustments.
 * The reference class resolves lazily by ID, falls back to Empty, and converts implicitly to the
 * data object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Game.GameData;
using UnityEngine;

namespace Game.GameData
{
    public class RighteousSoulAbilityGameData : GenericAbilityGameData
    {
        new public const string DataTypeID = "2fe8900f-d177-4988-95ae-c2b94c52f8c7";
        new public const string BundleName = "abilities";

        /// <summary>
        /// Lazily created placeholder, shared by Empty and by every unresolved reference of this
        /// type.
        /// </summary>
        static RighteousSoulAbilityGameData s_empty;

        // Accessors
        public RighteousSoulAbilityComponent RighteousSoulAbilityComponent { get; private set; }

        // Properties
        public List<KeywordGameData> ResistedKeywords { get { return RighteousSoulAbilityComponent.ResistedKeywords; } }
        /// <summary>
        /// All four forwarders need AssignComponentLinks to have run, because the component
        /// property starts out null.
        /// </summary>
        public List<StatusEffectGameData> ResistedStatusEffects { get { return RighteousSoulAbilityComponent.ResistedStatusEffects; } }
        public int ResistedDefenseAdjustment { get { return RighteousSoulAbilityComponent.ResistedDefenseAdjustment; } }
        public float ResistedDurationAdjustment { get { return RighteousSoulAbilityComponent.ResistedDurationAdjustment; } }

        static public RighteousSoulAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new RighteousSoulAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public RighteousSoulAbilityGameData()
        {
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            RighteousSoulAbilityComponent = GetComponent(typeof(RighteousSoulAbilityComponent)) as RighteousSoulAbilityComponent;
            if (RighteousSoulAbilityComponent == null)
            {
                // Fallback so the forwarders and GetAdditionalEffects read from a placeholder
                // instead of null.
                RighteousSoulAbilityComponent = RighteousSoulAbilityComponent.Empty;
            }
        }

        override public void GetAdditionalEffects(StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
        {
            // The base effects are written first, so this ability's line is added after them.
            base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);

            string statuses = TextUtils.FuncJoin<StatusEffectGameData>((StatusEffectGameData a) => { return "TODO:NAME";}, ResistedStatusEffects, GuiStringTable.Comma());
            // Keyword names come from IDisplayNameUtilities.GetName and are joined with the
            // string-table comma.
            string keywords = TextUtils.FuncJoin<KeywordGameData>(IDisplayNameUtilities.GetName, ResistedKeywords, GuiStringTable.Comma());

            // If both lists have text, they become statuses, comma, keywords. If only keywords has
            // text, it is used alone. If keywords is empty, statuses stays as it is. For example,
            // statuses "A" and keywords "" gives "A".
            if (!string.IsNullOrEmpty(statuses))
            {
                if (!string.IsNullOrEmpty(keywords))
                {
                    statuses += GuiStringTable.Comma() + keywords;
                }
            }
            else statuses = keywords;

            // Both formatted entries take the same combined list. The first pairs it with
            // ResistedDefenseAdjustment passed through TextUtils.NumberBonus. The second pairs it
            // with ResistedDurationAdjustment passed through GuiStringTable.CombatTime. The two
            // entries are joined by the comma.
            string text = GuiStringTable.Format(1221, TextUtils.NumberBonus(this.ResistedDefenseAdjustment), statuses) + GuiStringTable.Comma() + GuiStringTable.Format(1690, GuiStringTable.CombatTime(this.ResistedDurationAdjustment), statuses);
            // The finished text is filed under the self-target's label as a StringEffect that
            // carries this ability's Attack.
            StatBlockUtils.AddStringEffect(GetSelfTarget().GetText(), new StringEffect(text, Attack), stringEffects);
        }
    }

    [Serializable]
    public class RighteousSoulAbilityGameDataReference : Onyx.GameDataReference
    {
        /// <summary>
        /// Parsed once when the class is first used; GetDataTypes returns this same array every
        /// call.
        /// </summary>
        static Guid[] s_dataTypeIDs = new Guid[1]{Guid.Parse(RighteousSoulAbilityGameData.DataTypeID)};

        private RighteousSoulAbilityGameData m_data;

        public RighteousSoulAbilityGameData Data { get { if (m_data != null) { return m_data; } AssignReference(); return m_data; } }

        public RighteousSoulAbilityGameDataReference() : base()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        override protected Onyx.GameDataObject GetGameDataObject()
        {
            return Data;
        }

		/// <summary>
		/// Lets a reference stand wherever the data object is expected; going through Data means
		/// the conversion triggers resolution and gives Empty for an unknown ID.
		/// </summary>
		public static implicit operator RighteousSoulAbilityGameData(RighteousSoulAbilityGameDataReference reference)
		{
			return reference.Data;
		}

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as RighteousSoulAbilityGameData;
            if (m_data == null)
            {
                m_data = RighteousSoulAbilityGameData.Empty;
                // Clears the ID only in play mode, and m_data keeps Empty, so later reads do not
                // retry the lookup.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }

        // Accessors
        public GenericAbilityComponent GenericAbilityComponent { get { if (m_data != null) { return m_data.GenericAbilityComponent; } AssignReference(); return m_data.GenericAbilityComponent; } }
        /// <summary>
        /// Like the other two accessors, this resolves first if m_data is still null, then reads
        /// the component from the cached object; GenericAbilityComponent and
        /// ProgressionUnlockableComponent are members the data object inherits.
        /// </summary>
        public RighteousSoulAbilityComponent RighteousSoulAbilityComponent { get { if (m_data != null) { return m_data.RighteousSoulAbilityComponent; } AssignReference(); return m_data.RighteousSoulAbilityComponent; } }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent { get { if (m_data != null) { return m_data.ProgressionUnlockableComponent; } AssignReference(); return m_data.ProgressionUnlockableComponent; } }

        // Properties
        public List<KeywordGameData> ResistedKeywords { get { return RighteousSoulAbilityComponent.ResistedKeywords; } }
        public List<StatusEffectGameData> ResistedStatusEffects { get { return RighteousSoulAbilityComponent.ResistedStatusEffects; } }
        public int ResistedDefenseAdjustment { get { return RighteousSoulAbilityComponent.ResistedDefenseAdjustment; } }
        public float ResistedDurationAdjustment { get { return RighteousSoulAbilityComponent.ResistedDurationAdjustment; } }
    }
}
