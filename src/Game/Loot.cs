using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;
using ItemGameData = Game.GameData.ItemGameData;
using System.Linq;

namespace Game
{
	/// <summary>
	/// Loot represents everything that a given GameObject can drop upon death/destruction. It includes both the Inventory (itemized base drops) 
	/// and the equip option, which allows the Character's Equipped objects to drop as well.
	/// </summary>
	[Serializable]
	public class Loot : OnyxBehavior, Onyx.IPersistentData, Onyx.IPersistentDataJson
	{
		#region Editor Exposed Settings
		
		[Tooltip("Loot lists used to generate loot in this container or character.")]
		public Game.GameData.LootListGameDataReference[] LootLists;

		[Tooltip("If this is checked and this is a character that dies, then the loot will be placed in the body. If this is false, a loot bag will be dropped instead.")]
		public bool UseBodyAsLootBag = true;

		[Tooltip("If a loot bag is generated, the body will be faded out.")]
		public bool FadeBodyForLootBags = true;

		[Tooltip("If set, this character's current Equipment will drop as loot.")]
		public bool DropEquipment = false;

		[Tooltip("If you don't want to use the default loot bag visuals, specify a different one here.")]
		public GameObject LootBagOverride;

		#endregion

		// Our mesh collider for inspection
		private MeshCollider m_lootMeshCollider = null;
		IEnumerator m_creatingMeshColliderCorouting = null;

		#region Save & Load

		/// <summary>
		/// GUID for this type. It must be unique to be able to save and load this object.
		/// **DO NOT CHANGE** since it would change the savefile format and break it. 
		/// </summary>
		public static readonly Guid TypeID = new Guid("1e41e809-a5d6-4c1f-8826-3a5fb48d44ed");

		/// <summary>
		/// Current save version number
		/// </summary>
		public const int SaveVersion = 1;

		/// <summary>
		/// When was this loaded? Some version handling code may need this later.
		/// </summary>
        [NonSerialized]
		private int m_loadVersion = 0;

	    [Serializable]
	    private class PersistentData
	    {
            [System.NonSerialized]
            public bool HasPopulatedLoot;

            [System.NonSerialized]
            public bool m_lootDroppedOnBody;

            [System.NonSerialized]
            public bool m_dropLootOnDeathComplete;
	    }
		[HideInInspector]
	    PersistentData m_persistentLoot = new PersistentData();

		#endregion

		#region Events

		public OnyxEvent<GameObject> OnLootDropped = new OnyxEvent<GameObject>();

		#endregion

	    #region Convenience/Accessors

		private bool HasPopulatedLoot
		{
			get
			{
				return m_persistentLoot.HasPopulatedLoot;
			}
			set
			{
				m_persistentLoot.HasPopulatedLoot = value;
			}
		}

		private bool m_lootDroppedOnBody
		{
			get
			{
				return m_persistentLoot.m_lootDroppedOnBody;
			}
			set
			{
				m_persistentLoot.m_lootDroppedOnBody = value;
			}
		}

		private bool m_dropLootOnDeathComplete
		{
			get
			{
				return m_persistentLoot.m_dropLootOnDeathComplete;
			}
			set
			{
				m_persistentLoot.m_dropLootOnDeathComplete = value;
			}
		}

	    #endregion

		#region Save & Load

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		/// <summary>
		/// Returns the version number of save data saved with this GameSerializableObject
		/// </summary>
		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		/// <summary>
		/// Called just before the serializer serializes this group; useful if you want to post-process this object.
		/// </summary>
		public virtual void PreSave()
		{
		}

		/// <summary>
		/// Called just after the serializer deserializes this group; useful if you want to post-process this object,
		/// similar to OnAwake.
		/// </summary>
		public virtual void PostLoad()
		{
		}
		
		/// <summary>
		/// Overridden function to determine if we should save this object.
		/// </summary>
		/// <returns></returns>
		public virtual bool ShouldSave()
		{
            return true;
		}

		/// <summary>
		/// Save this object.
		/// </summary>
		public virtual void Save(BinaryWriter writer)
		{
            PersistentUtils.WriteBool(writer, m_persistentLoot.HasPopulatedLoot);
            PersistentUtils.WriteBool(writer, m_persistentLoot.m_lootDroppedOnBody);
            PersistentUtils.WriteBool(writer, m_persistentLoot.m_dropLootOnDeathComplete);
		}

