/*
 * World object that switches on once its prerequisites pass and an active party member stands
 * within range, then keeps casting its ability on nearby party members. Outside tactical combat,
 * OnyxUpdate counts down a timer through OnTimeElapsed, and FirePulse fires when it runs out. In
 * tactical combat, activation is rechecked every frame and FirePulse runs on each turn start
 * instead. DestroySigil switches it off, may use up a ward item carried by the destroyer, and
 * triggers death effects. Activated, Destroyed and an optional ability instance are saved; when no
 * ability has been loaded, one is allocated lazily from SigilData.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Text;
using System.Collections.Generic;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
	[System.Serializable]
	public class Sigil : OnyxBehavior, IPersistentData, IPersistentDataJson
	{
		public const int SaveVersion = 2;
		public readonly static Guid TypeID = new Guid("28d1bb6b-c997-4281-a8b6-30607c95f736");
		
		// Non-initialized fields
		[System.NonSerialized]
		private int m_loadVersion;
        
        public SigilGameData SigilData;

		/// <summary>
		/// Optional; ActivateSigil skips the OVS notifications when CacheComponents found no OVS
		/// component.
		/// </summary>
		private OVS m_ovs;
		/// <summary>
		/// Seconds left until the next real-time pulse; ActivateSigil and FirePulse both reset it
		/// to SigilData.PulseTime.
		/// </summary>
		private float m_attackTimer;
		
		// Constructors
		public Sigil() : base()
		{
		}
	
		#region IPersistentData Members
	
		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		[HideInInspector]
		private PersistentData m_persistentSigil = new PersistentData();

		protected GenericAbility m_ability
		{
			get { return m_persistentSigil.m_ability; }
			set { m_persistentSigil.m_ability = value; }
		}
		
		public bool Activated
		{
			get { return m_persistentSigil.Activated; }
			set { m_persistentSigil.Activated = value; }
		}
		
		public bool Destroyed
		{
			get { return m_persistentSigil.Destroyed; }
			set { m_persistentSigil.Destroyed = value; }
		}
		
		public virtual void PreSave()
		{
		}
		
		public virtual bool ShouldSave()
		{
			return true;
		}
		
		public virtual void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteBool(writer, m_persistentSigil.Activated);
			PersistentUtils.WriteBool(writer, m_persistentSigil.Destroyed);
			
			// A presence flag comes before the ability so LoadVersion2 knows whether a version, a
			// type guid and an ability body follow; the order version, guid, data must match the
			// reads there.
			if (m_persistentSigil.m_ability == null)
			{
				PersistentUtils.WriteBool(writer, false);
			}
			else
			{
				PersistentUtils.WriteBool(writer, true);
				PersistentUtils.WriteInt(writer, m_persistentSigil.m_ability.GetSaveVersion());
				PersistentUtils.WriteGuid(writer, m_persistentSigil.m_ability.GetTypeID());
				m_persistentSigil.m_ability.PreSave();
				m_persistentSigil.m_ability.Save(writer);
			}
		}
        
        public virtual void SaveJson(StringBuilder writer)
        {
        	PersistentUtils.WriteJsonBool(writer, "Activated", m_persistentSigil.Activated);
            PersistentUtils.WriteJsonComma(writer);
        	PersistentUtils.WriteJsonBool(writer, "Destroyed", m_persistentSigil.Destroyed);
            PersistentUtils.WriteJsonComma(writer);
        	// Unlike the binary form, no presence flag is written; the Type key appears only when
        	// an ability exists.
        	if (m_persistentSigil.m_ability != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "Type", m_persistentSigil.m_ability.GetTypeID());
				m_persistentSigil.m_ability.PreSave();
				m_persistentSigil.m_ability.SaveJson(writer);
			}
        }

		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
		
			switch (m_loadVersion)
			{
				case SaveVersion:
					LoadVersion2(reader);
					break;
				// Version 1 saves hold only the two flags. A sigil loaded from one has no stored
				// ability, so Ability allocates a fresh one from SigilData.
				case 1:
					LoadVersion1(reader);
					break;

				default:
					throw new Exception("Invalid version number " + version + " passed into Sigil.");
			}
		}
        
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
        	SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }
        
        private void LoadVersion2(BinaryReader reader)
		{
			m_persistentSigil.Activated = PersistentUtils.ReadBool(reader);
			m_persistentSigil.Destroyed = PersistentUtils.ReadBool(reader);
			bool hasAbility = PersistentUtils.ReadBool(reader);
			if (hasAbility)
			{
				int abilityVersion = PersistentUtils.ReadInt(reader);
				Guid abilityGuid = PersistentUtils.ReadGuid(reader);
				Type abilityType = SaveLoadManager.GetObjectTypeForIPersistentGuid(abilityGuid);
				// The guid picks the concrete GenericAbility subclass. It is built through its
				// parameterless constructor and has no owner until PostLoad sets one.
				m_persistentSigil.m_ability = Activator.CreateInstance(abilityType) as GenericAbility;
				m_persistentSigil.m_ability.Load(reader, abilityVersion);
			}
		}

		private void LoadVersion1(BinaryReader reader)
		{
            m_persistentSigil.Activated = PersistentUtils.ReadBool(reader);
		    m_persistentSigil.Destroyed = PersistentUtils.ReadBool(reader);
		}
        #endregion

		// Public Properties
		public GenericAbility Ability
		{
			get
			{	
				// A loaded ability takes precedence. Allocation from SigilData happens only on
				// first use when none exists, and the result is stored so later pulses reuse it.
				if (m_ability == null && !DataObject.IsNullOrEmpty(SigilData.Ability))
				{
					m_ability = AbilityManager.AllocateAbility(SigilData.Ability, gameObject, true);
				}
				
				return m_ability;
			}
		}
		
		public bool MustDieForCombatToEnd
		{
			get; private set;
		}
		
		public override void CacheComponents()
		{
			m_ovs = gameObject.GetComponent<OVS>();
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
		
			// The same handler is removed in OnyxDestroy, so OnTurnStart stops being called once
			// the object is destroyed.
			TacticalModeManager.SubscribeTurnStart(null, OnTurnStart);
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			
			TacticalModeManager.UnsubscribeTurnStart(null, OnTurnStart);
		}
		
		// Public Methods
		public void ActivateSigil(bool activate)
		{
			Activated = activate;
			m_attackTimer = SigilData.PulseTime;

			if (m_ovs)
			{
				if (activate)
				{
					m_ovs.NotifyEvent(OVSEvent.OnActivate);
				}
				else
				{
					m_ovs.NotifyEvent(OVSEvent.OnDeactivate);
				}
			}
			
			// This is only ever set to true; switching the sigil off or destroying it does not
			// clear it.
			if (activate && SigilData.MustDieForCombatToEnd)
			{
				MustDieForCombatToEnd = true;
			}
		}

		public void DestroySigil(GameObject destroyer)
		{
			ActivateSigil(false);
			Destroyed = true;
			
            // With no destroyer the method returns before the effect loop, so no death effects
            // play at all.
            if (destroyer == null)
			    return;
			 
            // Search out a sigil ward item.
			bool hasSigilWardItem = false;
			Inventory destroyerInventory = destroyer.GetComponent<Inventory>();
			if (destroyerInventory)
			{
				for(int i = 0; i < destroyerInventory.ItemList.Count; i++)
				{
					Item item = destroyerInventory.ItemList[i];
					// Only the first matching item is used, and just one unit of it is removed.
					if (item.ItemData.ID == SigilData.WardItem.ID)
					{
						hasSigilWardItem = true;
						destroyerInventory.RemoveItem(item, 1);
						break;
					}
				}
			}
			
			// Now kick off nice death effects.
			for (int i = 0; i < SigilData.DeathEffects.Length; i++)
			{
				SigilEffects effect = SigilData.DeathEffects[i];
				// Effects without CheckForWardItem always fire. Effects with it are skipped only
				// when a ward item was found and removed above.
				if (!(effect.CheckForWardItem && hasSigilWardItem))
				{
				    TriggerEffect(effect);
				}
			}
		}
		
        public void TriggerEffect(SigilEffects effect)
        {
            if (!string.IsNullOrEmpty(effect.SpawnedObject))
            {
                // The asset path is the effect's SpawnedObject with assets/ in front, and the
                // spawned object is placed at the sigil's position.
                GameObject obj = ResourceManager.LoadAsset("assets/" + effect.SpawnedObject, AssetBundleHint.Characters, true, RootObjectContainer.ContainerType.LocalScene) as GameObject;
                obj.transform.position = gameObject.transform.position;
            }
            
            if (!effect.Ability.IsEmpty())
            {
                GenericAbility gab = AbilityManager.AllocateAbility(effect.Ability, gameObject, true);
                if (gab != null)
                {
                    gab.CastImmediately(gameObject.transform.position);
                }
            }
        }

		protected override void OnyxUpdate() 
		{
			base.OnyxUpdate();
			
			// Time is tracked in tactical mode, so don't double count if we're tactical.
			if (!TacticalModeManager.IsInTacticalCombat())
			{
				OnTimeElapsed(Time.deltaTime);
			}
			
			// Outside combat this block runs only while the sigil is off, so it can then be
			// switched off only by a pulse that finds nobody in range. In tactical combat it runs
			// every frame, and each ActivateSigil call resets the timer and sends an OVS event.
			// The timer is not used there, because turn starts fire the pulses.
			if (!Activated || TacticalModeManager.IsInTacticalCombat())
			{
				// passesPrereqs starts true, so a null prerequisite list counts as passing.
				bool passesPrereqs = true;
				bool passesDistance = false;


				// Check for prereqs!
				if (SigilData.ActivationPrerequisites != null)
				{
					passesPrereqs = Prerequisites.PassesPrerequisites(this.gameObject,
					                                                  null,
					                                                  null,
					                                                  SigilData.ActivationPrerequisites,
					                                                  ExceptionMode.Catch);
				}
				
				// Player Distance	
				if (passesPrereqs)
				{
					List<PartyMember> activeMembers = PartyManager.Instance.GetActivePartyMembers();
					// The squared range is compared with squared 2D distances. Activation needs a
					// strictly smaller distance: with Range 5, a member exactly 5 away gives 25 <
					// 25, which is false, so the sigil stays off.
					float range = SigilData.Range * SigilData.Range;
					
					foreach (PartyMember member in activeMembers)
					{
						if (member == null)
							continue;
						
						float dist = Onyx.Math.Distance2DSquared(transform.position, member.transform.position);
						
						if (dist < range)
						{
							passesDistance = true;
							break;
						}
						
					}
				}
				
				if (passesPrereqs && passesDistance != false)
				{
					ActivateSigil(true);
				}
				else
				{
					ActivateSigil(false);
				}
			}
			
		}
		
		private void OnTurnStart(AIController sender)
		{
            // Destroyed sigils don't fire.
			if (this.Destroyed || !this.Activated)
			{
				return;
			}
			
			FirePulse();
		}

		public void OnTimeElapsed(float deltaTime)
		{
		    // Destroyed sigils don't fire.
			if (this.Destroyed)
			{
				return;
			}
		
			if (Activated)
			{
			    // Don't fire while in dialogs, cutscenes.
				if (Cutscene.CutsceneActive || ConversationManager.Instance.IsConversationOrSIRunning())
				    return;
			
				// For example, with PulseTime 3 and 0.5 s frames, the timer reaches 0 on the sixth
				// frame. FirePulse then resets it to 3, and the sigil switches off if nobody was
				// in range.
				m_attackTimer -= deltaTime;
				if (m_attackTimer <= 0.0f)
				{
				    // True if pulse happened.
					if (!FirePulse())
					{
						ActivateSigil(false);
					}
				}
			}
		}
		
		public bool FirePulse()
		{
			m_attackTimer = SigilData.PulseTime;
			List<PartyMember> activeMembers = PartyManager.Instance.GetActivePartyMembers();
			float range = SigilData.Range * SigilData.Range;
			// pulseFired turns false as soon as any non-null member is within range. So the method
			// returns true exactly when someone is in range, even if every such member was dead,
			// unconscious or warded and nothing was cast. Unlike activation, a member at exactly
			// Range counts, because 25 > 25 is false for Range 5.
			bool pulseFired = true;

			for (int i = 0; i < activeMembers.Count; ++i)
			{
			    PartyMember member = activeMembers[i];
                
				if (member == null)
					continue;
				
				float dist = Onyx.Math.Distance2DSquared(transform.position, member.transform.position);
				
				if (dist > range)
					continue;

				pulseFired = false;
				
				Health memberHealth = member.GetComponent<Health>();
				// A member with no Health component is not skipped; only one that reports dead or
				// unconscious is passed over.
				if (memberHealth && (memberHealth.IsDead || memberHealth.IsUnconscious))
				    continue;
				    
                // If we have a ward item, we're immune.
				Inventory memberInventory = member.GetComponent<Inventory>();
				if (memberInventory && memberInventory.Contains(SigilData.WardItem))
				    continue;

				if (Ability != null)
				{
			        Ability.CastImmediately(member.gameObject);
				}
			}
			
			return !pulseFired;
		}

		public void PostLoad()
		{
			if (m_ability != null)
			{
				// Abilities rebuilt in LoadVersion2 come from Activator.CreateInstance with no
				// owner, so the owner is restored here after loading.
				m_ability.Owner = gameObject;
			}
		}
		
		// Persistent Data
		[Serializable]
		private class PersistentData
		{
			[System.NonSerialized]
			public bool Activated;
			[System.NonSerialized]
			public bool Destroyed;
			[System.NonSerialized]
			public GenericAbility m_ability = null;
		}
	}
}
