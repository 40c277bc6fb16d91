/*
 * Attaches behaviour to a scene object that stands for an equippable item, linking it to that item
 * and its game data and reacting while the item is worn. On equip it hooks the wearer's
 * CharacterStats attack, hit, miss and kill events. Each event passes through ValidateAttack, so
 * only the item's own weapon attack counts, and then plays chatter or runs a script event. On
 * unequip it drops those hooks and moves back under the cross-scene root container. Its one saved
 * value, the WantsToTalk flag, has binary and JSON save paths, and binary load is dispatched by
 * version number.
 */
using UnityEngine;
using Onyx;
using Game.GameData;
using System;
using System.Text;
using Newtonsoft.Json;
using System.IO;

namespace Game
{
    [Serializable]
    [ScriptEventType( ScriptEvent.ScriptEvents.OnTalkingItemKill, 
                      ScriptEvent.ScriptEvents.OnTalkingItemEquip, 
                      ScriptEvent.ScriptEvents.OnTalkingItemUnequip )]
    public class TalkingItem : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Returned by GetTypeID; SaveLoadManager.GetObjectTypeForIPersistentGuid maps such type
        /// ids back to a type when reading saves, so this value has to stay fixed for existing
        /// saves to resolve.
        /// </summary>
        public static readonly Guid TypeID = new Guid( "45edbfa5-322d-4c8a-ab1c-00d989caa338" );
        /// <summary>
        /// Load accepts only version 1, so raising this value needs a matching case and reader in
        /// Load.
        /// </summary>
        public const int SaveVersion = 1;
        /// <summary>
        /// Holds the version given to the last binary Load; LoadJson leaves it unchanged.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;
        // Inspector
        public ConversationReference Conversation;
        // Property
        public Equippable Item { get; set; }
        public GameData.TalkingItemComponent GameData { get; set; }
        // Components
        private ScriptEvent m_scriptEvent;
        /// <summary>
        /// Character this object is parented to while equipped. NotifyEquipped sets it and
        /// NotifyUnequipped clears it, and Owner and UnsubscribeEvents read it to find the
        /// CharacterStats to unhook.
        /// </summary>
        private GameObject m_equippedCharacter;
        // custom state
        [HideInInspector]
        private PersistentData m_persistentTalkingItem = new PersistentData();
        /// <summary>
        /// Holds the state that Save, SaveJson and LoadVersion1 read and write; the WantsToTalk
        /// property forwards straight to it.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public bool WantsToTalk = false;
        }

        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual Int32 GetSaveVersion()
        {
            return SaveVersion;
        }

        public bool WantsToTalk
        {
            get
            {
                return m_persistentTalkingItem.WantsToTalk;
            }
            set
            {
                m_persistentTalkingItem.WantsToTalk = value;
            }
        }

        public virtual void PreSave()
        {
        }

        public virtual void PostLoad()
        {
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Writes only the WantsToTalk flag, and LoadVersion1 reads back exactly one bool, so the
        /// two must change together.
        /// </summary>
        public virtual void Save( BinaryWriter writer )
        {
            PersistentUtils.WriteBool( writer, m_persistentTalkingItem.WantsToTalk );
        }

        public virtual void SaveJson( StringBuilder writer )
        {
            PersistentUtils.WriteJsonBool( writer, "WantsToTalk", m_persistentTalkingItem.WantsToTalk );
        }

        /// <summary>
        /// Registers with SaveLoadManager before parsing, then picks a reader by version; any
        /// version other than 1 throws, so loading this object stops at an unknown version.
        /// </summary>
        public virtual void Load( BinaryReader reader, Int32 version )
        {
            // store off the version number anyways, for clients to look at later.
            m_loadVersion = version;

            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );

            switch( m_loadVersion )
            {
                case( 1 ): 
                    {
                        LoadVersion1( reader );
                    }
                    break;
                default:
                    throw new System.Exception( "Invalid version number " + version + " passed into TalkingItem." );
            }
        }

        /// <summary>
        /// Reads nothing from jsonReader, so WantsToTalk keeps its current value; the object is
        /// only registered as loaded at the current SaveVersion.
        /// </summary>
        public virtual void LoadJson( Newtonsoft.Json.JsonTextReader jsonReader )
        {
            // Do not set m_loadVersion because we are not restoring an older save formed into a newer save
            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, SaveVersion );
        }

        private void LoadVersion1( BinaryReader reader )
        {
            m_persistentTalkingItem.WantsToTalk = PersistentUtils.ReadBool( reader );
        }

        /// <summary>
        /// The ScriptEvent may be absent, which is why every ExecuteScript call below first checks
        /// m_scriptEvent.
        /// </summary>
        public override void CacheComponents()
        {
            base.CacheComponents();

            m_scriptEvent = GetComponent<ScriptEvent>();
        }

        /// <summary>
        /// Removes the CharacterStats handlers so the wearer's events stop calling into this
        /// destroyed component.
        /// </summary>
        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            UnsubscribeEvents();
        }
        /// <summary>
        /// Called by TalkingItemManager.CreateTalkingItemObject right after spawning;
        /// ValidateAttack, IsWeapon, Owner and the soulbind queries all depend on Item being set
        /// here.
        /// </summary>
        public void Initialize( Equippable equippable, GameData.TalkingItemComponent gameData )
        {
            Item = equippable;
            GameData = gameData;
        }

        /// <summary>
        /// The user argument is not used. The conversation is started with this object's own
        /// GameObject, and nothing happens when Conversation is null or empty.
        /// </summary>
        public void StartConversation( GameObject user )
        {
            if( !DataReference.IsNullOrEmpty(Conversation) )
                ConversationManager.Instance.StartConversation(Conversation.ID, this.gameObject );
        }

        /// <summary>
        /// Returns 0 when there is no item or the item has no Soulbind, which callers cannot tell
        /// apart from a real stage 0.
        /// </summary>
        public int GetSoulbindStage()
        {
            if( Item != null && Item.Soulbind != null )
                return Item.Soulbind.GetUnlockLevel();

            return 0;
        }

        public int GetSoulbindProgress( GameData.SoulbindUnlockType type )
        {
            if( Item != null && Item.Soulbind != null )
                return Item.Soulbind.GetUnlockProgress( type );

            return 0;
        }

        /// <summary>
        /// ValidateAttack depends on this, so items that are not weapons never react to combat
        /// events.
        /// </summary>
        public bool IsWeapon
        {
            get { return Item is Weapon; }
        }

        /// <summary>
        /// Prefers the character the item is equipped on. Otherwise it falls back to the object of
        /// the inventory holding the item, and it returns null when neither is known.
        /// </summary>
        public GameObject Owner
        {
            get
            {
                if( m_equippedCharacter != null )
                    return m_equippedCharacter;

                if( Item != null && Item.StoredInventory != null )
                    return Item.StoredInventory.GetGameObject();

                return null;
            }
        }

        /// <summary>
        /// Hooked to CharacterStats.OnKill in NotifyEquipped. Unlike the other combat handlers, it
        /// also runs the OnTalkingItemKill script event after the kill chatter.
        /// </summary>
        public void NotifyKill( GameObject source, CombatEventArgs args )
        {
            // is this damage from our attack?
            if( !ValidateAttack( args.Damage ) )
                return;

            ChatterManager.Instance.StartSoundSetChatter( Game.GameData.ChatterEventType.Kill, this.gameObject, false );

            // perform script events defined on this talking item
            if( m_scriptEvent )
                m_scriptEvent.ExecuteScript( ScriptEvent.ScriptEvents.OnTalkingItemKill );

            return;
        }

        /// <summary>
        /// Hooked to OnAttackEnter; plays AttackGrunt chatter, but only for this item's own attack.
        /// </summary>
        public void NotifyAttack( GameObject source, CombatEventArgs args )
        {
            // is this damage from our attack?
            if( !ValidateAttack( args.Damage ) )
                return;

            ChatterManager.Instance.StartSoundSetChatter( Game.GameData.ChatterEventType.AttackGrunt, this.gameObject, false );
            return;
        }

        /// <summary>
        /// Only critical hits from this item's attack produce chatter; ordinary hits are ignored.
        /// </summary>
        public void NotifyHit( GameObject source, CombatEventArgs args )
        {
            // is this damage from our attack?
            if( !ValidateAttack( args.Damage ) )
                return;

            if( args.Damage.IsCriticalHit )
                ChatterManager.Instance.StartSoundSetChatter( Game.GameData.ChatterEventType.CriticalHit, this.gameObject, false );

            return;
        }

        public void NotifyMiss( GameObject source, CombatEventArgs args )
        {
            // is this damage from our attack?
            if( !ValidateAttack( args.Damage ) )
                return;

            // A miss counts as critical when the raw roll plus accuracy minus defense is below
            // zero. For example, accuracy 40 and defense 50 give -10: a raw roll of 5 gives -5 and
            // plays CriticalMiss, while a raw roll of 12 gives 2 and plays nothing.
            int damageRating = args.Damage.AccuracyRating - args.Damage.DefenseRating;
            if( args.Damage.RawHitRoll + damageRating < 0 )
                ChatterManager.Instance.StartSoundSetChatter( Game.GameData.ChatterEventType.CriticalMiss, this.gameObject, false );

            return;
        }

        /// <summary>
        /// Paperdoll targets return before anything changes, so they neither hook events nor run
        /// the equip script.
        /// </summary>
        public void NotifyEquipped( GameObject character )
        {
            // Equipping to paperdoll? Ignore
            if( Paperdoll.IsObjectPaperdoll( character ) )
                return;

            // A null character skips subscribing and reparenting but still reaches the equip
            // script below.
            if( character != null )
            {
                // Unhooks from any previous wearer first. This stops an earlier character's events
                // from still reaching this item, and stops a repeated equip from subscribing the
                // same handlers twice, which would make each event fire chatter twice.
                UnsubscribeEvents();

                m_equippedCharacter = character;
                CharacterStats characterStats = m_equippedCharacter.GetComponent<CharacterStats>();
                if( characterStats )
                {
                    characterStats.OnAttackEnter += NotifyAttack;
                    characterStats.OnAttackHits += NotifyHit;
                    characterStats.OnAttackMiss += NotifyMiss;
                    characterStats.OnKill += NotifyKill;
                }

                // Moving under the wearer at its origin makes this object follow the character.
                transform.parent = character.transform;
                transform.localPosition = Vector3.zero;
            }

            // trigger the equip event on this item
            if( m_scriptEvent )
                m_scriptEvent.ExecuteScript( ScriptEvent.ScriptEvents.OnTalkingItemEquip );
        }

        public void NotifyUnequipped( GameObject character )
        {
            // Equipping to paperdoll? Ignore
            if( Paperdoll.IsObjectPaperdoll( character ) )
                return;

            // Must run before m_equippedCharacter is cleared, because UnsubscribeEvents uses that
            // reference to find the CharacterStats.
            UnsubscribeEvents();
            m_equippedCharacter = null;

            // Returns the object to the cross-scene root container, the same parent
            // TalkingItemManager gives it when it is created.
            RootObjectContainer.GetRootObjectContainer( RootObjectContainer.ContainerType.CrossScene ).ParentGameObjectToRootContainer( this.gameObject );
            transform.localPosition = Vector3.zero;

            // trigger the unequip event on this item
            if( m_scriptEvent )
                m_scriptEvent.ExecuteScript( ScriptEvent.ScriptEvents.OnTalkingItemUnequip );
        }

        /// <summary>
        /// Accepts damage only when this item is a weapon and the damage's Attack is the very same
        /// object as the item's Attack. ReferenceEquals ignores any Equals override, so an
        /// equal-valued attack from another weapon does not count.
        /// </summary>
        public bool ValidateAttack( DamageInfo damageInfo )
        {
            if( damageInfo == null )
                return false;

            // Not a weapon? Not our attack
            if( !IsWeapon )
                return false;

            // Is this our attack?
            if( ReferenceEquals( damageInfo.Attack, Item.Attack ) )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Does nothing when no character is equipped or the wearer lacks CharacterStats. Removing
        /// a C# event handler that is not attached has no effect, so repeated calls are harmless.
        /// </summary>
        public void UnsubscribeEvents()
        {
            if( m_equippedCharacter != null )
            {
                CharacterStats characterStats = m_equippedCharacter.GetComponent<CharacterStats>();
                if( characterStats )
                {
                    characterStats.OnAttackEnter -= NotifyAttack;
                    characterStats.OnAttackHits -= NotifyHit;
                    characterStats.OnAttackMiss -= NotifyMiss;
                    characterStats.OnKill -= NotifyKill;
                }
            }
        }
    }
}