		public virtual void SaveJson( System.Text.StringBuilder writer )
		{
			PersistentUtils.WriteJsonBool(writer, "HasPopulatedLoot", m_persistentLoot.HasPopulatedLoot);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonBool(writer, "m_lootDroppedOnBody", m_persistentLoot.m_lootDroppedOnBody);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonBool(writer, "m_dropLootOnDeathComplete", m_persistentLoot.m_dropLootOnDeathComplete);
		}

        public virtual void Load(BinaryReader reader, int version)
		{
		    // Store this so we can do version handling.
		    m_loadVersion = version;

			// Register this object as needing PostLoad() called on it after all loading has been done.
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

			// version = the version from the file to load from (i.e. the old one!!!)
			switch (m_loadVersion)
			{
			    case 1:
			        LoadVersion1(reader);
			        return;

			default:
				throw new Exception("Invalid version number " + version + " passed into Loot.");
			}
		}
		
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentLoot.HasPopulatedLoot = PersistentUtils.ReadBool(reader);
            m_persistentLoot.m_lootDroppedOnBody = PersistentUtils.ReadBool(reader);
            m_persistentLoot.m_dropLootOnDeathComplete = PersistentUtils.ReadBool(reader);
		}
		
		private static List<Animator> s_animators = new List<Animator>(10); // Pool slot for animators, so we don't recreate it all the time
		#endregion

		#region Methods

			/// Used when a character is dying.
			protected override void OnyxAwake()
			{
				base.OnyxAwake();

				Health ownHealth = GetComponent<Health>();
				if(ownHealth)
				{
					ownHealth.OnDeath += PrepareItemDrop;
					ownHealth.OnGibbed += OnGibbed;
				}
			}
			
			/// <summary>
			/// Destroys the body if the loot state allows it and it has an Inventory.
			/// </summary>
			public void DestroyBody()
			{
				// If we are supposed to destroy the body...
				if(m_lootDroppedOnBody || m_dropLootOnDeathComplete)
				{	
					PopulateInventory();
				    
					
					Inventory ownInventory = GetComponent<Inventory>();
					if(ownInventory != null && !ownInventory.IsEmpty())
			        {
			            CreateLootBag(gameObject, false, ownInventory);
			        }
					
					m_lootDroppedOnBody = false;
					m_dropLootOnDeathComplete = false;
				    
				}
			}
			
			/// <summary>
			/// Checks to see whether the animation is complete and whether the object should begin dropping.
			/// </summary>
			private bool DeathAnimationComplete()
			{
				try
				{
                    // Check to see if this object has an animation behavior.
                    FXAnimationController SAnim = GetComponent<FXAnimationController>();
                    if (SAnim)
					{
						return true;
					}
					
					// Destructible Environments
					Destructible destructibleScript = GetComponent<Destructible>();
				    
					if(destructibleScript)
					{
						return true;
					}
					
					// If we passed all those tests, we're overly safe - do this as a failsafe to make sure we always drop!
					s_animators.Clear();
					GetComponentsInChildren<Animator>(s_animators);
					if(s_animators.Count == 0)
					{
						return true;
					}
					
					for(int i=0; i<s_animators.Count; ++i)
					{
						Animator animator = s_animators[i];
						if(animator.runtimeAnimatorController == null)
							continue;
						
					    AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
						float checkVal = (UseBodyAsLootBag ? 1.0f : 0.1f); // We usually want to wait until the body has fully settled to drop loot BagOnly knows to drop right after death
					    if (stateInfo.IsTag("dead") && stateInfo.normalizedTime >= checkVal)
					    {
							return true;
					    }
					}

					return false;
				}
				finally
				{
					s_animators.Clear();
				}
			}
			
			/// Refreshes the loot meshCollider - call this when the loot's sprite changes
		public void RefreshMeshCollider()
		{
			if ( !m_lootMeshCollider )
			{
				return;
			}
			
			if ( m_creatingMeshColliderCorouting != null && m_creatingMeshColliderCorouting.Current != null)
			{
				StopCoroutine(m_creatingMeshColliderCorouting);
			}
			
			m_creatingMeshColliderCorouting = GameUtilities.CreateMeshForCollider(gameObject);
			StartCoroutine(m_creatingMeshColliderCorouting);
			m_lootMeshCollider = GetComponent<MeshCollider>();
		}
		
		/// <summary>
		/// If the destroy body flag is set and we're waiting to destroy the boy once the death animation is fully played, 
		/// check the death animation, if it finished, then go ahead and destroy the body.
		/// </summary>
		protected override void OnyxUpdate()
		{
		    base.OnyxUpdate();
		    
			if(m_dropLootOnDeathComplete && DeathAnimationComplete())
			{
				m_dropLootOnDeathComplete = false;
					
				DropAllItems();
			}
			
			if ( m_creatingMeshColliderCorouting != null && m_creatingMeshColliderCorouting.Current == null )
			{
				m_creatingMeshColliderCorouting = null;
			}
		}

