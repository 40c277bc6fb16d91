/*
 * Describes an item modification in game data: its ItemModComponent supplies cost, curse flag,
 * status effects, damage procs and granted abilities, and the class turns these into stat block
 * text for tooltips and inspection. AssignComponentLinks must run before any forwarding property
 * is read, and it falls back to ItemModComponent.Empty when the component is missing.
 * GetStatBlockHelper assembles the text section by section and calls GetProcEffectString for the
 * granted abilities, which uses a live ItemMod when one is passed so charge counts reflect that
 * instance. ItemModGameDataReference resolves the data lazily by Guid, caches it, and falls back
 * to the shared Empty instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Onyx;
using UnityEngine;
using Game.UI;

namespace Game.GameData
{
    public class ItemModGameData : GameDataObject, IAbilityTooltipContent, IInspectable, IStatusEffectContextDataSource, IStatusEffectOriginLite, IDisplayName, IIcon, IStatusEffectContextSource
    {
        static private ItemModGameData s_empty = null;
        public const string DataTypeID = "8fdce117-e860-4ebc-8f36-6ce55c49f13c";
        public const string BundleName = "items";
        
        public ItemModGameData()
        {
        }
        
        // Only to be used if data reference is null.
        public static ItemModGameData Empty
        {
            get
            {
                if(s_empty == null)
                {
                    s_empty = new ItemModGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return	s_empty;
            }
        }
        
        /// <summary>
        /// Null until AssignComponentLinks runs; every forwarding property below reads through it.
        /// </summary>
        public ItemModComponent ItemModComponent { get; private set; }
                                public int DisplayName
        {
            get
            {
                return ItemModComponent.DisplayName;
            }
        }
        
        public string GetDisplayName()
        {
            return ItemModComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return ItemModComponent.GetDisplayName(gender);
        }
        
                        public bool HideFromUI
        {
            get
            {
                return ItemModComponent.HideFromUI;
            }
        }
        
                        public Game.GameData.EnchantCategory EnchantCategory
        {
            get
            {
                return ItemModComponent.EnchantCategory;
            }
        }
        
                        public int Cost
        {
            get
            {
                return ItemModComponent.Cost;
            }
        }
        
                        public bool CursesItem
        {
            get
            {
                return ItemModComponent.CursesItem;
            }
        }
        
                        public float DurabilityDamage
        {
            get
            {
                return ItemModComponent.DurabilityDamage;
            }
        }
        
                        /// <summary>
                        /// The equip, launch and attack effect lists each form their own stat block
                        /// section; GetContextStatusEffectData hands out only the launch and equip
                        /// lists.
                        /// </summary>
                        public List<Game.GameData.StatusEffectGameData> StatusEffectsOnEquip
        {
            get
            {
                return ItemModComponent.StatusEffectsOnEquip;
            }
        }
        
                        public List<Game.GameData.StatusEffectGameData> StatusEffectsOnLaunch
        {
            get
            {
                return ItemModComponent.StatusEffectsOnLaunch;
            }
        }
        
                        public List<Game.GameData.StatusEffectGameData> StatusEffectsOnAttack
        {
            get
            {
                return ItemModComponent.StatusEffectsOnAttack;
            }
        }
        
                        public List<Game.GameData.AbilityModGameData> AbilityModsOnEquip
        {
            get
            {
                return ItemModComponent.AbilityModsOnEquip;
            }
        }
        
                        public Game.GameData.ItemVisualEffect[] OnEquipVisualEffects
        {
            get
            {
                return ItemModComponent.OnEquipVisualEffects;
            }
        }
        
                        /// <summary>
                        /// Each proc's ToString output becomes part of the comma-joined proc line
                        /// in the stat block.
                        /// </summary>
                        public Game.GameData.DamageProc[] DamageProcs
        {
            get
            {
                return ItemModComponent.DamageProcs;
            }
        }
        
                        public List<Game.GameData.GenericAbilityGameData> AbilitiesOnEquip
        {
            get
            {
                return ItemModComponent.AbilitiesOnEquip;
            }
        }
        
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks ();
                        ItemModComponent = GetComponent(typeof(ItemModComponent)) as ItemModComponent;

            // With the empty component in place, the forwarding properties read its values instead
            // of throwing on null.
            if (ItemModComponent == null) 
            {
                ItemModComponent = Game.GameData.ItemModComponent.Empty;
            }
        }

        /// <summary>
        /// Delegates to GameDataUtility.IsInstanceOf with the runtime mod and this definition.
        /// </summary>
        public bool ItemModIsInstanceOf(ItemMod instance)
        {
            return GameDataUtility.IsInstanceOf(instance, this);
        }

        public string GetStatBlock(GameObject owner)
        {
            // No instance is passed, so granted abilities are listed from the data with their
            // configured charge counts.
            return GetStatBlockHelper(null, owner, StatusEffectFormatMode.Default, false);
        }

        /// <param name="instance">
        /// The Instance to use to display data.
        /// </param>
        /// <param name="owner">
        /// GameObject of who owns this object. May be null. Used to evaluate equations and gain various properties.
        /// </param>
        /// <param name="formatMode">
        /// Used to control how status effects should alter their description.
        /// </param>
        /// <returns>
        /// A string containing the sum of all the stat blocks. Useful for mouse over stuff.
        /// </returns>
        public virtual string GetStatBlockHelper(ItemMod instance, GameObject owner, StatusEffectFormatMode formatMode = StatusEffectFormatMode.Default, bool advancedMode = false)
        {
            // Each non-empty section ends with its own line break, in this order: curse notice,
            // equip effects, damage procs, launch effects, attack effects, then granted abilities;
            // a mod with none of these returns an empty string.
            StringBuilder statBlock = new StringBuilder();

            //Curse
            if (CursesItem)
            {
                // A cursed mod's text starts with a fixed line from the GUI string table.
                statBlock.AppendLine(GuiStringTable.GetText(2158));
            }

            string str;			
            
            // Status Effects
            if (StatusEffectsOnEquip.Count > 0)
            {
                // The format provider carries formatMode and this mod as context; an empty result
                // adds no line.
                str = StatusEffectTextUtility.ListToString(new StatusEffectListFormatProvider(formatMode, this), StatusEffectsOnEquip);
                if (!string.IsNullOrEmpty(str))
                {
                    statBlock.AppendLine(str);
                }
            }
            
            // Damage Procs
            if (DamageProcs.Length > 0)
            {					
                str = string.Empty;
                
                // The GUI comma goes only between entries, so three procs A, B and C give A +
                // comma + B + comma + C with no trailing separator.
                for (int i = 0; i < DamageProcs.Length; i++)
                {
                    str += DamageProcs[i].ToString();
                    if (i < DamageProcs.Length - 1)
                    {
                        str += GuiStringTable.Comma();
                    }
                } 
                
                if(str.Length > 0)
                {
                    statBlock.AppendLine(str);
                }
            }
            
            // Hit Status Effects
            if (StatusEffectsOnLaunch.Count > 0)
            {
                str = StatusEffectTextUtility.ListToString(new StatusEffectListFormatProvider(formatMode, this), StatusEffectsOnLaunch);
                if (!string.IsNullOrEmpty(str))
                {
                    statBlock.AppendLine(str);
                }
            } 
            
            // Attack Status Effects
            if (StatusEffectsOnAttack.Count > 0)
            {
                str = StatusEffectTextUtility.ListToString(new StatusEffectListFormatProvider(formatMode, this), StatusEffectsOnAttack);
                if (!string.IsNullOrEmpty(str))
                {
                    // Unlike the other effect lists, attack effects are passed through
                    // AppendGuiFormat with a string table format, then AppendLine adds the break.
                    statBlock.AppendGuiFormat(1025, str);
                    statBlock.AppendLine();
                }
            }

            // Abilties
            string strEffect = GetProcEffectString(instance);

            if (!string.IsNullOrEmpty(strEffect))
            {
                statBlock.AppendLine(strEffect);
            }
            return statBlock.ToString();
        }
        
        /// <summary>
        /// Returns empty when the data grants no abilities, even if an instance is passed. With an
        /// instance it lists the instance's live abilities and reads charges from it; without one
        /// it lists AbilitiesOnEquip with their configured UsageValue. Hidden abilities are
        /// skipped, names are comma-separated, and a non-empty list is wrapped in a GUI format
        /// string.
        /// </summary>
        public string GetProcEffectString(ItemMod instance)
        {
            if (AbilitiesOnEquip.Count == 0)
            {
                return string.Empty;
            }
            
            StringBuilder abilityNames = new StringBuilder();
            if (instance != null)
            {
                // Iterates the instance's own ability list rather than AbilitiesOnEquip, so the
                // entries shown can differ from the data's list.
                for (int i = 0; i < instance.Abilities.Count; i++)
                {
                    GenericAbility instanceAbility = instance.Abilities[i];
                    GenericAbilityGameData abilityData = instanceAbility.GenericAbilityData;               
                    
                    if (abilityData.HideFromUI == true)
                    {
                        continue;
                    }                

                    string abilityText = GameDataUtility.GetDisplayNameWithLink(instanceAbility);

                    // The comma goes before every name except the first one written, so skipped
                    // hidden abilities leave no stray separator.
                    if (abilityNames.Length > 0)
                    {
                        abilityNames.Append(GuiStringTable.Comma());
                    }
                    abilityNames.Append(abilityText);

                    //Do We have charges
                    if (instanceAbility.GenericAbilityData.UsageType == CooldownType.Charged)
                    {
                        // Charge text uses the configured UsageValue when the instance has no
                        // ChargeAbility, otherwise the instance's remaining charges from
                        // GetChargesLeft.
                        abilityNames.AppendGuiFormat(1731, GuiStringTable.Format(1924, instance.ChargeAbility == null ? (OnyxInt)instanceAbility.GenericAbilityData.UsageValue : instance.GetChargesLeft()));
                    }
                }
            }
            else
            {
                for (int i = 0; i < AbilitiesOnEquip.Count; i++)
                {
                    GenericAbilityGameData ability = AbilitiesOnEquip[i];
                    
                    if (ability.HideFromUI == true)
                    {
                        continue;
                    }
                    
                    string abilityText = GameDataUtility.GetDisplayNameWithLink(ability);
                    
                    if (abilityNames.Length > 0)
                    {
                        abilityNames.Append(GuiStringTable.Comma());
                    }
                    abilityNames.Append(abilityText);
                    //Do We have charges
                    if (ability.UsageType == CooldownType.Charged)
                    {
                        // Without an instance only the configured value is known; for a charged
                        // ability with UsageValue 3 the appended charge text is formatted from 3.
                        abilityNames.AppendGuiFormat(1731, GuiStringTable.Format(1924, ability.UsageValue));
                    }
                }
            }
            string text = abilityNames.ToString();

            // If every ability was hidden the builder is still empty, so no wrapper text is
            // produced.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return GuiStringTable.Format(1023, text);
        }

        /// <summary>
        /// This and the following interface members return fixed results: no type block, flavor
        /// text, tooltip or sprite icon, and always the small inspect window.
        /// </summary>
        public string GetTypeBlock()
        {
            return string.Empty;
        }

        public string GetFlavorText()
        {
            return string.Empty;
        }

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            return string.Empty;
        }

        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }

        public SpriteKey GetSpriteIcon()
        {
            return SpriteKey.Empty;
        }

        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            return stringEffects;
        }

        public InspectWindowType GetInspectWindowType()
        {
            return InspectWindowType.Small;
        }

        /// <summary>
        /// Appends launch effects, then equip effects, to the caller's buffer without clearing it
        /// first; attack effects are not added.
        /// </summary>
        public void GetContextStatusEffectData(List<StatusEffectGameData> buffer)
        {
            buffer.AddRange(StatusEffectsOnLaunch);
            buffer.AddRange(StatusEffectsOnEquip);
        }

        public FormattableTarget GetSelfTarget()
        {
            return StatBlockUtils.TARGET_SELF;
        }
    }
    
    /// <summary>
    /// Serializable handle resolving a Guid to ItemModGameData on demand, accepting only
    /// ItemModGameData's own type ID.
    /// </summary>
    [Serializable]
    public class ItemModGameDataReference : GameDataReference
    {
        public ItemModGameDataReference() 
        {
        }
        
        private static Guid[] s_dataTypeIDs = { new Guid(Game.GameData.ItemModGameData.DataTypeID) };
        /// <summary>
        /// This is overridden from GameDataReference.
        /// </summary>
        public override Guid[] GetDataTypes() 
        {
            return s_dataTypeIDs;
        }
        
        // If we don't point to anything, we point to the empty object.
        ItemModGameData m_data;

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        
        /// <summary>
        /// The first read calls AssignReference, which always sets m_data to the found mod or to
        /// Empty, so this never returns null and later reads use the cache.
        /// </summary>
        public ItemModGameData Data 
        {
            get 
            { 
                if (m_data != null)
                {
                    return m_data; 
                }
                else
                {
                    AssignReference();
                    return m_data;
                }
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as ItemModGameData;
            if(m_data == null)
            {
                m_data = ItemModGameData.Empty;
                // During play the unresolved ID is cleared to Guid.Empty; outside play mode the ID
                // stays as it was.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }
        
        /// <summary>
        /// Resolves the reference the same way as Data before returning the mod's component.
        /// </summary>
        public ItemModComponent ItemModComponent 
        {
            get 
            { 
                if (m_data != null)
                {
                    return m_data.ItemModComponent; 
                }
                else
                {
                    AssignReference();
                    return m_data.ItemModComponent;
                }
            }
        }
        
                        /// <summary>
                        /// From here to the end of the class each member forwards to the resolved
                        /// mod's component, mirroring the same-named member of ItemModGameData.
                        /// </summary>
                        public int DisplayName
        {
            get
            {
                return this.ItemModComponent.DisplayName;
            }
        }
        
        public string GetDisplayName()
        {
            return this.ItemModComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return this.ItemModComponent.GetDisplayName(gender);
        }
        
                        public bool HideFromUI
        {
            get
            {
                return this.ItemModComponent.HideFromUI;
            }
        }
        
                        public Game.GameData.EnchantCategory EnchantCategory
        {
            get
            {
                return this.ItemModComponent.EnchantCategory;
            }
        }
        
                        public int Cost
        {
            get
            {
                return this.ItemModComponent.Cost;
            }
        }
        
                        public bool CursesItem
        {
            get
            {
                return this.ItemModComponent.CursesItem;
            }
        }
        
                        public float DurabilityDamage
        {
            get
            {
                return this.ItemModComponent.DurabilityDamage;
            }
        }
        
                        public System.Collections.Generic.List<Game.GameData.StatusEffectGameData> StatusEffectsOnEquip
        {
            get
            {
                return this.ItemModComponent.StatusEffectsOnEquip;
            }
        }
        
                        public System.Collections.Generic.List<Game.GameData.StatusEffectGameData> StatusEffectsOnLaunch
        {
            get
            {
                return this.ItemModComponent.StatusEffectsOnLaunch;
            }
        }
        
                        public System.Collections.Generic.List<Game.GameData.StatusEffectGameData> StatusEffectsOnAttack
        {
            get
            {
                return this.ItemModComponent.StatusEffectsOnAttack;
            }
        }
        
                        public System.Collections.Generic.List<Game.GameData.AbilityModGameData> AbilityModsOnEquip
        {
            get
            {
                return this.ItemModComponent.AbilityModsOnEquip;
            }
        }
        
                        public Game.GameData.ItemVisualEffect[] OnEquipVisualEffects
        {
            get
            {
                return this.ItemModComponent.OnEquipVisualEffects;
            }
        }
        
                        public Game.GameData.DamageProc[] DamageProcs
        {
            get
            {
                return this.ItemModComponent.DamageProcs;
            }
        }
        
                        public System.Collections.Generic.List<Game.GameData.GenericAbilityGameData> AbilitiesOnEquip
        {
            get
            {
                return this.ItemModComponent.AbilitiesOnEquip;
            }
        }
    }
}
