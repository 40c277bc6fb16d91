/*
 * Describes a grimoire: whether NPCs fill it automatically, its magic school, its list of spells,
 * and equipment data taken from the owning object's EquippableComponent. Loading happens in steps:
 * Parse stores the school and spell GUIDs, UpdateReferences turns those GUIDs into game data
 * objects with Empty placeholders for anything unresolved, and UpdateRequiredComponents fetches
 * the sibling EquippableComponent. The equipment properties read through that component, so they
 * work only after UpdateRequiredComponents has run.
 */
using System;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;
 
namespace Game.GameData
{
    public class GrimoireComponent : GameDataComponent
    {
        private static GrimoireComponent s_empty;
        /// <summary>
        /// Assigned only by UpdateRequiredComponents; until then it is null and every property that
        /// reads through it throws NullReferenceException.
        /// </summary>
        private EquippableComponent m_equippableComponent;
        /// <summary>
        /// Lazily built shared instance whose School is MagicSchoolGameData.Empty and whose Spells
        /// list is empty.
        /// </summary>
        public static GrimoireComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new GrimoireComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public bool NPCsAutomaticallyFill { get; private set; }
        public MagicSchoolGameData School { get; private set; }
        public Guid SchoolID { get; private set; }
        /// <summary>
        /// After UpdateReferences this runs parallel to SpellsIDs: one entry per ID in the same
        /// order, so an index into one matches the other.
        /// </summary>
        public List<GenericAbilityGameData> Spells { get; private set; }
        public List<Guid> SpellsIDs { get; private set; }

        /// <summary>
        /// Must run after Parse, since it reads SchoolID and SpellsIDs; each call rebuilds Spells
        /// from scratch, so calling it again does not duplicate entries.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast yields null both when the lookup finds nothing and when it finds an
            // object of another type, and both cases fall back to MagicSchoolGameData.Empty.
            School = gameDataManager.GetGameDataObject(SchoolID) as MagicSchoolGameData;
            if (School == null)
            {
                School = MagicSchoolGameData.Empty;
            }

            Spells = new List<GenericAbilityGameData>();
            // SpellsIDs stays null when the JSON had no SpellsIDs property, which leaves Spells as
            // an empty list.
            if (SpellsIDs != null)
            {
                for (int i = 0; i < SpellsIDs.Count; ++i)
                {
                    // An empty GUID and an unresolved one both add GenericAbilityGameData.Empty
                    // instead of being skipped, keeping positions aligned: IDs [A, Guid.Empty,
                    // unknown] give [spell A, Empty, Empty], three entries.
                    if (SpellsIDs[i] != Guid.Empty)
                    {
                        GenericAbilityGameData result = gameDataManager.GetGameDataObject(SpellsIDs[i]) as GenericAbilityGameData;
                        if (result != null)
                        {
                            Spells.Add(result);
                        }
                        else
                        {
                            Spells.Add(GenericAbilityGameData.Empty);
                        }
                    }
                    else
                    {
                        Spells.Add(GenericAbilityGameData.Empty);
                    }
                }
            }

        }

        protected override void InitEmptyComponent()
        {
            School = MagicSchoolGameData.Empty;
            Spells = new List<GenericAbilityGameData>();
        }

        
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value as string;

                    if (currentProperty.Equals("NPCsAutomaticallyFill"))
                    {
                        NPCsAutomaticallyFill = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("SchoolID"))
                    {
                        // new Guid throws on null or on text that is not a GUID, which ends the
                        // parse.
                        SchoolID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("SpellsIDs"))
                    {
                        // Only the IDs are kept here; the spell objects are filled in later by
                        // UpdateReferences.
                        SpellsIDs = GameDataObject.ParseGuidArray( jsonReader );
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// This and the other members returning m_equippableComponent values read the sibling
        /// component on every access, so they reflect that component's current values rather than a
        /// snapshot.
        /// </summary>
        public WeaponType EquipmentType { get { return m_equippableComponent.EquipmentType; } }
        public PermittedEquipmentSlot EquipmentSlot { get { return m_equippableComponent.EquipmentSlot; } }
        public AppearancePiece AppearancePiece { get { return m_equippableComponent.AppearancePiece; } }
        public List<ItemModGameData> ItemMods { get; private set; }
        public List<Guid> ItemModsIDs { get; private set; }
        public ItemVisualEffect[] OnEquipVisualEffects { get { return m_equippableComponent.OnEquipVisualEffects; } }
        public List<CharacterClassGameData> RestrictedToClass { get; private set; }
        public List<Guid> RestrictedToClassIDs { get; private set; }
        public bool RestrictedToPlayer { get { return m_equippableComponent.RestrictedToPlayer; } }
        public GenericAbilityGameData ProficientAbility { get { return m_equippableComponent.ProficientAbility; } }
        public bool CannotUnequip { get { return m_equippableComponent.CannotUnequip; } }
        public string ItemRendererPrefab { get { return m_equippableComponent.ItemRendererPrefab; } }
        public string ItemModel { get { return m_equippableComponent.ItemModel; } }
        public string AnimationController { get { return m_equippableComponent.AnimationController; } }
        public string PaperdollOverrideRenderer { get { return m_equippableComponent.PaperdollOverrideRenderer; } }
        public AttackSummonGameData AttackSummon { get { return m_equippableComponent.AttackSummon; } }
        public bool CannotSheathe { get { return m_equippableComponent.CannotSheathe; } }
        public VisualStateVisualEffect[] PropVisualEffects { get { return m_equippableComponent.PropVisualEffects; } }
        /// <summary>
        /// The as cast leaves m_equippableComponent null if GetComponent returns something that is
        /// not an EquippableComponent.
        /// </summary>
        public override void UpdateRequiredComponents(GameDataObject gameDataObject)
        {
            m_equippableComponent = gameDataObject.GetComponent(typeof(EquippableComponent)) as EquippableComponent;
        }
    }
}