		public void OnGibbed(GameObject self)
		{
			if ( m_dropLootOnDeathComplete )
			{
				m_dropLootOnDeathComplete = false;

				DropAllItems();
			}
		}

		protected override void OnyxDestroy()
		{
			Health ownHealth = GetComponent<Health>();
			if(ownHealth)
			{
				ownHealth.OnDeath -= PrepareItemDrop;
				ownHealth.OnGibbed -= OnGibbed;
			}
			base.OnyxDestroy();
		}

		/// <summary>
		/// Creates a brand new lootBag inside the parent, adds all the items and equipment picked up (but not equipped) to the bag then drops it.
		/// </summary>
		public void CreateLootBag(GameObject parent, bool dropEquipment, BaseInventory parentInventory)
		{
			GameObject dropObject = null;
			if(dropObject == null)
			{
				GameObject dropItemPrefab = LootBagOverride ? LootBagOverride : ResourceManager.LoadAsset("DefaultDropItem", AssetBundleHint.Items, false, RootObjectContainer.ContainerType.LocalScene) as GameObject;

				if (!dropItemPrefab)
				{
					Debug.LogError("Object '" + name + "' failed to load a drop container prefab.", this);
				}
				else if (!dropItemPrefab.GetComponent<Container>())
				{
					Debug.LogError("Object '" + name + "' drop container '" + dropItemPrefab.name + "' is not a " + typeof(Container).Name + ".", this);
				}
				
				// Create a brand new gameObject and position it exactly where we are
				dropObject = ResourceManager.InstantiateObject<GameObject>
				(
					dropItemPrefab,
					transform.position,
					Quaternion.identity,
					RootObjectContainer.ContainerType.LocalScene
				);
				
				dropObject.tag = "DropItem"; // needs to access shaders
				dropObject.layer = LayerUtility.FindLayerValue("Dynamics"); // needs to alpha control
				
				// Rotate the drop item around to make it random.
				dropObject.transform.localRotation = Quaternion.AngleAxis(OEIRandom.AngleDegrees(), Vector3.up);
			}
			
			// Name it based on the parent's name
			Container dropObjectContainer = dropObject.GetComponent<Container>();
			dropObjectContainer.ManualLabelName = CharacterStatsUtility.Name(parent);
			
			// Clamp to the same faction I'm in, if any
			if(dropObjectContainer)
			{
				Faction ownFaction = ComponentUtils.GetComponent<Faction>(parent);
				if(ownFaction != null)
					dropObjectContainer.OwnerTeam = ownFaction.CurrentTeam;
				
				dropObjectContainer.DeleteMeIfEmpty = true; // clear corpse when empty
				dropObjectContainer.AreaLootable = true; // auto-loot this when the player gets near it
			}
			
			// Copy our parent's loot objects (both equipped and inventory)
			CopyLootObjectsToInventory(parent, dropObject, dropEquipment, parentInventory);

			// Fade in
			AlphaControl alphaControl = ResourceManager.GetOrAddComponent<AlphaControl>(dropObject);
			if ((bool)alphaControl)
			{
				alphaControl.Alpha = 0f;
				alphaControl.FadeIn(1f, AlphaControl.FadeType.Misc);
			}

			if (parentInventory != null)
				parentInventory.ClearInventory(false);
		}

		/// <summary>
		/// Prepares the item drop which is deferred until the death animation's complete, then drops the items and clears the parent's Inventory.
		/// </summary>
		private void PrepareItemDrop(GameObject parent, CombatEventArgs args)
		{
			Health ownHealth = GetComponent<Health>();
			if (ownHealth && ownHealth.WillGib)
			{
				DropAllItems();
				return;
			}

			m_dropLootOnDeathComplete = true;
		}

		/// <summary>
		/// Drops the item by creating a lootbag, copying over copies of all objects from its own Inventory. Used only when a character dies, not
		/// for other uses.
		/// </summary>
		public void DropAllItems()
		{
			Health ownHealth = GetComponent<Health>();
			if(ownHealth != null && !ownHealth.ShouldDecay)
				return;

			Inventory ownInventory = GetComponent<Inventory>();
			bool createLoot = false;

			PopulateInventory();
			
			// If we have things to give up, let's give over our inventory into a loot bag.
			if(ownInventory != null && !ownInventory.IsEmpty() )
				createLoot = true;

			if(DropEquipment)
				createLoot = true;

			if (!createLoot)
			{
				if (!UseBodyAsLootBag && FadeBodyForLootBags)
				{
					BeginFade();
				}
				return;
			}
			
			// We either create a new loot bag, or reuse the body as the loot container.
			if(ownHealth && ownHealth.WillGib || !UseBodyAsLootBag)
			{
				CreateLootBag(gameObject, DropEquipment, ownInventory);

				if( !UseBodyAsLootBag && FadeBodyForLootBags )
				{
					BeginFade();
				}
			}
			else
			{
				CreateLootOnBody(gameObject, DropEquipment, ownInventory);
			}

			OnLootDropped.Trigger( gameObject );
		}

        /// <summary>
        /// Begins to fade the object out (if possible) on a timer, then delete it.
        /// </summary>
        private void BeginFade()
        {
            AlphaControl ownAlpha = GetComponent<AlphaControl>();
            if ( ownAlpha )
            {
                float fadeTime = 1f;
                ownAlpha.FadeOut( fadeTime, AlphaControl.FadeType.Misc );
				ownAlpha.LockAlphaControl();

				SingletonBehavior<CharacterObjectManager>.Instance.DestroyCharacter(gameObject, fadeTime);
            }
        }

		/// <summary>
		/// Copy the parent's Equipment and Inventory items, grab a copy for myself, then clear these from the parent
		/// </summary>
		private void CopyLootObjectsToInventory(GameObject parent, GameObject dropObject, bool dropEquipment, BaseInventory parentInventory)
		{
			Inventory dropInventory = dropObject.GetComponent<Inventory>();
			
			dropInventory.SetMaxItems(OnyxInt.PositiveInfinity);

			if(dropInventory)
			{
				// Just in case we're re-using our own parent (the object with the loot), just steal our own items.
				if (parent == dropObject)
				{
					for (int i = 0; i < dropInventory.ItemList.Count; i++)
					{
						GameDataUtility.CallDataEvent(dropInventory.ItemList[i], GameData.DataScriptEvent.OnItemDroppedAsLoot, null);
					}
				}

                // Copy the parent's inventory items (these are always 'unequipped' since you can't equip items in your inventory)
				else if (parentInventory != null)
				{
					foreach (Item item in parentInventory)
					{
						DropItem(dropInventory, item);
					}
				}
			}
			
			// Get any equipped items as well
			if(dropEquipment)
			{
				Equipment parentEquipment = parent.GetComponent<Equipment>();

				if (parentEquipment)
				{
					foreach (Equippable equippedObjectOriginal in parentEquipment.CurrentItems)
					{
						if (equippedObjectOriginal == null)
							continue;

						Equippable equippedObject = equippedObjectOriginal;

						if (equippedObjectOriginal.NeverDropAsLoot)
						{
							if (equippedObjectOriginal.LootDropAlternative != null && !equippedObjectOriginal.LootDropAlternative.NeverDropAsLoot)
							{
								equippedObject = equippedObjectOriginal.LootDropAlternative;
							}
							else
							{
								equippedObject = null;
							}
						}
						else if (dropInventory.gameObject != parentEquipment.gameObject) // don't unequip if same inventory - this would break inventories that can equip, duh!
						{
							equippedObject = parentEquipment.UnEquip(equippedObject);
						}
						
						if (equippedObject != null)
						{
							DropItem(dropInventory, equippedObject);
						}
					}

					StatusEffectManager seManager = parent.GetComponent<StatusEffectManager>();
					if(seManager)
					{
						StatusEffectInstance changeFormSE = seManager.FindFirstStatusEffectByType(GameData.StatusEffectType.ChangeForm);
						if(changeFormSE != null)
						{
							ChangeFormData changeFormInfo = changeFormSE.CustomData as ChangeFormData;
							if(changeFormInfo != null)
							{
								foreach (Equippable equippedObjectOriginal in changeFormInfo.OldItems)
								{

									Equippable equippedObject = equippedObjectOriginal;

									if (equippedObjectOriginal.NeverDropAsLoot)
									{
										if (equippedObjectOriginal.LootDropAlternative != null && !equippedObjectOriginal.LootDropAlternative.NeverDropAsLoot)
										{
											equippedObject = equippedObjectOriginal.LootDropAlternative;
										}
										else
										{
											equippedObject = null;
										}
									}
									
									if (equippedObject != null)
									{
										DropItem(dropInventory, equippedObject);
									}
								}
							}
						}
					}
				}

				QuickbarInventory quickbarInventory = parent.GetComponent<QuickbarInventory>();
				if(quickbarInventory)
				{
					foreach (Item picked in quickbarInventory)
					{
						if(picked == null)
							continue;

						DropItem(dropInventory, picked);
					}
				}
			}

			// Remove any items that should never drop as loot
			for (int i = dropInventory.ItemList.Count - 1; i >= 0; i--)
			{
				if (dropInventory.ItemList[i].ItemData.NeverDropAsLoot)
				{
					dropInventory.RemoveItem(dropInventory.ItemList[i]);
				}
			}
            
            // Clear pickup info
            foreach (var item in dropInventory)
            {
                item.Original = true;
            }
        }

		private void DropItem(BaseInventory targetInventory, Item item)
		{
			if(item == null)
				return;

			targetInventory.AddItemDiscardLeftovers(item);

			GameDataUtility.CallDataEvent(item, GameData.DataScriptEvent.OnItemDroppedAsLoot, null);
		}

		private void DropItem(BaseInventory targetInventory, ItemGameData baseItem, int quantity)
		{
			if(baseItem == null)
				return;

			targetInventory.AddItemsDiscardLeftovers(baseItem, quantity, true);

			GameDataUtility.CallDataEvent(baseItem, GameData.DataScriptEvent.OnItemDroppedAsLoot, null);
		}

		/// <summary>
		/// Create our loot items on our object's body, keeping its same graphics but adorning it with a DropItem container.
		/// </summary>
		private void CreateLootOnBody(GameObject parent, bool dropEquipment, BaseInventory parentInventory)
		{
			GameObject dropObject = null;
			Container container = null;
			if(dropObject == null)
			{
				Container dropItemContainer = null;
				GameObject dropItemObject = ResourceManager.LoadAsset("DefaultDropItem", AssetBundleHint.Items, true, RootObjectContainer.ContainerType.Temporary) as GameObject;
				if(dropItemObject != null)
				{
					dropItemContainer = dropItemObject.GetComponent<Container>();
				}

				if (dropItemContainer == null)
				{
					Debug.LogError("DefaultDropItem prefab not found!");
					return;
				}
				
				if(GetComponent<DeadBody>())
				{
					dropItemContainer.NotEmptyVFX = null;
				}

				// Use our own container if we have one, otherwise copy the drop item's container onto this object
				Container ownContainer = GetComponent<Container>();
				if(ownContainer)
				{
					container = ownContainer;
				}
				else
				{
					container = ComponentUtils.CopyComponent<Container>(dropItemContainer, gameObject);
				}
				
				// If it's an NPC, destroy any NPC Interaction component so we don't have to click twice
				NPCInteraction ownNPCInteraction = GetComponent<NPCInteraction>();
				if(ownNPCInteraction)
				{
					ResourceManager.DestroyComponent(ownNPCInteraction);
				}
				
				Faction ownFaction = ComponentUtils.GetComponent<Faction>(parent);
				if(ownFaction != null)
					container.OwnerTeam = ownFaction.CurrentTeam;
				
				container.ManualLabelName = CharacterStatsUtility.Name(parent);
				container.AreaLootable = true;
				container.DeleteMeIfEmpty = true;
				
				dropObject = gameObject;
				dropObject.layer = LayerUtility.FindLayerValue("Dynamics");
				
				ResourceManager.DestroyGameObjectImmediate(dropItemObject);
			}
			
			// Copy our parent's loot objects (both equipped and inventory)
			CopyLootObjectsToInventory(parent, dropObject, dropEquipment, parentInventory);
			
			m_creatingMeshColliderCorouting = GameUtilities.CreateMeshForCollider(gameObject);
			StartCoroutine(m_creatingMeshColliderCorouting);
			m_lootMeshCollider = GetComponent<MeshCollider>();

			m_lootDroppedOnBody = true;

		}

		public void PopulateInventory()
		{
			if ( HasPopulatedLoot )
			{
				return;
			}
			
			HasPopulatedLoot = true;


			// calculate loot
			List<Item> items = new List<Item>();
			for(int i=0; i<LootLists.Length; ++i)
			{
				if(!LootLists[i].IsNullOrEmpty())
				{
					items = LootLists[i].Data.Evaluate(items, transform.GetGenericRandomSeed() + i * 111, true);
				}
			}
			if(items == null || items.Count == 0)
				return;
			
			Inventory ownInventory = GetComponent<Inventory>();

			for(int i=0; i<items.Count; ++i)
			{
				if ( items[i] != null )
				{
					items[i].Original = true;
					DropItem(ownInventory, items[i]);
				}			
			}
		}
		
		#endregion
    }	
}
