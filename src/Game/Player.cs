/*
 * Turns mouse and key input into orders for the selected party members and keeps the cursor, drag
 * box, spell-shaping size, tactical movement line and turn previews in step with that input every
 * frame. OnyxUpdate runs everything in a fixed order: it cancels modes, handles drag selection,
 * refreshes the UI helpers, resolves clicks made while casting, then handles formation rotation
 * and IssueCommands. StartCastingInput or StartRetargetingInput fills a targeting state
 * (CastingAbility, CastingAttack, m_castPartyMember) that the cursor, range checks and click
 * handling read until CancelModes clears it. Selection groups, sea days, sailor tales, seen
 * captain sprites and the override speaker are kept in a nested object and saved in a versioned
 * binary layout. PreSave must flatten the groups before Save, and PostLoad rebuilds them after
 * Load.
 */
using Game.AI;
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
    [Serializable]
    public class Player : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Fixed identifier that GetTypeID hands to the persistence interface, so saved records can
        /// be matched to this type.
        /// </summary>
        public static readonly System.Guid TypeID = new System.Guid("385fc420-6746-4802-885c-bedbbf11f839");
        /// <summary>
        /// The version Save writes. It matches the highest case Load accepts, so a layout change
        /// needs a new LoadVersionN reader and a new case together with a higher number here.
        /// </summary>
        public const int SaveVersion = 4;

        /// <summary>
        /// The version passed to the last Load call. The switch in Load uses it to pick which
        /// LoadVersionN reader consumes the stream.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Holds the state that Save, SaveJson and the LoadVersionN readers handle by hand. Every
        /// field is marked NonSerialized, so the built-in serializers skip them and they are only
        /// stored through the explicit binary and JSON paths.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public System.Guid SessionID = new System.Guid("00000000-0000-0000-0000-000000000000");

            [NonSerialized]
            public List<int> m_selectionGroupCounts = new List<int>();

            [NonSerialized]
            public List<PartyMemberToken> m_selectionGroupTokens = new List<PartyMemberToken>();

            [NonSerialized]
            public List<string> m_worldMapCaptainSpritesSeen = new List<string>();

            [NonSerialized]
            public SpeakerGameData OverrideSpeaker = SpeakerGameData.Empty;

            [NonSerialized]
            public int DaysAtSea;

            [NonSerialized]
            public int SailorTales;
        }

        [HideInInspector]
        private PersistentData m_persistentPlayer = new PersistentData();

        /// <summary>
        /// ~0 sets every bit, so the mask starts out covering all layers.
        /// </summary>
        public LayerMask collision_layerMask = ~0;

        /// <summary>
        /// True from the start of a left-mouse drag, outside casting and outside the world map,
        /// until the drag ends. While it is set, OnyxUpdate keeps refreshing the lasso preview and
        /// IssueCommands issues no orders. CancelModes and OnyxEnable clear it.
        /// </summary>
        private bool m_isSelecting;
        /// <summary>
        /// Screen-space position where the drag began. PerformSelection sorts the two corners
        /// itself, so this does not have to be the smaller one.
        /// </summary>
        private Vector3 m_dragSelectMin = Vector3.zero;
        /// <summary>
        /// Current mouse position during a drag, refreshed every frame while m_isSelecting is set.
        /// </summary>
        private Vector3 m_dragSelectMax = Vector3.zero;

        /// <summary>
        /// Static, so it is shared by every Player instance. IssueCommands sets it each frame from
        /// the follow-cursor control, and Awake and Enable reset it so a new player never inherits
        /// a held state.
        /// </summary>
        public static bool MouseFollowActive = false;
        /// <summary>
        /// IssueCommands compares this against a squared 2D distance, so the value of 1 means the
        /// mouse must be at least one world unit from the last pick point before a follow move is
        /// issued.
        /// </summary>
        public static float MOUSE_FOLLOW_DISTANCE_THRESHOLD = 1f;

        /// <summary>
        /// Backing field for IsInForceAttackMode. The property setter also starts or ends the
        /// GameInput targeting mode, so change it through the property.
        /// </summary>
        private bool m_isInForceAttackMode;

        /// <summary>
        /// Empower flag given to StartCastingInput. It is passed on to AllocateCastAction when the
        /// cast is confirmed, and retargeting always resets it to false.
        /// </summary>
        private bool m_castEmpowered;
        /// <summary>
        /// The member whose attack is being targeted. It is null whenever no cast or retarget is
        /// active, and IsCastingAutoAttack dereferences it without a check.
        /// </summary>
        private PartyMember m_castPartyMember;

        private CharacterStats m_stats;
        private Mover m_mover;
        private Faction m_faction;

        /// <summary>
        /// Lets only one Confirm chatter play per selection. PartyMoveToPoint clears it after
        /// playing, and a new selection or a click on a member sets it again.
        /// </summary>
        private bool m_playMovementSound = true;
        /// <summary>
        /// Together with m_humorCounter, this counts how often the same member is selected first in
        /// a row. When ShouldPlaySelectedHumor reaches the threshold, the counter starts over.
        /// </summary>
        private PartyMember m_lastSelectedPartyMemberForHumor;
        private int m_humorCounter;
        /// <summary>
        /// Seconds gathered since the last analytics position report. It is reset to zero after
        /// each report, so reports come at most about once per second.
        /// </summary>
        private float m_movementTrackTime;
        /// <summary>
        /// Countdown of UpdateMovementLine calls before the tactical path is computed again. It is
        /// reset to 2, so the path is refreshed on every second call.
        /// </summary>
        private int m_movementLineUpdateTimer;
        /// <summary>
        /// Set while a next-turn preview for an auto-attack is shown, so the preview is created
        /// once per hover and the initiative is reset when the hover ends.
        /// </summary>
        private bool m_autoAttackPreviewShown;

        // NOTE: group identity
        private readonly PartyMemberToken[][] DefaultSelectionGroupTokens = new PartyMemberToken[][]
        {
            // Group one: focus on Primary Member 1
            new PartyMemberToken[]
            {
                new PartyMemberToken(PartyMemberType.Primary, 0),
            },
            
            // Group two: focus on Primary Member 2
            new PartyMemberToken[]
            {
                new PartyMemberToken(PartyMemberType.Primary, 1),
            },
            
            // Group three: focus on Primary Member 3
            new PartyMemberToken[]
            {
                new PartyMemberToken(PartyMemberType.Primary, 2),
            },
            
            // Group four: focus on Primary Member 4
            new PartyMemberToken[]
            {
                new PartyMemberToken(PartyMemberType.Primary, 3),
            },
            
            // Group five: focus on Primary Member 5
            new PartyMemberToken[]
            {
                new PartyMemberToken(PartyMemberType.Primary, 4),
            },
            
            // Group six: focus on Primary Member 6
            new PartyMemberToken[]
            {
                new PartyMemberToken(PartyMemberType.Primary, 5),
            },
            
            // Group seven: focus on Companion 1
            new PartyMemberToken[]
            {
                new PartyMemberToken(PartyMemberType.AnimalCompanion, 0),
            },
            
            // Group eight: focus on Companion 2
            new PartyMemberToken[]
            {
                new PartyMemberToken(PartyMemberType.AnimalCompanion, 1),
            },
            
            // Group nine: focus on Companion 3
            new PartyMemberToken[]
            {
                new PartyMemberToken(PartyMemberType.AnimalCompanion, 2),
            },
            
            // Group zero: focus on Companion 4
            new PartyMemberToken[]
            {
                new PartyMemberToken(PartyMemberType.AnimalCompanion, 3),
            },
        };

        /// <summary>
        /// One token list per hotkey group. It stays null until InitializeDefaultValues copies the
        /// ten default groups (six primary slots, then four companion slots) or PostLoad rebuilds
        /// the groups from a save. PreSave dereferences it, so it must be set before saving.
        /// </summary>
        public List<PartyMemberToken>[] SelectionGroups { get; set; }

        /// <summary>
        /// Lazily fetches the Faction component. Unity's overloaded bool test also treats a
        /// destroyed component as missing, so a replaced component is fetched again.
        /// </summary>
        public Faction Faction
        {
            get
            {
                if (!this.m_faction)
                {
                    this.m_faction = GetComponent<Faction>();
                }
                return this.m_faction;
            }
        }

        /// <summary>
        /// Lazily fetches PlayerInventory in the same way as Faction. Money reads and writes go
        /// through this property.
        /// </summary>
        public PlayerInventory Inventory
        {
            get
            {
                if (!this.m_inventory)
                {
                    this.m_inventory = GetComponent<PlayerInventory>();
                }
                return this.m_inventory;
            }
        }

        /// <summary>
        /// Shares m_stats with CacheComponents and CachePlayerGender, so whichever runs first fills
        /// the cache for the others.
        /// </summary>
        public CharacterStats Stats
        {
            get
            {
                if (!this.m_stats)
                {
                    this.m_stats = GetComponent<CharacterStats>();
                }
                return this.m_stats;
            }
        }

        /// <summary>
        /// Reused scratch list for ResolvePartyMemberFormation. Each member added here becomes an
        /// anchor that later members are placed around. It is cleared at the start of each call, so
        /// its contents only mean something during that call.
        /// </summary>
        private static List<PartyMember> s_anchoredPartyMembers = new List<PartyMember>();
        /// <summary>
        /// Holds one flag per selected member, in the same order as the list PartyMoveToPoint
        /// fetched. It records whether that member was already moving before the new order, and the
        /// later bunching and stagger loops skip those members.
        /// </summary>
        private static List<bool> s_isPartyMemberAlreadyMoving = new List<bool>();
        /// <summary>
        /// Holds the indices 0 to n-1 in shuffled order. PartyMoveToPoint uses them as per-member
        /// frame delays so members do not all start walking on the same frame.
        /// </summary>
        private static List<int> s_selectedMemberIndicesShuffled = new List<int>();

        #region Input / Control Mode

        /// <summary>
        /// Null for a plain attack target. It is non-null when the targeted attack comes from an
        /// ability, and UpdateShaping and the cast action use it.
        /// </summary>
        public GenericAbility CastingAbility
        {
            get;
            private set;
        }

        /// <summary>
        /// Non-null exactly while a cast or retarget started by this component is active.
        /// CancelCasting clears it together with CastingAbility and m_castPartyMember.
        /// </summary>
        public AttackBase CastingAttack
        {
            get;
            private set;
        }

        /// <summary>
        /// True when there is no ability and the targeted attack is the caster's primary or
        /// secondary weapon attack. It reads m_castPartyMember, so it is only meaningful while a
        /// cast is active.
        /// </summary>
        public bool IsCastingAutoAttack
        {
            get
            {
                return this.CastingAbility == null && (this.CastingAttack == this.m_castPartyMember.AIController.GetPrimaryAttack() || this.CastingAttack == this.m_castPartyMember.AIController.GetSecondaryAttack());
            }
        }

        /// <summary>
        /// Setting a start point always resets StartTransitMode to None, so a transit mode must be
        /// assigned after the point, not before it.
        /// </summary>
        public StartPointID StartPoint
        {
            get
            {
                return this.m_startPoint;
            }
            set
            {
                this.m_startPoint = value;
                this.StartTransitMode = WorldMapTransitMode.None;
            }
        }

        /// <summary>
        /// The current map's type, recorded by SetStartPoint. It is MapType.None when the current
        /// scene has no map entry.
        /// </summary>
        public MapType TransitionLastScene
        {
            get;
            private set;
        }

        /// <summary>
        /// True while the rotate-formation control is held after a press on reachable ground with
        /// no character under the cursor. OnyxUpdate clears it once the control is released.
        /// </summary>
        public bool RotatingFormation
        {
            get;
            set;
        }

        /// <summary>
        /// Becomes true only after the mouse has moved far enough from the pick point to define a
        /// direction. A short click therefore leaves the formation unrotated.
        /// </summary>
        public bool FormationRotated
        {
            get;
            set;
        }

        /// <summary>
        /// Point on the nav mesh where the move or rotate press happened. It is the pivot for
        /// rotation and the target for move orders.
        /// </summary>
        public Vector3 FormationRotationPickPosition
        {
            get;
            private set;
        }

        /// <summary>
        /// Horizontal, normalized direction from the pick point to the projected mouse. It starts
        /// as Vector3.forward.
        /// </summary>
        public Vector3 FormationRotationDirection
        {
            get;
            private set;
        }

        /// <summary>
        /// Rotation from Vector3.forward to FormationRotationDirection. It is kept as identity
        /// until the party is first rotated.
        /// </summary>
        public Quaternion FormationRotation
        {
            get;
            set;
        }

        /// <summary>
        /// While true, each OnyxUpdate cancels all modes and returns before any selection or order
        /// is handled. PartyMoveToPoint also ignores calls.
        /// </summary>
        public bool BlockPlayerInput
        {
            get;
            set;
        }

        private NavigationPath m_navPath = null;
        /// <summary>
        /// Length of the last tactical path minus the distance at which the mover stops. For
        /// example, a 12-unit path to attack a target from 3 units gives 9. It is 0 before any path
        /// has been computed.
        /// </summary>
        public float ProjectedDistance
        {
            get
            {
                return m_navPath == null ? 0f : m_navPath.PathDistance - m_arrivalDistance;
            }
        }

        /// <summary>
        /// A one-frame request. UpdateCursor clears it at its end, so a caller must set it again
        /// every frame before UpdateCursor runs to keep the advantage cursor.
        /// </summary>
        public bool WantsAttackAdvantageCursor
        {
            get;
            set;
        }

        #endregion

        #region Saving and loading

        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return Player.SaveVersion;
        }

        public Guid SessionID
        {
            get
            {
                return this.m_persistentPlayer.SessionID;
            }
            set
            {
                this.m_persistentPlayer.SessionID = value;
            }
        }

        /// <summary>
        /// Forwards to the persistent list. It is kept under the old field name so that PreSave,
        /// PostLoad and the loaders can use it like a field.
        /// </summary>
        private List<int> m_selectionGroupCounts
        {
            get
            {
                return this.m_persistentPlayer.m_selectionGroupCounts;
            }
            set
            {
                this.m_persistentPlayer.m_selectionGroupCounts = value;
            }
        }

        public List<PartyMemberToken> m_selectionGroupTokens
        {
            get
            {
                return this.m_persistentPlayer.m_selectionGroupTokens;
            }
            set
            {
                this.m_persistentPlayer.m_selectionGroupTokens = value;
            }
        }

        public List<string> m_worldMapCaptainSpritesSeen
        {
            get
            {
                return this.m_persistentPlayer.m_worldMapCaptainSpritesSeen;
            }
            set
            {
                this.m_persistentPlayer.m_worldMapCaptainSpritesSeen = value;
            }
        }

        public int DaysAtSea
        {
            get
            {
                return this.m_persistentPlayer.DaysAtSea;
            }
            set
            {
                this.m_persistentPlayer.DaysAtSea = value;
            }
        }

        public int SailorTales
        {
            get
            {
                return this.m_persistentPlayer.SailorTales;
            }
            set
            {
                this.m_persistentPlayer.SailorTales = value;
            }
        }

        public Game.GameData.SpeakerGameData OverrideSpeaker
        {
            get
            {
                return this.m_persistentPlayer.OverrideSpeaker;
            }
            set
            {
                this.m_persistentPlayer.OverrideSpeaker = value;
            }
        }

        /// <summary>
        /// Always true, so the player is written to every save.
        /// </summary>
        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Binary layout, version 4: SessionID; group count and each count; token count, then a
        /// token version and the token data for each token; sprite count and each name; DaysAtSea;
        /// SailorTales; override speaker ID. LoadVersion4 reads exactly this order, so the two must
        /// change together. The flattened lists are written as they are, so PreSave must run first.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteGuid(writer, this.m_persistentPlayer.SessionID);

            // NOTE: We write this list in two parts. The counts and the flattened list of tokens
            PersistentUtils.WriteInt(writer, this.m_persistentPlayer.m_selectionGroupCounts.Count);
            // Writes the count of each group, so that PostLoad can cut the flat token list back
            // into groups.
            for (int i = 0; i < this.m_persistentPlayer.m_selectionGroupCounts.Count; ++i)
            {
                PersistentUtils.WriteInt(writer, this.m_persistentPlayer.m_selectionGroupCounts[i]);
            }

            // Writes the total number of tokens across all groups. It equals the sum of the counts
            // written before it when PreSave has just run.
            PersistentUtils.WriteInt(writer, this.m_persistentPlayer.m_selectionGroupTokens.Count);
            for (int i = 0; i < this.m_persistentPlayer.m_selectionGroupTokens.Count; ++i)
            {
                // Each token carries its own version before its data, so that the loaders can pass
                // it to PartyMemberToken.Load and tokens can change format apart from the player.
                PersistentUtils.WriteInt(writer, this.m_persistentPlayer.m_selectionGroupTokens[i].GetSaveVersion());
                // Copies the token, runs PreSave on the copy and stores it back in the list before
                // saving. The saved element is therefore the one PreSave prepared, even if the
                // list hands out copies.
                PartyMemberToken token = this.m_persistentPlayer.m_selectionGroupTokens[i];
                token.PreSave();
                this.m_persistentPlayer.m_selectionGroupTokens[i] = token;
                this.m_persistentPlayer.m_selectionGroupTokens[i].Save(writer);
            }

            // Sprite names come after the tokens. Only the version 4 reader expects them.
            PersistentUtils.WriteInt(writer, this.m_persistentPlayer.m_worldMapCaptainSpritesSeen.Count);
            for (int i = 0; i < this.m_persistentPlayer.m_worldMapCaptainSpritesSeen.Count; ++i)
            {
                PersistentUtils.WriteString(writer, this.m_persistentPlayer.m_worldMapCaptainSpritesSeen[i]);
            }

            PersistentUtils.WriteInt(writer, this.m_persistentPlayer.DaysAtSea);
            PersistentUtils.WriteInt(writer, this.m_persistentPlayer.SailorTales);
            // A null speaker is written as Guid.Empty, so the reader always finds a GUID at the
            // end of the record.
            if (this.m_persistentPlayer.OverrideSpeaker != null)
            {
                PersistentUtils.WriteGuid(writer, this.m_persistentPlayer.OverrideSpeaker.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, Guid.Empty);
            }
        }

        /// <summary>
        /// Writes the same fields as Save as named JSON values. A comma goes between entries and
        /// before every array element except the first, so there is no trailing comma. The braces
        /// that enclose the record are not written here.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonGuid(writer, "SessionID", m_persistentPlayer.SessionID);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "m_selectionGroupCounts");
            for (int i = 0; i < this.m_persistentPlayer.m_selectionGroupCounts.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }

                PersistentUtils.WriteJsonArrayValue(writer, this.m_persistentPlayer.m_selectionGroupCounts[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "m_selectionGroupTokens");
            for (int j = 0; j < this.m_persistentPlayer.m_selectionGroupTokens.Count; ++j)
            {
                if (j != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }

                // Each token's JSON goes inside its own object braces, after the same copy,
                // PreSave and write-back step the binary Save uses.
                PersistentUtils.WriteJsonObjectBegin(writer);
                PartyMemberToken token = this.m_persistentPlayer.m_selectionGroupTokens[j];
                token.PreSave();
                this.m_persistentPlayer.m_selectionGroupTokens[j] = token;
                this.m_persistentPlayer.m_selectionGroupTokens[j].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "m_worldMapCaptainSpritesSeen");
            for (int k = 0; k < this.m_persistentPlayer.m_worldMapCaptainSpritesSeen.Count; ++k)
            {
                if (k != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }

                // The names are already strings, so ToString only passes them on to
                // WriteJsonArrayValue.
                PersistentUtils.WriteJsonArrayValue(writer, this.m_persistentPlayer.m_worldMapCaptainSpritesSeen[k].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "DaysAtSea", this.m_persistentPlayer.DaysAtSea);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "SailorTales", this.m_persistentPlayer.SailorTales);
            PersistentUtils.WriteJsonComma(writer);
            if (this.m_persistentPlayer.OverrideSpeaker != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "OverrideSpeaker", this.m_persistentPlayer.OverrideSpeaker.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "OverrideSpeaker", Guid.Empty);
            }
        }

        /// <summary>
        /// Registers the object with SaveLoadManager before reading, then lets the version pick the
        /// reader. Any version outside 1 to 4, including 0 or a newer number, throws instead of
        /// reading a layout it does not know.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 4:
                    this.LoadVersion4(reader);
                    break;
                case 3:
                    this.LoadVersion3(reader);
                    break;
                case 2:
                    this.LoadVersion2(reader);
                    break;
                case 1:
                    this.LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into Player.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Reads the full version 4 layout in the same order Save writes it. Every list is cleared
        /// first, so loading into an existing player replaces its data instead of appending to it.
        /// </summary>
        private void LoadVersion4(BinaryReader reader)
        {
            this.m_persistentPlayer.SessionID = PersistentUtils.ReadGuid(reader);

            this.m_selectionGroupCounts.Clear();
            int selectionGroupCountCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < selectionGroupCountCount; ++i)
            {
                // Adds straight to the persistent list, which is the same list the cleared wrapper
                // property returns.
                this.m_persistentPlayer.m_selectionGroupCounts.Add(PersistentUtils.ReadInt(reader));
            }

            this.m_selectionGroupTokens.Clear();
            int selectionGroupTokenCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < selectionGroupTokenCount; ++i)
            {
                // The token's own version comes before its data and tells PartyMemberToken.Load
                // how to parse it.
                int tokenVersion = PersistentUtils.ReadInt(reader);
                PartyMemberToken token = new PartyMemberToken();
                token.Load(reader, tokenVersion);
                this.m_persistentPlayer.m_selectionGroupTokens.Add(token);
            }

            this.m_worldMapCaptainSpritesSeen.Clear();
            int worldMapCaptainSpritesSeenCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < worldMapCaptainSpritesSeenCount; ++i)
            {
                this.m_persistentPlayer.m_worldMapCaptainSpritesSeen.Add(PersistentUtils.ReadString(reader));
            }

            this.m_persistentPlayer.DaysAtSea = PersistentUtils.ReadInt(reader);
            this.m_persistentPlayer.SailorTales = PersistentUtils.ReadInt(reader);

            // Resolves the saved GUID through ResourceManager. The result is cast with 'as', so an
            // ID that resolves to nothing or to another type leads to the Empty fallback.
            this.m_persistentPlayer.OverrideSpeaker = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SpeakerGameData;
            if (this.m_persistentPlayer.OverrideSpeaker == null)
            {
                this.m_persistentPlayer.OverrideSpeaker = SpeakerGameData.Empty;
            }
        }

        /// <summary>
        /// The version 3 layout matches version 4 without the captain sprite list.
        /// m_worldMapCaptainSpritesSeen is neither cleared nor read here, so it keeps whatever the
        /// object already held.
        /// </summary>
        private void LoadVersion3(BinaryReader reader)
        {
            this.m_persistentPlayer.SessionID = PersistentUtils.ReadGuid(reader);

            this.m_selectionGroupCounts.Clear();
            int selectionGroupCountCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < selectionGroupCountCount; ++i)
            {
                this.m_persistentPlayer.m_selectionGroupCounts.Add(PersistentUtils.ReadInt(reader));
            }

            this.m_selectionGroupTokens.Clear();
            int selectionGroupTokenCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < selectionGroupTokenCount; ++i)
            {
                int tokenVersion = PersistentUtils.ReadInt(reader);
                PartyMemberToken token = new PartyMemberToken();
                token.Load(reader, tokenVersion);
                this.m_persistentPlayer.m_selectionGroupTokens.Add(token);
            }

            this.m_persistentPlayer.DaysAtSea = PersistentUtils.ReadInt(reader);
            this.m_persistentPlayer.SailorTales = PersistentUtils.ReadInt(reader);

            this.m_persistentPlayer.OverrideSpeaker = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SpeakerGameData;
            if (this.m_persistentPlayer.OverrideSpeaker == null)
            {
                this.m_persistentPlayer.OverrideSpeaker = SpeakerGameData.Empty;
            }
        }

        /// <summary>
        /// The version 2 layout ends after SailorTales. OverrideSpeaker and the captain sprite list
        /// keep their current values.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            this.m_persistentPlayer.SessionID = PersistentUtils.ReadGuid(reader);

            this.m_selectionGroupCounts.Clear();
            int selectionGroupCountCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < selectionGroupCountCount; ++i)
            {
                this.m_persistentPlayer.m_selectionGroupCounts.Add(PersistentUtils.ReadInt(reader));
            }

            this.m_selectionGroupTokens.Clear();
            int selectionGroupTokenCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < selectionGroupTokenCount; ++i)
            {
                int tokenVersion = PersistentUtils.ReadInt(reader);
                PartyMemberToken token = new PartyMemberToken();
                token.Load(reader, tokenVersion);
                this.m_persistentPlayer.m_selectionGroupTokens.Add(token);
            }

            this.m_persistentPlayer.DaysAtSea = PersistentUtils.ReadInt(reader);
            this.m_persistentPlayer.SailorTales = PersistentUtils.ReadInt(reader);
        }

        /// <summary>
        /// The version 1 layout holds only the session ID, the group counts and the tokens.
        /// DaysAtSea, SailorTales, OverrideSpeaker and the sprite list are not touched.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            this.m_persistentPlayer.SessionID = PersistentUtils.ReadGuid(reader);

            this.m_selectionGroupCounts.Clear();
            int selectionGroupCountCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < selectionGroupCountCount; ++i)
            {
                this.m_persistentPlayer.m_selectionGroupCounts.Add(PersistentUtils.ReadInt(reader));
            }

            this.m_selectionGroupTokens.Clear();
            int selectionGroupTokenCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < selectionGroupTokenCount; ++i)
            {
                int tokenVersion = PersistentUtils.ReadInt(reader);
                PartyMemberToken token = new PartyMemberToken();
                token.Load(reader, tokenVersion);
                this.m_persistentPlayer.m_selectionGroupTokens.Add(token);
            }
        }

        /// <summary>
        /// Must run after Load. It cuts the flat token list back into groups using the counts, for
        /// example counts [1, 2, 0] and tokens [A, B, C] give groups [A], [B, C] and []. The counts
        /// must add up to no more than the number of tokens, or indexing fails. Both flat lists are
        /// emptied afterwards, so the next save needs PreSave again.
        /// </summary>
        public void PostLoad()
        {
            int tokenIndex = 0;

            this.SelectionGroups = new List<PartyMemberToken>[this.m_selectionGroupCounts.Count];
            for (int i = 0; i < this.m_selectionGroupCounts.Count; ++i)
            {
                this.SelectionGroups[i] = new List<PartyMemberToken>();

                int tokenCount = this.m_selectionGroupCounts[i];
                for (int j = 0; j < tokenCount; ++j)
                {
                    this.SelectionGroups[i].Add(this.m_selectionGroupTokens[tokenIndex + j]);
                }

                // Moves the read position past this group's tokens, so the next group starts where
                // this one ended.
                tokenIndex += tokenCount;
            }

            this.m_selectionGroupCounts.Clear();
            this.m_selectionGroupTokens.Clear();

            // Force camera control locked to the start location relative to the player party
            Camera mainCamera = OnyxMainCamera.MainCamera;
            // Both the camera and its CameraControl are optional, so a scene without them loads
            // without snapping the view.
            if (mainCamera != null)
            {
                CameraControl cameraControl = mainCamera.GetComponent<CameraControl>();
                if (cameraControl != null)
                {
                    cameraControl.FocusOnPlayer(0);
                }
            }

            // The loaded character's gender is pushed to StringTableManager so that gendered text
            // matches the loaded player.
            this.CachePlayerGender();
        }
        #endregion //Saving and loading

        /// <summary>
        /// Clears formation, force-attack and mouse-follow state so nothing from a previous scene
        /// survives. It becomes the global player only when the component is enabled. A disabled
        /// one registers later through OnyxEnable.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            this.IsInForceAttackMode = false;
            this.RotatingFormation = false;
            this.FormationRotated = false;
            this.FormationRotationPickPosition = Vector3.zero;
            this.FormationRotationDirection = Vector3.forward;
            this.FormationRotation = Quaternion.identity;
            MouseFollowActive = false;

            if (this.enabled)
            {
                this.SetAsGlobalPlayer();
            }
        }

        /// <summary>
        /// Unsubscribes the current global player's handler before subscribing this one, even when
        /// that player is this component. Repeated calls from Awake, InitializeDefaultValues and
        /// Enable therefore replace the handler instead of stacking it. It then tags the game
        /// object as the special Player instance.
        /// </summary>
        private void SetAsGlobalPlayer()
        {
            if (GameState.PlayerCharacter != null)
            {
                PartyManager.OnAnySelectionChanged.Unsubscribe(GameState.PlayerCharacter.OnSelectionChanged);
                GameState.PlayerCharacter = null;
            }

            PartyManager.OnAnySelectionChanged.Subscribe(this.OnSelectionChanged);
            GameState.PlayerCharacter = this;
            SpecialCharacterInstanceID.Add(base.gameObject, SpecialCharacterInstanceID.SpecialCharacterInstance.Player);
        }

        /// <summary>
        /// Fills m_stats and m_mover up front. GetPositionOnNavMesh, IsMouseOnWalkMesh and the
        /// reachability checks pass m_mover straight to the nav-mesh helpers.
        /// </summary>
        public override void CacheComponents()
        {
            base.CacheComponents();
            this.m_stats = GetComponent<CharacterStats>();
            this.m_mover = GetComponent<Mover>();
        }

        /// <summary>
        /// Builds the ten default selection groups only when none exist, so groups from a load are
        /// kept. Each group is a new list holding the default tokens, and editing a group later
        /// does not change the default arrays. A new SessionID is drawn on every call.
        /// </summary>
        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();

            if (this.enabled)
            {
                this.SetAsGlobalPlayer();
            }

            if (this.SelectionGroups == null)
            {
                this.SelectionGroups = new List<PartyMemberToken>[this.DefaultSelectionGroupTokens.Length];
                for (int i = 0; i < this.SelectionGroups.Length; ++i)
                {
                    this.SelectionGroups[i] = new List<PartyMemberToken>();
                    for (int j = 0; j < this.DefaultSelectionGroupTokens[i].Length; ++j)
                    {
                        this.SelectionGroups[i].Add(this.DefaultSelectionGroupTokens[i][j]);
                    }
                }
            }

            this.SessionID = System.Guid.NewGuid();
        }

        /// <summary>
        /// Resets transient input state before registering, so a re-enabled player does not resume
        /// an old drag, rotation or mouse-follow. The gender cache is refreshed for the string
        /// tables.
        /// </summary>
        protected override void OnyxEnable()
        {
            this.RotatingFormation = false;
            this.FormationRotated = false;
            MouseFollowActive = false;
            this.m_isSelecting = false;

            this.SetAsGlobalPlayer();
            this.CachePlayerGender();

            base.OnyxEnable();
        }

        /// <summary>
        /// UnsubscribeSafe tolerates a handler that is not currently subscribed, because a disabled
        /// component may never have subscribed.
        /// </summary>
        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            OnyxEventUtility.UnsubscribeSafe<System.Action>(PartyManager.OnAnySelectionChanged, this.OnSelectionChanged);
        }

        /// <summary>
        /// Uses the cached CharacterStats when there is one, and otherwise fetches it once. If
        /// neither exists, the string table gender stays unchanged.
        /// </summary>
        private void CachePlayerGender()
        {
            if (this.m_stats)
            {
                StringTableManager.PlayerGender = this.m_stats.Gender;
                return;
            }

            this.m_stats = GetComponent<CharacterStats>();
            if (this.m_stats)
            {
                StringTableManager.PlayerGender = this.m_stats.Gender;
            }
        }

        /// <summary>
        /// Flattens SelectionGroups into the persistent counts and tokens that Save and SaveJson
        /// write. Call it right before either one, because PostLoad empties those lists.
        /// SelectionGroups must not be null here.
        /// </summary>
        public void PreSave()
        {
            this.m_selectionGroupCounts.Clear();
            this.m_selectionGroupTokens.Clear();

            for(int i = 0; i < this.SelectionGroups.Length; ++i)
            {
                List<PartyMemberToken> group = this.SelectionGroups[i];
                this.m_selectionGroupCounts.Add(group.Count);
                for(int j = 0; j < group.Count; ++j)
                {
                    this.m_selectionGroupTokens.Add(group[j]);
                }
            }
        }

        /// <summary>
        /// Checked in order: an advantage-cursor request wins. Next, in round-based tactical mode
        /// with exactly one selected member who has no action left while in tactical combat, the
        /// no-action-point cursor is shown. Otherwise the plain Attack cursor is used.
        /// </summary>
        GameCursor.CursorType GetAttackCursor()
        {
            if (this.WantsAttackAdvantageCursor)
            {
                return GameCursor.CursorType.AttackAdvantage;
            }

            if ((GameState.Option.TacticalMode == Game.GameData.TacticalMode.RoundBased) && (PartyManager.Instance.GetSelectedPartyMembers().Count == 1))
            {
                AIController ai = PartyManager.Instance.GetSelectedPartyMembers()[0].AIController;
                if (!ai.AvailableAction && TacticalModeManager.IsInTacticalCombat(ai))
                {
                    return GameCursor.CursorType.AttackNoActionPoint;
                }
            }

            return GameCursor.CursorType.Attack;
        }

        /// <summary>
        /// Chooses DesiredCursor through a priority chain where the first matching case wins:
        /// empowering, invalid cast target, mouse over UI, drag selecting, force attack, casting or
        /// retargeting, formation rotation, mouse follow, then what is under the cursor.
        /// Multiselect modifiers then turn a Normal cursor into add or subtract, and the one-frame
        /// advantage request is cleared.
        /// </summary>
        public void UpdateCursor()
        {
            if (GameCursor.CurrentMode == GameCursor.InputMode.Empowering)
            {
                // Empowering sets UiCursor rather than DesiredCursor and skips the modifier and
                // advantage-request handling at the end of this method.
                GameCursor.UiCursor = GameCursor.CursorType.Empower;
                return;
            }

            // An ability that is no longer ready for UI ends every mode at once. The checks after
            // this then run with the targeting state already cleared.
            if (((IsCasting() && (this.CastingAbility != null))) && (!this.CastingAbility.ReadyForUI))
            {
                CancelModes(true);
            }

            // An ability that refuses the character under the cursor shows NoWalk right away. This
            // check runs before the UI check, so it applies even over UI.
            if (IsCasting() && this.CastingAbility != null && !this.CastingAbility.IsValidTarget(GameCursor.CharacterUnderCursor))
            {
                GameCursor.DesiredCursor = GameCursor.CursorType.NoWalk;
                return;
            }

            // Check to see if mouse is over UI
            if (InGameUIManager.MouseOverUI)
            {
                // Over UI, the cursor defaults to Normal. A cast still shows the result of
                // GetCanCastCurrentAbility, and an auto-attack target still shows the attack
                // cursor.
                GameCursor.DesiredCursor = GameCursor.CursorType.Normal;

                if (IsCastingOrRetargeting())
                {
                    GameCursor.DesiredCursor = GetCursorForCastingStatus(this.GetCanCastCurrentAbility());
                    if (IsCastingAutoAttack)
                    {
                        GameCursor.DesiredCursor = this.GetAttackCursor();
                    }
                }

                return;
            }

            if (this.m_isSelecting)
            {
                GameCursor.DesiredCursor = GameCursor.CursorType.Normal;
            }
            else if (this.IsInForceAttackMode)
            {
                // In force-attack mode, a character without Health, one that cannot be targeted by
                // the cursor, or one of the selected members shows NoWalk. Empty ground shows the
                // attack cursor.
                if (GameCursor.CharacterUnderCursor != null)
                {
                    Health health = GameCursor.CharacterUnderCursor.GetComponent<Health>();
                    if (health == null || !health.IsTargetableByCursor() || PartyManager.Instance.IsSelectedPartyMember(GameCursor.CharacterUnderCursor))
                    {
                        GameCursor.DesiredCursor = GameCursor.CursorType.NoWalk;
                    }
                    else
                    {
                        GameCursor.DesiredCursor = this.GetAttackCursor();
                    }
                }
                else
                {
                    GameCursor.DesiredCursor = this.GetAttackCursor();
                }
            }
            else if (IsCastingOrRetargeting())
            {
                // The cast status is turned into a cursor first. An auto-attack then replaces it
                // with the attack cursor, because GetCanCastCurrentAbility always reports
                // auto-attacks as Valid.
                GameCursor.DesiredCursor = GetCursorForCastingStatus(this.GetCanCastCurrentAbility());

                if (this.IsCastingAutoAttack)
                {
                    GameCursor.DesiredCursor = this.GetAttackCursor();
                }
            }
            else if (RotatingFormation)
            {
                GameCursor.DesiredCursor = GameCursor.CursorType.RotateFormation;
            }
            else if (MouseFollowActive)
            {
                // The arrow points from the selected party's center, or from the player when
                // nothing is selected, toward the mouse. Both points are taken in screen space, so
                // the arrow matches what the player sees regardless of camera angle.
                Vector3 pivotPosition = transform.position;

                List<GameObject> partyMembers = PartyManager.Instance.GetSelectedPartyMemberGameObjects();
                if (partyMembers.Count > 0)
                {
                    pivotPosition = PartyManager.Instance.GetSelectedPartyCenter();
                }

                Camera cam = OnyxMainCamera.MainCamera;
                Vector2 mouseToParty = cam.WorldToScreenPoint(GameInput.WorldMousePosition) - cam.WorldToScreenPoint(pivotPosition);
                // Splits the full circle into 16 sectors of 22.5 degrees, one for each directional
                // cursor that follows NormalN.
                const float circle = 360f * Mathf.Deg2Rad;
                const float unit = circle / 16f;

                float angle = Mathf.Atan2(mouseToParty.y, mouseToParty.x);
                // Shifting by half a sector centers each sector on its direction. For example,
                // straight right (0 degrees) becomes -11.25 degrees, and divided by 22.5 that
                // gives -0.5, which rounds up to 0.
                angle -= unit / 2;

                int indexFromDown = Mathf.CeilToInt(angle / unit);

                // Counts clockwise from screen-up. Right gives (0 + 20) % 16 = 4, up (90 degrees,
                // ceil of 3.5 is 4) gives 16 % 16 = 0, down gives 8 and left gives 12. The
                // quotient stays within -8 to 8, so adding 20 keeps the value positive before the
                // modulo.
                int index = ((-indexFromDown) + 16 + 4) % 16;

                // Relies on the 16 directional cursor types being consecutive, starting at
                // NormalN.
                GameCursor.DesiredCursor = GameCursor.CursorType.NormalN + index;
            }
            else
            {
                GameObject cursorsObject = GameCursor.ObjectUnderCursor;
                if (cursorsObject)
                {
                    Usable usable = cursorsObject.GetComponent<Usable>();
                    WorldMapUsable wmUsable = cursorsObject.GetComponent<WorldMapUsable>();
                    Faction faction = cursorsObject.GetComponent<Faction>();
                    Health health = cursorsObject.GetComponent<Health>();
                    Destructible destructible = cursorsObject.GetComponent<Destructible>();
                    Collider2D usableCollider = cursorsObject.GetComponent<Collider2D>();
                    PartyMember partyMember = cursorsObject.GetComponent<PartyMember>();

                    // World-map usables define their own hover cursor and skip every party-based
                    // rule below.
                    if (wmUsable != null)
                    {
                        GameCursor.DesiredCursor = wmUsable.HoverCursor;
                    }
                    else
                    {
                        // With nothing selected, only party members get the Normal cursor (so they
                        // can be clicked to select). Everything else shows NoWalk.
                        if (!PartyManager.Instance.IsPartyMemberSelected())
                        {
                            if(partyMember != null)
                            {
                                GameCursor.DesiredCursor = GameCursor.CursorType.Normal;
                            }
                            else
                            {
                                GameCursor.DesiredCursor = GameCursor.CursorType.NoWalk;
                            }
                        }
                        else if (usable != null && usable.IconType != ColliderIconType.None)
                        {
                            GameCursor.DesiredCursor = GameCursor.CursorType.Normal;
                        }
                        else if (destructible != null)
                        {
                            if (!destructible.IsDestroyed)
                            {
                                GameCursor.DesiredCursor = GameCursor.CursorType.Attack;
                            }
                            else
                            {
                                GameCursor.DesiredCursor = GameCursor.CursorType.Normal;
                            }
                        }
                        else if (faction != null && faction.GetRelationshipToPlayer() == Relationship.Hostile &&
                                 health != null && !health.IsDeadOrUnconscious &&
                                 faction.CharacterStats != null && !faction.CharacterStats.IsImmuneToAttacks && !GameCursor.OverrideCharacterUnderCursor)
                        {
                            GameCursor.DesiredCursor = this.GetAttackCursor();
                        }
                        else if (usable != null)
                        {
                            GameCursor.DesiredCursor = usable.GetDesiredCursor();
                        }
                        else if (usableCollider)
                        {
                            // Bare 2D colliders need a primary member selected. Their cursor comes
                            // from GameCursor.CursorOverride unless that override is NoWalk, in
                            // which case Normal is used.
                            if (!PartyManager.Instance.IsPrimaryPartyMemberSelected())
                            {
                                GameCursor.DesiredCursor = GameCursor.CursorType.NoWalk;
                            }
                            else if (GameCursor.CursorOverride != GameCursor.CursorType.NoWalk)
                            {
                                GameCursor.DesiredCursor = GameCursor.CursorOverride;
                            }
                            else
                            {
                                GameCursor.DesiredCursor = GameCursor.CursorType.Normal;
                            }
                        }
                    }
                }
                else
                {
                    // Empty ground starts as NoWalk and only becomes Walk when it is visible and
                    // reachable. On the world map, that means revealed fog and a reachable mouse
                    // position for the world-map player. Elsewhere, at least one selected member
                    // must be able to path there.
                    GameCursor.DesiredCursor = GameCursor.CursorType.NoWalk;
                    if (WorldMapPlayer.Instance != null)
                    {
                        if (WorldMapFogOfWar.Instance.IsFogRevealed(GameInput.WorldMousePosition) && WorldMapPlayer.Instance.CanReachMousePosition())
                        {
                            GameCursor.DesiredCursor = GameCursor.CursorType.Walk;
                        }
                    }
                    else if ((FogOfWar.Instance.PointFullyOrPartiallyVisible(GameInput.WorldMousePosition)) &&
                             CanAtLeastOneSelectedPartyMemberReachMousePosition())
                    {
                        // In combat, moving an engaged member away shows Disengage instead of
                        // Walk.
                        if (GameState.InCombat && IsSelectedPartyMemberEngaged())
                        {
                            GameCursor.DesiredCursor = GameCursor.CursorType.Disengage;
                        }
                        else
                        {
                            GameCursor.DesiredCursor = GameCursor.CursorType.Walk;
                        }
                    }
                }
            }

            // Only a Normal cursor becomes the add or subtract selection cursor, so modifier keys
            // do not hide attack or walk cursors. Add wins when both modifiers are held.
            if (GameCursor.DesiredCursor == GameCursor.CursorType.Normal && GameInput.GetControl(MappedControl.MULTISELECT))
            {
                GameCursor.DesiredCursor = GameCursor.CursorType.SelectionAdd;
            }
            else if (GameCursor.DesiredCursor == GameCursor.CursorType.Normal && GameInput.GetControl(MappedControl.MULTISELECT_NEGATIVE))
            {
                GameCursor.DesiredCursor = GameCursor.CursorType.SelectionSubtract;
            }

            // Cleared every frame, so the advantage cursor lasts only as long as something keeps
            // requesting it.
            WantsAttackAdvantageCursor = false;
        }

        /// <summary>
        /// Turns a cast status into a cursor. A hard out-of-range result becomes NoWalk rather than
        /// a cast cursor, and any status not listed here falls back to CastAbilityInvalid.
        /// </summary>
        public static GameCursor.CursorType GetCursorForCastingStatus(CanCastStatus status)
        {
            switch (status)
            {
                case CanCastStatus.Valid:
                    return GameCursor.CursorType.CastAbility;

                case CanCastStatus.Invalid:
                    return GameCursor.CursorType.CastAbilityInvalid;

                case CanCastStatus.SoftInvalidNoLineOfSight:
                    return GameCursor.CursorType.CastAbilityNoLOS;

                case CanCastStatus.SoftInvalidOutOfRange:
                    return GameCursor.CursorType.CastAbilityFar;

                case CanCastStatus.HardInvalidOutOfRange:
                    return GameCursor.CursorType.NoWalk;

                default:
                    return GameCursor.CursorType.CastAbilityInvalid;
            }
        }

        /// <summary>
        /// Decides whether the current targeted attack may be used where the mouse points. Missing
        /// caster or attack is Invalid. Auto-attacks are always Valid. A hit-object attack needs a
        /// targetable character. On the nav mesh, the checks run in order: reach, cone, non-pathing
        /// ranged, line of sight, then range. Off the nav mesh, only direction-only attacks are
        /// Valid.
        /// </summary>
        public CanCastStatus GetCanCastCurrentAbility()
        {
            if (this.CastingAttack == null || this.m_castPartyMember == null)
            {
                return CanCastStatus.Invalid;
            }

            // A UI-overridden character always counts as the target. A character under the cursor
            // only counts when the attack requires a hit object.
            GameObject hitObject = null;
            if (GameCursor.OverrideCharacterUnderCursor)
            {
                hitObject = GameCursor.OverrideCharacterUnderCursor;
            }
            else if (GameCursor.CharacterUnderCursor && this.CastingAttack.AttackData.RequiresHitObject)
            {
                hitObject = GameCursor.CharacterUnderCursor;
            }

            // With a target, its position is used, it counts as on the nav mesh, and range is
            // measured to the object. Without one, the mouse point on the mesh and range to that
            // point are used.
            Vector3 mousePosition = hitObject ? hitObject.transform.position : GameInput.WorldMousePosition;
            bool mouseOnNavMesh = !hitObject ? NavMeshUtility.IsPositionOnNavMesh(mousePosition, m_castPartyMember.GetComponent<Mover>()) : true;
            bool mouseInRange = !hitObject ? this.CastingAttack.IsInRange(mousePosition) : this.CastingAttack.IsInRange(hitObject);

            // we want to special case treatment of auto attacks since we can only perform them, show valid, if they're our default,
            // otherwise, we don't want to show valid for the auto attacks since they don't make our auto attacks their current action
            if (IsCastingAutoAttack)
            {
                // Auto-attacks are reported as Valid before any range or nav-mesh check, so moving
                // out of range never shows an invalid cursor for them.
                return CanCastStatus.Valid;
            }

            if (this.CastingAttack.AttackData.RequiresHitObject)
            {
                // The cursor character must pass the caster's AI targeting rules for this attack.
                // Otherwise a hit-object attack is Invalid wherever it points.
                if (GameCursor.CharacterUnderCursor == null || !this.m_castPartyMember.AIController.IsTargetable(GameCursor.ObjectUnderCursor, this.CastingAttack))
                {
                    return CanCastStatus.Invalid;
                }
            }

            if (mouseOnNavMesh)
            {
                // For a non-area attack, the character under the cursor becomes the aim point, so
                // the line-of-sight test runs against the character and not the ground behind it.
                if (!(this.CastingAttack is AttackAOE) && GameCursor.CharacterUnderCursor != null)
                {
                    mousePosition = GameCursor.CharacterUnderCursor.transform.position;
                }

                // Only ground-targeted, non-directional attacks that are out of range need the
                // caster to be able to walk into range. An unreachable point then makes the cast
                // Invalid.
                if (!CastingAttack.AttackData.RequiresHitObject && !this.CastingAttack.TargetDirectionOnly && !mouseInRange && !CanReachPosition(this.m_castPartyMember.AIController.Mover, mousePosition))
                {
                    return CanCastStatus.Invalid;
                }

                AttackAOE attackAOE = this.CastingAttack as AttackAOE;
                AttackRanged attackRanged = this.CastingAttack as AttackRanged;
                if (attackAOE != null && attackAOE.IsCone)
                {
                    // Cones are aimed by direction, so they are Valid anywhere on the nav mesh,
                    // without line-of-sight or range checks.
                    return CanCastStatus.Valid;
                }

                // A ranged attack that does not path to its target skips line of sight and range.
                // It is Valid on the nav mesh, with a second targetability check when it needs a
                // hit object.
                if (attackRanged != null && !attackRanged.AttackRangedData.PathsToTarget)
                {
                    if (CastingAttack.AttackData.RequiresHitObject)
                    {
                        if (GameCursor.CharacterUnderCursor == null || !this.m_castPartyMember.AIController.IsTargetable(GameCursor.ObjectUnderCursor, this.CastingAttack))
                        {
                            return CanCastStatus.Invalid;
                        }

                        return CanCastStatus.Valid;
                    }

                    return CanCastStatus.Valid;
                }

                if (!GameUtilities.LineofSight(this.CastingAttack.Owner.transform.position, mousePosition))
                {
                    // No line of sight is a soft failure: the cursor warns, but this status alone
                    // does not stop the click handler.
                    return CanCastStatus.SoftInvalidNoLineOfSight;
                }

                // Out of range is soft only when the attack paths to its target, since the caster
                // can walk into range. Otherwise it falls to the hard case below and shows NoWalk.
                if (!mouseInRange && this.CastingAttack.AttackData.PathsToTarget)
                {
                    return CanCastStatus.SoftInvalidOutOfRange;
                }

                if (!mouseInRange)
                {
                    return CanCastStatus.HardInvalidOutOfRange;
                }

                return CanCastStatus.Valid;
            }
            else if (this.CastingAttack.TargetDirectionOnly)
            {
                // A direction-only attack can be aimed even when the mouse is off the nav mesh.
                return CanCastStatus.Valid;
            }
            else
            {
                return CanCastStatus.Invalid;
            }
        }

        /// <summary>
        /// Snaps a point that is off the mesh to the nearest mesh point within 1 unit. A point that
        /// is already on the mesh, or one with no mesh within that radius, is returned unchanged.
        /// </summary>
        private Vector3 GetPositionOnNavMesh(Vector3 position)
        {
            NavMeshHit hit;
            if (!NavMeshUtility.IsPositionOnNavMesh(position, m_mover) && NavMeshUtility.SamplePosition(position, out hit, 1f, m_mover))
            {
                position = hit.position;
            }
            return position;
        }

        /// <summary>
        /// False when the mouse does not hit walkable ground with a nav-mesh point within 1 unit.
        /// Otherwise reachability is decided by CanReachPosition.
        /// </summary>
        public static bool CanReachMousePosition(Mover mover)
        {
            Vector3 position;
            if (!GetMousePositionOnWalkMesh(mover, out position))
            {
                return false;
            }

            return CanReachPosition(mover, position);
        }

        /// <summary>
        /// Uses the shared preallocated path, so the path is overwritten by the next check. A
        /// failed calculation and a partial or invalid path both count as unreachable.
        /// </summary>
        public static bool CanReachPosition(Mover mover, Vector3 worldPosition)
        {
            NavMeshPath path = NavMeshUtility.PreallocatedNavMeshPath;
            if (!mover.NavMeshCalculatePath(mover.transform.position, worldPosition, path))
            {
                return false;
            }

            return path.status == NavMeshPathStatus.PathComplete; // if there's a complete path, it's a reachable point, otherwise it is not
        }

        /// <summary>
        /// Used for the Walk cursor and for starting formation rotation. True when any selected
        /// member has a complete path to the mouse point on the walk mesh. A member whose own
        /// position fails is retried from the nearest mesh point within 2 units, and is skipped if
        /// that also fails.
        /// </summary>
        private bool CanAtLeastOneSelectedPartyMemberReachMousePosition()
        {
            Vector3 position;
            if (!GetMousePositionOnWalkMesh(m_mover, out position))
            {
                return false;
            }

            List<PartyMember> selectedMembers = PartyManager.Instance.GetSelectedPartyMembers();
            for (int i = 0; i < selectedMembers.Count; ++i)
            {
                PartyMember selectedMember = selectedMembers[i];
                NavMeshPath path = NavMeshUtility.PreallocatedNavMeshPath;
                if (!selectedMember.AIController.Mover.NavMeshCalculatePath(selectedMember.transform.position, position, path))
                {
                    // fallback to purecalc
                    NavMeshHit hit;
                    if (!NavMeshUtility.SamplePosition(selectedMember.transform.position, out hit, 2.0f, selectedMember.AIController.Mover))
                    {
                        continue;
                    }

                    if (!selectedMember.AIController.Mover.NavMeshCalculatePath(hit.position, position, path))
                    {
                        continue;
                    }
                }

                // if the nav mesh does not have a complete and valid path to the target mouse position, don't show a walk cursor
                if (path.status == NavMeshPathStatus.PathComplete)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Used by IssueCommands to reject move clicks that hit no walkable ground, unless the
        /// formation is being rotated.
        /// </summary>
        private bool IsMouseOnWalkMesh()
        {
            Vector3 position;
            return GetMousePositionOnWalkMesh(m_mover, out position);
        }

        /// <summary>
        /// Casts a ray from the main camera through the mouse onto the walkable layers, then snaps
        /// the hit to the nav mesh within 1 unit. Without a main camera, or if either step fails,
        /// it returns false with position set to zero.
        /// </summary>
        private static bool GetMousePositionOnWalkMesh(Mover mover, out Vector3 position)
        {
            position = Vector3.zero;

            Camera mainCamera = OnyxMainCamera.MainCamera;
            if (!mainCamera)
            {
                return false;
            }

            Ray ray = mainCamera.ScreenPointToRay(GameInput.MousePosition);
            RaycastHit hit;
            NavMeshHit navMeshHit;
            if (GameUtilities.Raycast(ray, out hit, Mathf.Infinity, global::LayerUtility.WalkableLayersMask) && NavMeshUtility.SamplePosition(hit.point, out navMeshHit, 1f, mover))
            {
                position = navMeshHit.position;
                return true;
            }
            return false;
        }

        #region Input Handling
        /// <summary>
        /// The order matters here. Cancel inputs are handled first and may end the frame. Drag
        /// selection and member clicks update the selection before the cursor and previews are
        /// refreshed. Confirming a cast may return before movement, so a cast click never also
        /// becomes a move. Formation rotation runs before IssueCommands, because IssueCommands
        /// reads the rotation state.
        /// </summary>
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            m_movementTrackTime += Time.deltaTime;
            // Reports the player's position to analytics once more than a second has gathered. At
            // 60 frames per second, that is about every 61st frame.
            if(m_movementTrackTime > 1f)
            {
                if(AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.Instance.PlayerMoved(this.transform.position);
                }

                m_movementTrackTime = 0;
            }

            //////////////////////////////////////////////////////////Cancel casting action///////////////////////////////////////////////////////
            bool isInCastingCursor = GameCursor.IsCastCursor(GameCursor.ActiveCursor) || IsCastingOrRetargeting() || this.IsInForceAttackMode;
            // While a cast, retarget or force attack is active, the cancel key or releasing the
            // rotate-formation button ends it and skips the rest of the frame. Outside those
            // modes, the release only cancels when a non-default cursor mode is active.
            if (isInCastingCursor)
            {
                if (GameInput.GetCancelTargetedAttack() ||
                    GameInput.GetControlUp(MappedControl.ROTATE_FORMATION))
                {
                    CancelModes(true);
                    return;
                }
            }
            ///////////////////////////////////Cancel right click modes////////////////////////////////////////
            else if (GameCursor.CurrentMode != GameCursor.InputMode.Default
                && GameInput.GetControlUp(MappedControl.ROTATE_FORMATION))
            {
                CancelModes(true);
                return;
            }

            if (this.BlockPlayerInput)
            {
                // Blocked input cancels every mode each frame and skips all other handling.
                CancelModes(true);
                return;
            }

            ////////////////////////////////Select Drag Handling//////////////////////////////////////////////////
            if (!isInCastingCursor && WorldMapController.Instance == null && GameCursor.OverrideCharacterUnderCursor == null && (GameInput.GetDragStart(KeyCode.Mouse0)))
            {
                // A drag only starts outside casting, outside the world map, and when no UI
                // character overrides the cursor.
                this.m_dragSelectMin = GameInput.DragStartPosition;
                this.m_isSelecting = true;
            }

            if (this.m_isSelecting)
            {
                this.m_dragSelectMax = GameInput.MousePosition;
                // Each frame of the drag refreshes only the lasso highlights. The selection is
                // changed once, when the drag ends.
                this.PerformSelection(false, true);
            }

            if (this.m_isSelecting && GameInput.GetDragEnd(KeyCode.Mouse0))
            {
                this.PerformSelection(true, true);
                this.m_isSelecting = false;
            }

            GameObject characterUnderCursor = GameCursor.CharacterUnderCursor;
            // Clicking an active, non-dominated, conscious party member selects that member
            // directly, unless a cast or force attack is being aimed.
            if (!isInCastingCursor
                && characterUnderCursor != null && PartyManager.Instance.IsActivePartyMember(characterUnderCursor))
            {
                Faction faction = ComponentUtils.GetComponent<Faction>(characterUnderCursor);
                if (faction && !faction.IsDominated)
                {
                    Health health = characterUnderCursor.GetComponent<Health>();
                    if (health == null || !health.IsDeadOrUnconscious)
                    {
                        if (GameInput.GetControlUp(MappedControl.SELECT))
                        {
                            CharacterStats stats = characterUnderCursor.GetComponent<CharacterStats>();
                            // In empower mode, clicking the character being empowered spends one
                            // empower point to restore resources. This requires a missing resource
                            // and at least one point. Any other click just selects the member.
                            if ((GameCursor.CurrentMode == GameCursor.InputMode.Empowering)
                                && (GameCursor.CachedEmpowerCharacter == stats)
                                && (stats.IsMissingAnyEmpowerResource)
                                && (stats.EmpowerPoints > 0))
                            {
                                stats.ComsumeEmpowerPoint();
                                stats.EmpowerResources();
                                GameCursor.EndCasting();
                            }
                            else
                            {
                                this.PerformSelection(true, false);
                            }
                        }

                        if (GameInput.GetControlUp(MappedControl.ROTATE_FORMATION))
                        {
                            this.PerformSelection(true, false);
                        }
                    }
                }
            }

            if (UIDragSelect.Instance)
            {
                if (this.IsDragSelecting)
                {
                    UIDragSelect.Instance.Show(true);
                    // The rectangle is built from the raw corners, so dragging up or left gives a
                    // negative width or height.
                    UIDragSelect.Instance.Set(new Rect(this.m_dragSelectMin.x, this.m_dragSelectMin.y, this.m_dragSelectMax.x - this.m_dragSelectMin.x, this.m_dragSelectMax.y - this.m_dragSelectMin.y));
                }
                else
                {
                    UIDragSelect.Instance.Hide();
                }
            }

            // UpdateCursor runs first, because the shaping, movement line and turn preview checks
            // that follow read the DesiredCursor it sets.
            this.UpdateCursor();
            this.UpdateShaping();
            this.UpdateMovementLine();
            this.UpdateTurnPreviews();

            ///////////////////////////////////////////////////////////////////////Update Abilities bar//////////////////////////////////////////
            // Update AttackBase
            if (GUICastingManager.Instance)
            {
                AttackBase attack = null;
                GenericAbility ability = null;
                GameObject character = null;
                // With no targeting state but a targeting cursor active, the bar shows the primary
                // weapon attack of the member selected for the bars. Otherwise it shows the attack
                // being cast. When neither applies, null values clear it.
                if ((this.CastingAttack == null) && GameCursor.ActiveCursorIsTargeting && UIAbilityBar.GetSelectedForBars())
                {
                    character = UIAbilityBar.GetSelectedPartyMemberForBars().gameObject;
                    Equipment equipment = character.GetComponent<Equipment>();
                    attack = equipment == null ? null : equipment.PrimaryAttack;
                }
                else if (this.CastingAttack != null && this.m_castPartyMember != null)
                {
                    attack = this.CastingAttack;
                    ability = this.CastingAbility;
                    character = this.m_castPartyMember.gameObject;
                }

                GUICastingManager.Instance.UpdateCasting(attack, ability, character);
            }

            // Party hotkeys only work when no window holds keyboard focus and the minimal HUD is
            // off. They apply to the selected members only.
            if (UIWindowManager.KeyInputAvailable && !(InGameHUD.Instance.GetMinimalUIStateActivate()))
            {
                // Move mode
                List<GameObject> partyMembers = PartyManager.Instance.GetSelectedPartyMemberGameObjects();
                if (partyMembers.Count > 0)
                {
                    if (GameInput.GetControlDown(MappedControl.WALK_TOGGLE))
                    {
                        if (GameState.InCombat)
                        {
                            // Walk mode cannot be toggled in combat. A table string is posted in
                            // red instead.
                            UISystemMessager.Instance.PostMessage(GuiStringTable.GetText(4037), Color.red);
                        }
                        else
                        {
                            // All selected members take the opposite of the first member's state.
                            // For example, if the first walks and another runs, both end up
                            // running, so mixed states become uniform.
                            bool forceWalk = partyMembers[0].GetComponent<Mover>().UserActivatedForceWalk;
                            for (int i = 0; i < partyMembers.Count; ++i)
                            {
                                partyMembers[i].GetComponent<Mover>().UserActivatedForceWalk = !forceWalk;
                            }
                        }
                    }

                    // Stealth System
                    if (GameInput.GetControlUp(MappedControl.STEALTH_TOGGLE))
                    {
                        // The new stealth state is the opposite of the first selected member's
                        // state and is applied to every selected member.
                        bool newValue = !Stealth.IsInStealthMode(partyMembers[0], false);

                        for (int i = partyMembers.Count - 1; i >= 0; --i)
                        {
                            Stealth.SetInStealthMode(partyMembers[i], newValue);
                        }

                        this.CancelModes(true); // Needed to avoid auto-attack-from-stealth issue
                    }
                    else if (GameInput.GetControlUp(MappedControl.STEALTH_ON))
                    {
                        for (int i = partyMembers.Count - 1; i >= 0; --i)
                        {
                            Stealth.SetInStealthMode(partyMembers[i], true);
                        }

                        this.CancelModes(true); // Needed to avoid auto-attack-from-stealth issue
                    }
                    else if (GameInput.GetControlUp(MappedControl.STEALTH_OFF))
                    {
                        for (int i = partyMembers.Count - 1; i >= 0; --i)
                        {
                            Stealth.SetInStealthMode(partyMembers[i], false);
                        }

                        this.CancelModes(true);
                    }

                    // AI Mode
                    if (GameInput.GetControlUp(MappedControl.TOGGLE_AI))
                    {
                        // AutoAttackSettings.CycleEnabledState steps the auto-attack setting for
                        // all selected members together.
                        AutoAttackSettings.CycleEnabledState(partyMembers);
                    }
                }
            }

            if (GameInput.GetControlDown(MappedControl.QUICKSAVE, true))
            {
                // The true argument to GetControlDown is passed for both the quicksave and
                // quickload checks.
                SaveLoadManager.SaveGame(SaveLoadManager.SaveGameType.Quicksave);
            }
            else if (GameInput.GetControlDown(MappedControl.QUICKLOAD, true))
            {
                // Picks the newest quicksave by RealTimestamp. If there is none, nothing is loaded
                // and the frame carries on.
                SaveGameMetadata quicksave = SaveLoadManager.CachedSaveGameMetadata.Where(m => SaveLoadUtils.IsQuickSave(m.FileName)).OrderByDescending(m => m.RealTimestamp).FirstOrDefault();
                if (quicksave != null)
                {
                    GameState.LoadGame(quicksave.FileName);
                    // Returns right after asking GameState to load, so no further input is handled
                    // against the scene being replaced.
                    return;
                }
            }

            // Only members who are not secondary party members switch to their next weapon set,
            // and only if they have Equipment.
            if (GameInput.GetControlUp(MappedControl.NEXT_WEAPON_SET))
            {
                List<PartyMember> partyMembers = PartyManager.Instance.GetSelectedPartyMembers();
                for (int i = partyMembers.Count - 1; i >= 0; --i)
                {
                    PartyMember partyMember = partyMembers[i];
                    if (partyMember != null && partyMember.IsSecondaryPartyMember() == false)
                    {
                        Equipment equipment = partyMember.GetComponent<Equipment>();
                        if (equipment)
                        {
                            equipment.SelectNextWeaponSet();
                        }
                    }
                }
            }

            // While casting or retargeting, a frame without an attack or cast click returns early
            // (see the final else). Movement, formation rotation and IssueCommands therefore never
            // run while a target is being picked.
            if (IsCastingOrRetargeting())
            {
                if (GameInput.GetControlUp(MappedControl.ATTACK) || GameInput.GetControlUp(MappedControl.CAST_SELECTED_ABILITY))
                {
                    if ((GameCursor.CharacterUnderCursor == null) && this.CastingAttack.AttackData.RequiresHitObject)
                    {
                        // There isn't a valid object under the cursor, so don't cast and don't remove casting state
                    }
                    else if (this.CastingAttack.TargetDirectionOnly || !this.CastingAttack.AttackData.RequiresHitObject)
                    {
                        // Direction-only and ground-targeted attacks aim at the mouse point. When
                        // the caster itself is the UI-overridden character, the world pick
                        // position is used instead.
                        Vector3 targetPosition = GameInput.WorldMousePosition;
                        if (GameCursor.OverrideCharacterUnderCursor != null &&
                            GameCursor.OverrideCharacterUnderCursor == this.m_castPartyMember.gameObject)
                        {
                            targetPosition = GameCursor.WorldPickPosition;
                        }

                        // A position that fails IsValidCastPosition skips the block below and does
                        // not return, so the click carries on to the movement handling and the
                        // casting state remains.
                        bool isValidCastPosition = IsValidCastPosition(this.CastingAttack, m_castPartyMember.gameObject, targetPosition);
                        bool isInRange = this.CastingAttack.IsInRange(targetPosition);

                        if (isValidCastPosition)
                        {
                            // A new cast allocates a cast action, using the current shaping size
                            // and the empower flag, and hands it to CastCurrentAbility.
                            if (IsCasting())
                            {
                                var castAction = AIBehaviorManager.AllocateCastAction(m_castPartyMember.gameObject, targetPosition, this.CastingAbility, m_castEmpowered, this.ShapeAdjust);
                                this.CastCurrentAbility(castAction);
                            }
                            else if (isInRange || this.CastingAttack.TargetDirectionOnly)
                            {
                                // Retargeting only moves an attack that is already in progress. It
                                // needs range (or a direction-only attack) and line of sight, and
                                // then changes the target of the current action in place.
                                if (!GameUtilities.LineofSight(this.CastingAttack.Owner.transform.position, targetPosition))
                                {
                                    return; // No line of sight, so don't cast and don't remove casting state
                                }

                                AIController ai = m_castPartyMember.GetComponent<AIController>();
                                // Assumes the caster's current behavior is still the attack that
                                // StartRetargetingInput found in its AttackIntroState.
                                ActionParams actionParams = (ai.BehaviorStack.CurrentBehavior.CurrentState.Params as ActionParams);
                                actionParams.CurrentAction.SetTargetPosition(targetPosition);
                                this.CancelModes(false);
                            }

                            // Returns whether or not the retarget was applied, so a valid click
                            // never reaches the movement code.
                            return;
                        }
                    }
                    else
                    {
                        // A hit-object attack must accept the clicked character, and so must its
                        // ability when there is one, before anything is cast or retargeted.
                        bool isInRange = this.CastingAttack.IsInRange(GameCursor.CharacterUnderCursor);

                        if (this.CastingAttack.IsValidTarget(GameCursor.CharacterUnderCursor) &&
                            (this.CastingAbility == null || this.CastingAbility.IsValidTarget(GameCursor.CharacterUnderCursor)))
                        {
                            if (IsCasting())
                            {
                                var castAction = AIBehaviorManager.AllocateCastAction(m_castPartyMember.gameObject, GameCursor.CharacterUnderCursor, this.CastingAbility, m_castEmpowered, this.ShapeAdjust);
                                this.CastCurrentAbility(castAction);
                            }
                            else if (isInRange)
                            {
                                if (!GameUtilities.LineofSight(this.CastingAttack.Owner.transform.position, GameCursor.CharacterUnderCursor))
                                {
                                    return; // No line of sight, so don't cast and don't remove casting state
                                }

                                AIController ai = m_castPartyMember.GetComponent<AIController>();
                                ActionParams actionParams = (ai.BehaviorStack.CurrentBehavior.CurrentState.Params as ActionParams);
                                actionParams.CurrentAction.SetTarget(GameCursor.CharacterUnderCursor);
                                this.CancelModes(false);
                            }

                            return;
                        }
                    }
                }
                else
                {
                    // Frames without a cast click end here while targeting.
                    return;
                }
            }

            // Both controls are read without modifiers, so shifted or controlled presses do not
            // start a formation move or rotation.
            bool rotateFormationDown = GameInput.GetControlDownWithoutModifiers(MappedControl.ROTATE_FORMATION);
            bool moveDown = GameInput.GetControlDownWithoutModifiers(MappedControl.MOVE);

            if (rotateFormationDown || moveDown)
            {
                // The pick point is snapped to the nav mesh, so rotation and move targets start
                // from a walkable point.
                this.FormationRotationPickPosition = GetPositionOnNavMesh(GameInput.WorldMousePosition);
            }

            if (rotateFormationDown)
            {
                // Rotation starts only on empty, walkable-cursor ground that at least one selected
                // member can reach. RotatingFormation then stays true until the control is
                // released.
                if (GameCursor.CharacterUnderCursor == null && GameCursor.ActiveCursor != GameCursor.CursorType.NoWalk)
                {
                    if (this.CanAtLeastOneSelectedPartyMemberReachMousePosition())
                    {
                        this.RotatingFormation = true;
                        this.FormationRotated = false;
                    }
                }
            }

            if (this.RotatingFormation)
            {
                Camera camera = OnyxMainCamera.MainCamera;

                // project mouse onto movement plane
                Vector3 projectedMousePosition = GameUtilities.GetPlaneRayIntersectionPosition(new Plane(Vector3.up, this.FormationRotationPickPosition), camera.ScreenPointToRay(GameInput.MousePosition));

                Vector3 rotationDir = projectedMousePosition - FormationRotationPickPosition;
                rotationDir.y = 0;

                // Ignores movement shorter than about 0.063 units (the square root of 0.004).
                // Jitter right after the press therefore does not set a direction or mark the
                // formation as rotated.
                if (rotationDir.sqrMagnitude > 0.004f)
                {
                    this.FormationRotationDirection = rotationDir;
                    this.FormationRotationDirection = this.FormationRotationDirection.normalized;
                    this.FormationRotation = Quaternion.FromToRotation(Vector3.forward, this.FormationRotationDirection);
                    this.FormationRotated = true;
                }

                // Formation slots are recomputed every frame while rotating, so the preview
                // follows the mouse before the move is issued on release.
                ResolvePartyMemberFormation(this.FormationRotationPickPosition);
            }

            // The idle check runs every frame. Orders issued later in the frame reset the idle
            // timer again.
            this.TryPlayIdleSound();

            // IssueCommands runs after the rotation update and before the rotation flag is
            // cleared. A release on this frame is still seen as a rotated move.
            this.IssueCommands();

            // Clearing the flag after IssueCommands lets the final drag-end move run with the
            // rotation that was just computed.
            if (this.RotatingFormation && !GameInput.GetControl(MappedControl.ROTATE_FORMATION))
            {
                this.RotatingFormation = false;
            }

            // Debug teleport of the selected party members to the mouse position
            if (GameState.Instance && GameState.Instance.CheatsEnabled)
            {
                // With cheats enabled, Shift+T casts a ray onto the layer named Walkable and
                // places every selected member at the hit point. BroadcastUpdateEvent is called so
                // each Mover learns of its new position. If nothing is hit, an error is logged and
                // no one moves.
                if (GameInput.GetKeyDown(KeyCode.T) && GameInput.GetShiftkey())
                {
                    Vector3 mousePos = Input.mousePosition;
                    Ray ray = OnyxMainCamera.MainCamera.ScreenPointToRay(mousePos);
                    int layerMask = 1 << LayerMask.NameToLayer("Walkable");
                    RaycastHit hit;

                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                    {
                        Vector3 finalTeleportPoint = hit.point;

                        for (int i = PartyManager.Instance.GetSelectedPartyMembers().Count - 1; i >= 0; --i)
                        {
                            PartyMember partyMember = PartyManager.Instance.GetSelectedPartyMembers()[i];
                            if (partyMember)
                            {
                                partyMember.transform.position = finalTeleportPoint;
                                Mover mover = partyMember.Mover;
                                if (mover)
                                {
                                    mover.BroadcastUpdateEvent();
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("Couldn't find a place on the navmesh to move the party at that location.");
                    }
                }
            }
        }

        /// <summary>
        /// Current size factor for shaped spells. It eases toward m_desiredAdjust in UpdateShaping
        /// and is reset to 1 whenever shaping is not possible.
        /// </summary>
        public float ShapeAdjust { get; private set; }
        /// <summary>
        /// Target size factor. It is 1 or one of the global low and high shaping adjustments, and
        /// it moves between them in steps of one level.
        /// </summary>
        private float m_desiredAdjust = 1f;
        /// <summary>
        /// Rate used to ease ShapeAdjust, multiplied by unscaled frame time so the easing still
        /// runs while the game is paused.
        /// </summary>
        private float m_tweenSpeed = 10f;

        /// <summary>
        /// In tactical combat, while the bar member is taking its turn and standing still, hovering
        /// an attack cursor over a character once creates a next-turn preview. The preview length
        /// is the attack's recovery time, plus reload time for firearms. When the hover ends, the
        /// preview initiative is reset.
        /// </summary>
        private void UpdateTurnPreviews()
        {
            AIController ai = ComponentUtils.GetComponent<AIController>(UIAbilityBar.GetSelectedPartyMemberForBars());
            if (ai == null || !TacticalModeManager.IsInTacticalCombat(ai) ||
                !TacticalModeManager.Instance.IsTakingTurn(ai) || ai.Mover.IsMoving)
            {
                return;
            }

            if (GameCursor.DesiredCursor == GameCursor.CursorType.Attack ||
                GameCursor.DesiredCursor == GameCursor.CursorType.SpecialAttack ||
                GameCursor.DesiredCursor == GameCursor.CursorType.AttackAdvantage)
            {
                if (GameCursor.CharacterUnderCursor != null && ai.AvailableAction)
                {
                    AttackBase attack = ai.GetDesiredAttack(GameCursor.CharacterUnderCursor);
                    // The preview is created only on the first frame of a hover. Later frames keep
                    // it and return without rebuilding it.
                    if (attack != null && !this.m_autoAttackPreviewShown)
                    {
                        this.m_autoAttackPreviewShown = true;
                        float preview = attack.GetRecoveryDuration();

                        AttackFirearm firearm = attack as AttackFirearm;
                        if (firearm != null)
                        {
                            preview += (float)firearm.GetReloadTime(null);
                        }

                        TacticalModeManager.Instance.CreateNextTurnPreview(ai, preview);
                        return;
                    }
                    else if (this.m_autoAttackPreviewShown)
                    {
                        return;
                    }
                }
            }

            if (this.m_autoAttackPreviewShown)
            {
                this.m_autoAttackPreviewShown = false;
                TacticalModeManager.Instance.ResetTurnPreviewInitative();
            }
        }

        /// <summary>
        /// Draws how far the bar member would walk for the current cursor during its tactical turn.
        /// It clears the line when there is no tactical combat, the cursor is NoWalk, or the mouse
        /// is over UI with no overriding character. The arrival distance is computed for casts or
        /// attacks that are out of range, and the path is refreshed on every second call.
        /// </summary>
        private void UpdateMovementLine()
        {
            // No movement line without tactical combat and a party member to move
            // Hide it if it's not a black cursor to move to
            if (!TacticalModeManager.IsInTacticalCombat())
            {
                GUICastingManager.Instance.ClearMovementRange();
                return;
            }

            AIController ai = ComponentUtils.GetComponent<AIController>(UIAbilityBar.GetSelectedPartyMemberForBars());
            if (ai == null || !TacticalModeManager.IsInTacticalCombat(ai) ||
                !TacticalModeManager.Instance.IsTakingTurn(ai) || ai.Mover.IsMoving)
            {
                return;
            }

            if (GameCursor.DesiredCursor == GameCursor.CursorType.NoWalk ||
                (GameCursor.UiObjectUnderCursor != null && GameCursor.OverrideCharacterUnderCursor == null))
            {
                GUICastingManager.Instance.ClearMovementRange();
                return;
            }
            // Reset every frame, so a plain walk cursor draws the full path with no stop distance.
            m_arrivalDistance = 0f;

            // Compute arrival distance
            if (IsCastingOrRetargeting() && this.CastingAttack != null)
            {
                GameData.AttackAOEGameData attackAOE = this.CastingAttack.AttackData.GetAttackAOEGameData();
                bool isCone = attackAOE != null && attackAOE.IsCone;
                // For a cast, the line is drawn only when the cursor is a cast cursor, the mouse
                // point is out of range and the attack is not a cone. The walker then stops at
                // TotalAttackDistance from the target.
                if ((GameCursor.DesiredCursor == GameCursor.CursorType.CastAbility ||
                     GameCursor.DesiredCursor == GameCursor.CursorType.CastAbilityFar ||
                     GameCursor.DesiredCursor == GameCursor.CursorType.CastAbilityNoLOS) &&
                    (!this.CastingAttack.IsInRange(GameInput.WorldMousePosition) && !isCone))
                {
                    m_arrivalDistance = this.CastingAttack.TotalAttackDistance;
                }
                else
                {
                    GUICastingManager.Instance.ClearMovementRange();
                    return;
                }
            }
            else if ((GameCursor.DesiredCursor == GameCursor.CursorType.Attack ||
                      GameCursor.DesiredCursor == GameCursor.CursorType.SpecialAttack ||
                      GameCursor.DesiredCursor == GameCursor.CursorType.AttackAdvantage) &&
                     (GameCursor.CharacterUnderCursor != null))
            {
                // For an attack cursor over a character, the line is drawn only if the desired
                // attack cannot reach yet. The mover stops at that attack's arrival distance.
                AttackBase attack = ai.GetDesiredAttack(GameCursor.CharacterUnderCursor);
                if (attack != null && !attack.IsInRange(GameCursor.CharacterUnderCursor))
                {
                    m_arrivalDistance = ai.GetDesiredAttackArrivalDistance(GameCursor.CharacterUnderCursor);
                }
                else
                {
                    GUICastingManager.Instance.ClearMovementRange();
                    return;
                }
            }
            else if (GameCursor.DesiredCursor == GameCursor.CursorType.AttackNoActionPoint)
            {
                GUICastingManager.Instance.ClearMovementRange();
                return;
            }


            // Position on the navmesh
            Vector3 rightPosition = (GameCursor.CharacterUnderCursor != null) ?
                GameCursor.CharacterUnderCursor.transform.position :
                this.GetPositionOnNavMesh(GameInput.WorldMousePosition);

            // Update path for line at a reduced rate
            this.m_movementLineUpdateTimer--;
            // The countdown starts at zero, so the first call computes a path at once. After that,
            // a new path is computed on every second call and the line reuses the last path in
            // between.
            if (this.m_movementLineUpdateTimer <= 0)
            {
                m_navPath = ai.Mover.UpdatePathState(rightPosition);
                m_movementLineUpdateTimer = 2;
            }

            // An invalid path clears the line instead of drawing a partial route.
            if (m_navPath.Status != UnityEngine.AI.NavMeshPathStatus.PathInvalid)
            {
                GUICastingManager.Instance.DrawMovementRange(ai.gameObject, m_navPath, m_arrivalDistance);
            }
            else
            {
                GUICastingManager.Instance.ClearMovementRange();
            }
        }

        /// <summary>
        /// While a shapeable cast is being aimed, scrolling or zoom keys step the size level. Down
        /// or out steps low to normal to high, and up or in steps high to normal to low.
        /// ShapeAdjust eases toward the target and the eased value is pushed to both the ability
        /// and the attack. When shaping is not possible, both values reset to 1.
        /// </summary>
        private void UpdateShaping()
        {
            if (IsCastingShapable())
            {
                float scrollWheel = Input.GetAxisRaw("Mouse ScrollWheel");

                if (scrollWheel != 0)
                {
                    if (scrollWheel < 0)
                    {
                        if (m_desiredAdjust < 1.0f)
                        {
                            m_desiredAdjust = 1.0f;
                        }
                        else
                        {
                            m_desiredAdjust = GlobalGameSettingsGameData.Instance.HighSpellShapingAreaAdjustment;
                        }
                    }
                    else
                    {
                        if (m_desiredAdjust > 1.0f)
                        {
                            m_desiredAdjust = 1.0f;
                        }
                        else
                        {
                            m_desiredAdjust = GlobalGameSettingsGameData.Instance.LowSpellShapingAreaAdjustment;
                        }
                    }
                }


                if (GameInput.GetControlDown(MappedControl.ZOOM_OUT))
                {
                    if (m_desiredAdjust < 1.0f)
                    {
                        m_desiredAdjust = 1.0f;
                    }
                    else
                    {
                        m_desiredAdjust = GlobalGameSettingsGameData.Instance.HighSpellShapingAreaAdjustment;
                    }
                }
                else if (GameInput.GetControlDown(MappedControl.ZOOM_IN))
                {
                    if (m_desiredAdjust > 1.0f)
                    {
                        m_desiredAdjust = 1.0f;
                    }
                    else
                    {
                        m_desiredAdjust = GlobalGameSettingsGameData.Instance.LowSpellShapingAreaAdjustment;
                    }
                }

                if (ShapeAdjust != m_desiredAdjust)
                {
                    // adjust the shape size
                    ShapeAdjust = Mathf.Lerp(ShapeAdjust, m_desiredAdjust, Time.unscaledDeltaTime * m_tweenSpeed);
                    // Snaps to the target once within 0.01, so the ease ends in a finite number of
                    // frames instead of approaching forever.
                    if (Mathf.Abs(ShapeAdjust - m_desiredAdjust) < .01f)
                    {
                        ShapeAdjust = m_desiredAdjust;
                    }
                    // Both are non-null here, because IsCastingShapable requires CastingAbility
                    // and CastingAttack to be set.
                    CastingAbility.ShapeAdjust = ShapeAdjust;
                    CastingAttack.ShapeAdjust = ShapeAdjust;
                }
            }
            else
            {
                ShapeAdjust = 1f;
                m_desiredAdjust = 1f;
            }
        }

        /// <summary>
        /// A direction-only attack can be aimed anywhere. Any other attack needs a nav-mesh point
        /// that the caster can either walk to or already reach with the attack.
        /// </summary>
        public static bool IsValidCastPosition(AttackBase attack, GameObject caster, Vector3 position)
        {
            if (!attack.TargetDirectionOnly)
            {
                var mover = caster.GetComponent<Mover>();
                return NavMeshUtility.IsPositionOnNavMesh(position, mover) && (CanReachPosition(mover, position) || attack.IsInRange(position));
            }

            return true;
        }

        /// <summary>
        /// Warns if the caster is disabled, records the ability use, then queues the cast when the
        /// queue control is held. Otherwise it cancels the caster's current attack and pushes the
        /// cast as a forced behavior. The hold timer is reset and targeting mode ends without
        /// removing long-cast previews.
        /// </summary>
        private void CastCurrentAbility(Game.AI.CastAction castAction)
        {
            WarnAttackPrevented(m_castPartyMember);

            CharacterStats cs = m_castPartyMember.GetComponent<CharacterStats>();
            if (cs != null)
            {
                cs.RecordAbilityUsed(castAction.Ability);
            }

            // Queue or interrupt previous action
            AIController ai = m_castPartyMember.GetComponent<AIController>();

            if (GameInput.GetControl(MappedControl.QUEUE))
            {
                AIBehavior behavior = AIBehaviorManager.AllocateQueuedActionBehavior(castAction);
                ai.BehaviorStack.QueueBehavior(behavior);
            }
            else
            {
                OnCancelAction(m_castPartyMember.gameObject);

                Onyx.AIBehavior behavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithForcedAction(ai, castAction, castAction.ShouldForceTarget);
                ai.BehaviorStack.PushForcedBehavior(behavior);
            }
            ai.ResetHoldTimer();

            this.CancelModes(false);
        }

        /// <summary>
        /// Places selected members in priority order. Each member's formation slot around the pivot
        /// is resolved against the members already placed, so lower-priority members adjust to
        /// those placed before them.
        /// </summary>
        private static void ResolvePartyMemberFormation(Vector3 pivot)
        {
            s_anchoredPartyMembers.Clear();


            SortedList selectedMembersInOrder = PartyManager.Instance.GetSelectedPartyMembersInPriorityOrder();
            for (int i = 0; i < selectedMembersInOrder.Count; ++i)
            {
                PartyMember partyMember = selectedMembersInOrder.GetByIndex(i) as PartyMember;
                partyMember.DesiredRotationPosition = PartyManager.Instance.CalculateFormationPosition(partyMember, pivot, false);
                partyMember.ResolveDesiredRotationPosition(pivot, s_anchoredPartyMembers);
                s_anchoredPartyMembers.Add(partyMember);
            }
        }

        /// <summary>
        /// Shows a popup with the name of the Stunned or Paralyzed effect when the member's AI is
        /// stunned, paralyzed or terrified. Terrified alone shows nothing unless one of those two
        /// effects is also present.
        /// </summary>
        private static void WarnAttackPrevented(PartyMember partyMember)
        {
            AIBehaviorType aitype = partyMember.AIController.GetCurrentBehaviorType();
            if (aitype == AIBehaviorType.Stunned || aitype == AIBehaviorType.Paralyzed || aitype == AIBehaviorType.Terrified)
            {
                CharacterStats cs = partyMember.GetComponent<CharacterStats>();
                if (cs)
                {
                    StatusEffectInstance s = cs.StatusEffectManager.FindFirstStatusEffectByType(StatusEffectType.Stunned) ??
                                             cs.StatusEffectManager.FindFirstStatusEffectByType(StatusEffectType.Paralyzed);
                    if (s != null)
                    {
                        UIPopcornTextManager.ShowWarning(IDisplayNameUtilities.GetName(s), partyMember.gameObject, 1f);
                    }
                }
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Turns clicks into orders for the selected members. An attack click on an intact
        /// destructible or an attackable hostile (or any target in force-attack mode) issues
        /// attacks and returns. Otherwise the selection is processed, a click on a party member
        /// stops there, and move, rotate or follow-cursor input becomes a PartyMoveToPoint call on
        /// walkable ground.
        /// </summary>
        private void IssueCommands()
        {
            // Force attacking
            if (this.m_isSelecting)
            {
                return;
            }

            List<PartyMember> selectedMembers = PartyManager.Instance.GetSelectedPartyMembers();
            if (selectedMembers.Count <= 0)
            {
                return;
            }

            if (!this.RotatingFormation && GameCursor.CharacterUnderCursor && GameInput.GetControlUp(MappedControl.ATTACK))
            {
                // Intact destructibles take priority over factions. Every selected member is
                // ordered to attack the object, either queued or forced.
                Destructible destructible = GameCursor.CharacterUnderCursor.GetComponent<Destructible>();
                if (destructible != null && !destructible.IsDestroyed)
                {
                    foreach (PartyMember partyMember in selectedMembers)
                    {
                        AttackDestructibleAction action = AIBehaviorManager.AllocateAttackDestructibleAction(partyMember.gameObject, GameCursor.CharacterUnderCursor);
                        if (GameInput.GetControl(MappedControl.QUEUE))
                        {
                            AIBehavior behavior = AIBehaviorManager.AllocateQueuedActionBehavior(action);
                            partyMember.AIController.BehaviorStack.QueueBehavior(behavior);
                        }
                        else
                        {
                            OnCancelAction(partyMember.gameObject);
                            AIBehavior behavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithForcedAction(partyMember.AIController, action, action.ShouldForceTarget);
                            partyMember.AIController.BehaviorStack.PushForcedBehavior(behavior);
                        }
                    }

                    return;
                }
                else
                {
                    Faction faction = GameCursor.CharacterUnderCursor.GetComponent<Faction>();
                    if (faction != null)
                    {
                        // Hostility is judged against the first selected member's faction only.
                        bool isEnemy = faction.IsHostile(selectedMembers[0].AIController.Faction);

                        // A character picked through a UI override is never treated as an enemy,
                        // so it is only attacked in force-attack mode.
                        if (GameCursor.OverrideCharacterUnderCursor)
                        {
                            isEnemy = false;
                        }

                        if (faction.CharacterStats != null && !faction.CharacterStats.IsImmuneToAttacks &&
                            ((this.IsInForceAttackMode || isEnemy)))
                        {
                            PartyMember otherPartyMember = GameCursor.CharacterUnderCursor.GetComponent<PartyMember>();

                            // Under a NoWalk cursor, or when the target is one of the selected
                            // members, no attack is issued. Force-attack mode still ends below.
                            if (GameCursor.DesiredCursor != GameCursor.CursorType.NoWalk)
                            {
                                if (otherPartyMember == null || !PartyManager.Instance.IsSelectedPartyMember(otherPartyMember))
                                {
                                    PartyMember mostImportantMember = PartyManager.Instance.GetHighestPrioritySelectedPartyMember();
                                    foreach (PartyMember partyMember in selectedMembers)
                                    {
                                        if (partyMember != null)
                                        {
                                            WarnAttackPrevented(partyMember);
                                            this.m_stats.IdleTimer = 0f;

                                            var attackAction = AIBehaviorManager.AllocateAttackAction(partyMember.gameObject, GameCursor.CharacterUnderCursor, false);

                                            if (GameInput.GetControl(MappedControl.QUEUE))
                                            {
                                                Onyx.AIBehavior behavior = AIBehaviorManager.AllocateQueuedActionBehavior(attackAction);
                                                partyMember.AIController.BehaviorStack.QueueBehavior(behavior);
                                            }
                                            else
                                            {
                                                // When the member is already carrying out an equal
                                                // attack action, it is left running instead of being
                                                // cancelled and restarted.
                                                Onyx.AIBehavior currentBehav = partyMember.AIController.BehaviorStack.CurrentBehavior;
                                                ActionParams currentParams = currentBehav.AIParams as Game.AI.ActionParams;
                                                if (currentParams != null && currentParams.CurrentAction.Equals(attackAction))
                                                {
                                                    continue;
                                                }

                                                OnCancelAction(partyMember.gameObject);
                                                Onyx.AIBehavior behavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithForcedAction(partyMember.AIController, attackAction, attackAction.ShouldForceTarget);
                                                partyMember.AIController.BehaviorStack.PushForcedBehavior(behavior);
                                            }

                                            partyMember.AIController.ResetHoldTimer();

                                            // Only the highest-priority member speaks the attack
                                            // chatter. A forced attack on a non-enemy also makes a
                                            // random living member react.
                                            if (partyMember == mostImportantMember && !GameState.Paused)
                                            {
                                                ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.AttackIssued, partyMember.gameObject);
                                                if (!isEnemy)
                                                {
                                                    GameUtilities.HaveRandomAlivePartyMemberSay(partyMember.gameObject, ChatterEventType.SawAttackOnFriendly);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            this.IsInForceAttackMode = false;
                            return;
                        }
                    }
                }
            }

            {
                bool isClick = false;
                PartyManager.Instance.ProcessSelection();

                // A click on an active party member counts as a selection click. It only clears
                // the lasso highlights and issues no move.
                if (PartyManager.Instance.IsActivePartyMember(GameCursor.CharacterUnderCursor) && GameInput.GetControlUp(MappedControl.SELECT))
                {
                    isClick = true;
                }

                if (selectedMembers.Count <= 0)
                {
                    this.m_playMovementSound = true;
                    return;
                }

                if (isClick)
                {
                    this.m_playMovementSound = true;

                    foreach (PartyMember member in PartyManager.Instance.GetActivePartyMembers())
                    {
                        if (member != null)
                        {
                            HighlightCharacter highlight = member.GetComponent<HighlightCharacter>();
                            if (highlight != null)
                            {
                                highlight.LassoSelected = false;
                            }
                        }
                    }

                    return;
                }
                else
                {
                    // NoWalk cursors never move the party. Ground that is not walkable only blocks
                    // the move when the formation is not being rotated.
                    if ((GameCursor.DesiredCursor == GameCursor.CursorType.NoWalk) ||
                       ((!this.RotatingFormation && !this.IsMouseOnWalkMesh())))
                    {
                        return;
                    }

                    // Prevent a hold orders command if the left mouse button was released.
                    if (GameInput.GetControlUp(MappedControl.MOVE))
                    {
                        isClick = false;
                    }

                    // Interact cursors, or a usable collider when not rotating, mean the click is
                    // a use. ObjectClicked handles uses, so no move is issued here.
                    bool isUsing = GameCursor.IsInteractCursor(GameCursor.DesiredCursor) || (!this.RotatingFormation && GameCursor.ColliderUnderCursor != null && GameCursor.ColliderUnderCursor.IsUsable);

                    // A move comes from releasing move or rotate, from ending a rotation drag, or
                    // from holding follow-cursor.
                    bool move = GameInput.GetControlUp(MappedControl.MOVE) || GameInput.GetControlUp(MappedControl.ROTATE_FORMATION);
                    move |= this.RotatingFormation && GameInput.GetControlDragEnd(MappedControl.ROTATE_FORMATION);

                    bool wasMouseFollowActive = MouseFollowActive;
                    MouseFollowActive = GameInput.GetControl(MappedControl.FOLLOW_CURSOR_MOVE);
                    bool cancelActions = false;
                    // Releasing follow-cursor cancels all actions and moves the party to the
                    // highest-priority member's current position instead of the mouse, so the
                    // party stops where it is.
                    if (wasMouseFollowActive && !MouseFollowActive)
                    {
                        cancelActions = true;
                        CancelAllActions();
                    }
                    else
                    {
                        move |= MouseFollowActive;
                    }

                    if (GameCursor.DesiredCursor != GameCursor.CursorType.CastAbilityInvalid && !isUsing)
                    {
                        if (move)
                        {
                            if (this.BlockPlayerInput == false)
                            {
                                if (!this.RotatingFormation)
                                {
                                    if (cancelActions == false)
                                    {
                                        if (MouseFollowActive)
                                        {
                                            // While following the cursor, a new move is only
                                            // issued once the mouse is at least one world unit
                                            // (squared distance 1) from the last target. Holding
                                            // the mouse still therefore does not reissue orders
                                            // every frame.
                                            float moveDistance = Onyx.Math.Distance2DSquared(this.FormationRotationPickPosition, GameInput.WorldMousePosition);
                                            if (moveDistance < MOUSE_FOLLOW_DISTANCE_THRESHOLD)
                                            {
                                                return;
                                            }
                                        }
                                        // A plain move targets the raw mouse point.
                                        // PartyMoveToPoint snaps it to the nav mesh. A rotated
                                        // move keeps the pick point that was set when rotation
                                        // began.
                                        this.FormationRotationPickPosition = GameInput.WorldMousePosition;
                                    }
                                    else
                                    {
                                        Vector3 newPoint = PartyManager.Instance.GetHighestPrioritySelectedPartyMember().transform.position;
                                        this.FormationRotationPickPosition = newPoint;
                                    }
                                }

                                this.PartyMoveToPoint(this.FormationRotationPickPosition);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selected members into formation around a target snapped to the nav mesh.
        /// Members that are disabled, or out of turn or movement in tactical combat, are skipped
        /// with a popup where that applies. Others get a run behavior, queued or forced. Then,
        /// outside queue mode, close members are slowed to keep the group together, and outside
        /// combat and cutscenes the start times are staggered.
        /// </summary>
        public void PartyMoveToPoint(Vector3 target)
        {
            if (BlockPlayerInput)
            {
                return;
            }
            target = this.GetPositionOnNavMesh(target);
            // Cancelling modes first ends any cast or force attack, so a move order never leaves
            // targeting active.
            this.CancelModes(true);

            List<PartyMember> selectedMembers = PartyManager.Instance.GetSelectedPartyMembers();

            // Takes the moving state before new orders are given, because the move behaviors
            // pushed below would make every member look as if it were moving.
            s_isPartyMemberAlreadyMoving.Clear();

            foreach (PartyMember partyMember in selectedMembers)
            {
                s_isPartyMemberAlreadyMoving.Add(partyMember != null && partyMember.Mover.IsMoving);
            }

            // Fills each member's DesiredRotationPosition, which the move behaviors below use as
            // their target.
            ResolvePartyMemberFormation(target);

            if (SmartCamera.Instance)
            {
                SmartCamera.Instance.OnPartyMoveCommand();
            }

            PartyMember mostImportantMember = PartyManager.Instance.GetHighestPrioritySelectedPartyMember();
            float highestSpeedMemberDistance = float.MaxValue;
            GameObject highestSpeedMemberGO = null;
            foreach (PartyMember partyMember in PartyManager.Instance.GetSelectedPartyMembers())
            {
                AIBehaviorType aiType = partyMember.AIController.GetCurrentBehaviorType();

                // Can the character move?
                if ((partyMember.AIController.Mover && partyMember.AIController.Mover.Frozen) ||
                    aiType == AIBehaviorType.Stunned || aiType == AIBehaviorType.Paralyzed || aiType == AIBehaviorType.Terrified)
                {
                    // Disabled members do not move. They show a popup naming a Stunned, Paralyzed
                    // or CannotMove effect, checked in that order, and fall through to a frozen
                    // order only if none is found.
                    CharacterStats cs = partyMember.GetComponent<CharacterStats>();
                    if (cs)
                    {
                        StatusEffectInstance s = cs.StatusEffectManager.FindFirstStatusEffectByType(StatusEffectType.Stunned) ??
                                                 cs.StatusEffectManager.FindFirstStatusEffectByType(StatusEffectType.Paralyzed) ??
                                                 cs.StatusEffectManager.FindFirstStatusEffectByType(StatusEffectType.CannotMove);
                        if (s != null)
                        {
                            UIPopcornTextManager.ShowWarning(IDisplayNameUtilities.GetName(s), partyMember.gameObject, 1f);
                        }
                    }
                }
                else if (TacticalModeManager.IsInTacticalCombat(partyMember.AIController))
                {
                    // Whose Turn?
                    if (TacticalModeManager.Instance.WhoseTurn != partyMember.AIController)
                    {
                        // In tactical combat, only the member whose turn it is may move. Other
                        // members are silently skipped.
                        continue;
                    }

                    // AP?
                    if (partyMember.AIController.AvailableMovement <= 0f)
                    {
                        // A member with no movement left shows a table-string warning instead of
                        // moving.
                        UIPopcornTextManager.ShowWarning(GuiStringTable.GetText(5195), partyMember.gameObject, 1f);
                        continue;
                    }
                }

                AIBehavior behavior = null;
                this.m_stats.IdleTimer = 0f;

                // Run move to the member's formation slot with a radius of 0.
                behavior = AIBehaviorManager.AllocateMoveBehavior(partyMember.DesiredRotationPosition, 0, MovementType.Run);
                if (GameInput.GetControl(MappedControl.QUEUE))
                {
                    partyMember.AIController.BehaviorStack.QueueBehavior(behavior);
                }
                else
                {
                    OnCancelAction(partyMember.gameObject);
                    partyMember.AIController.BehaviorStack.PushForcedBehavior(behavior);

                    // Tracks the member closest to its slot. Its distance and mover become the
                    // reference for the bunching slowdown below.
                    float distanceToDestination = Onyx.Math.Distance2D(partyMember.transform.position, partyMember.DesiredRotationPosition);
                    if (distanceToDestination < highestSpeedMemberDistance)
                    {
                        highestSpeedMemberDistance = distanceToDestination;
                        highestSpeedMemberGO = partyMember.gameObject;
                    }

                    // Only forced moves set hold-move. Queued moves leave the current behavior's
                    // hold state as it is.
                    partyMember.AIController.SetHoldMove();
                }

                // The highest-priority member confirms the order once per selection, and not while
                // paused.
                if (partyMember == mostImportantMember && m_playMovementSound && !GameState.Paused)
                {
                    ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.Confirm, partyMember.gameObject);
                    m_playMovementSound = false;
                }
            }

            // If we are directly moving to a target (from the cursor or something), then don't do the following "slow down slowest unit" behavior
            if (!GameInput.GetControl(MappedControl.QUEUE) && highestSpeedMemberGO != null)
            {
                // Force party to stay together if they are going for a long distance by slowing down the party when they are bunched up
                if (selectedMembers.Count > 3)
                {
                    // With more than three members and outside cutscenes, each newly moving member
                    // whose distance is between the reference distance plus 1.5 and plus 5 gets a
                    // wait-for-clear-path behavior. That behavior slows it in proportion to how
                    // far into that band it is.
                    if (!Cutscene.CutsceneActive)   // Cutscene does this already with depart times
                    {
                        for (int i = 0; i < selectedMembers.Count; ++i)
                        {
                            PartyMember partyMember = selectedMembers[i];
                            // if member is null, already moving, currently not moving, is continuing to position, and not mouse follow active
                            if (partyMember == null || s_isPartyMemberAlreadyMoving[i] || partyMember.AIController.GetCurrentBehaviorType() != AIBehaviorType.Move || MouseFollowActive)
                            {
                                continue;
                            }

                            Onyx.AIBehavior currentBehavior = partyMember.AIController.BehaviorStack.CurrentBehavior;
                            // Distance is measured to the current behavior's target position,
                            // which for these members is the move just pushed.
                            float distance = Onyx.Math.Distance2D(partyMember.transform.position, currentBehavior.AIParams.GetPosition());

                            float maxRadiusToOthers = 5f; // The max radius the character can have from other characters before slowing down [has fudge length built in based on later constants]
                            float minRadiusToOthers = 1.5f; // When closer than this, we don't limit by distance from highestSpeedMemberdistance

                            float minMaxRadiusDifference = maxRadiusToOthers - minRadiusToOthers;
                            float slowerFactor = 0.4f;  // The slower proportional factor at the extreme of the radius

                            // If the unit is within the radius, figure out the new rate based on distance and add a waitForClearPath the the stack
                            if (distance < highestSpeedMemberDistance + maxRadiusToOthers && distance > highestSpeedMemberDistance + minRadiusToOthers)
                            {
                                // Grows from 0 at the inner edge to 0.4 at the outer edge. For
                                // example, with the closest member 4 units away and this one 7
                                // away, (7 - 4 - 1.5) / 3.5 * 0.4 is about 0.17.
                                float newProportional = ((distance - highestSpeedMemberDistance - minRadiusToOthers) / minMaxRadiusDifference * slowerFactor);
                                Onyx.AIBehavior checkClearPath = AIBehaviorManager.AllocateWaitForClearPathBehavior(highestSpeedMemberGO.GetComponent<Mover>(),
                                    proportionalSpeedDecrease: newProportional, name: "Bunched Up");
                                partyMember.AIController.BehaviorStack.PushBehavior(checkClearPath);
                            }
                        }
                    }
                }

                // Outside combat and cutscenes, members start a few frames apart. The shuffled
                // indices act as frame delays, for example 0 to 4 for five members.
                if (!GameState.InCombat && !Cutscene.CutsceneActive)
                {
                    s_selectedMemberIndicesShuffled.Clear();
                    for (int i = 0; i < selectedMembers.Count; ++i)
                    {
                        s_selectedMemberIndicesShuffled.Add(i);
                    }
                    s_selectedMemberIndicesShuffled.Shuffle();

                    for (int i = 0; i < selectedMembers.Count; ++i)
                    {
                        PartyMember partyMember = selectedMembers[i];
                        // if member is null, already moving, currently not moving, is continuing to position, and not mouse follow active
                        if (partyMember == null || s_isPartyMemberAlreadyMoving[i] || partyMember.AIController.GetCurrentBehaviorType() != AIBehaviorType.Move || MouseFollowActive)
                        {
                            continue;
                        }

                        // A shuffled index above the global maximum is replaced by a random value
                        // from 0 to that maximum. With a maximum of 3, index 4 becomes one of 0,
                        // 1, 2 or 3. Zero means the member starts at once.
                        int randomFrames = s_selectedMemberIndicesShuffled[i];
                        if (randomFrames > GlobalGameSettingsGameData.Instance.PartyFormationStartMovementMaxFrameDelay)
                        {
                            randomFrames = OEIRandom.RangeInclusive(0, GlobalGameSettingsGameData.Instance.PartyFormationStartMovementMaxFrameDelay);
                        }

                        if (randomFrames == 0)
                        {
                            continue;
                        }

                        // Frame count times the global per-frame time gives the wait in seconds.
                        // The wait behavior is pushed on top of the move, so it runs first.
                        float waitDuration = randomFrames * GlobalGameSettingsGameData.Instance.PartyFormationStartMovementFrameTime;
                        Onyx.AIBehavior waitBehavior = AIBehaviorManager.AllocateWaitDurationBehavior(waitDuration, true);
                        partyMember.AIController.BehaviorStack.PushBehavior(waitBehavior);
                    }
                }
            }
        }

        /// <summary>
        /// Once the player's idle timer passes the global threshold, a random party member plays
        /// idle chatter and the timer starts again.
        /// </summary>
        private void TryPlayIdleSound()
        {
            if (this.m_stats.IdleTimer > ChatterEventsGameData.Instance.IdleTimeThreshold)
            {
                ChatterManager.Instance.StartRandomPartyMemberChatter(ChatterEventType.Idle, false);
                this.m_stats.IdleTimer = 0;
            }
        }

        /// <summary>
        /// Stops at the first engaged member, so one engaged member is enough to show the Disengage
        /// cursor. Null entries are skipped.
        /// </summary>
        public static bool IsSelectedPartyMemberEngaged()
        {
            var members = PartyManager.Instance.GetSelectedPartyMembers();
            bool engaged = false;
            for (int i = 0; (i < members.Count) && !engaged; ++i)
            {
                if (members[i] != null)
                {
                    engaged |= members[i].AIController.IsEngaged();
                }
            }
            return engaged;
        }

        /// <summary>
        /// Sends party members to use a clicked object, unless a cast or force attack is active.
        /// Objects with party markers get every selected member. Otherwise one member is picked:
        /// the most mechanically skilled primary for locked or trapped objects, the nearest primary
        /// otherwise (stealth-aware for NPC interactions). A member already using the object makes
        /// the closest one say it cannot do it.
        /// </summary>
        public void ObjectClicked(Usable usableObject)
        {
            // While the cursor is in casting or force attack mode, don't issue use commands.
            if (GameState.PlayerCharacter.IsActionCursor())
            {
                return;
            }

            // Special case for some objects (e.g. chest with trap and OCL)
            UsableWithPartyMarkers usableWithPartyMarkers = usableObject as UsableWithPartyMarkers;
            // Objects with party markers send every selected member, each either queued or forced.
            // Members already using it are left alone.
            if (usableWithPartyMarkers != null && usableWithPartyMarkers.HasPartyMarkers)
            {
                List<PartyMember> partyMembers = PartyManager.Instance.GetSelectedPartyMembers();
                for (int i = 0; i < partyMembers.Count; ++i)
                {
                    PartyMember partyMember = partyMembers[i];
                    if (partyMember != null)
                    {
                        AIBehavior behavior = null;
                        if (GameInput.GetControl(MappedControl.QUEUE))
                        {
                            behavior = AIBehaviorManager.AllocateUseObjectBehavior(usableObject);
                            partyMember.AIController.BehaviorStack.QueueBehavior(behavior);
                        }
                        else
                        {
                            if (IsPartyMemberUsingObject(partyMember, usableObject))
                            {
                                continue;
                            }

                            OnCancelAction(partyMember.gameObject);

                            behavior = AIBehaviorManager.AllocateUseObjectBehavior(usableObject);
                            partyMember.AIController.BehaviorStack.PushForcedBehavior(behavior);

                            if (SmartCamera.Instance)
                            {
                                SmartCamera.Instance.OnPartyMoveCommand();
                            }
                        }
                    }
                }
                return;
            }
            else
            {
                PartyMember closestToUsable = null;
                OCL oclObject = usableObject as OCL;
                Trap trapObject = usableObject as Trap;

                // Containers can only be used by primary members, so a selection without one
                // ignores the click. Otherwise the lock and trap are looked up on the container
                // object itself.
                bool allowOnlyPrimary = PartyManager.Instance.IsPrimaryPartyMemberSelected();
                // Chests need an extra check for the OCL/Trap
                if (usableObject is Container)
                {
                    // Only primary party members can use the container so the rest of the logic can be skipped
                    if (!allowOnlyPrimary)
                    {
                        return;
                    }

                    if (oclObject == null) { oclObject = usableObject.GetComponent<OCL>(); }
                    if (trapObject == null) { trapObject = usableObject.GetComponent<Trap>(); }
                }

                // A locked lock without the party's key, or an armed trap, needs a skill check.
                // The member who will try is chosen from the primaries by Mechanics skill.
                bool isOCLNeedingBest = oclObject && oclObject.CurrentState == OCLState.Locked &&
                                        !oclObject.PartyHasKey() && oclObject.IsUsable;
                bool isTrapNeedingBest = trapObject && trapObject.Disarmed == false && trapObject.IsUsable;

                // Higher skill wins, and a tie goes to the member at the smaller squared distance.
                // For example, skills 5 at distance 9 and 5 at distance 4 pick the second, while 6
                // at distance 100 beats both.
                if (isOCLNeedingBest || isTrapNeedingBest)
                {
                    PartyMember bestSoFar = null;
                    float distanceSoFar = float.MaxValue;
                    int skillSoFar = -1;

                    List<PartyMember> selectedMembers = PartyManager.Instance.GetSelectedPartyMembers();
                    foreach (PartyMember partyMember in selectedMembers)
                    {
                        if (partyMember == null || !partyMember.IsPrimaryPartyMember())
                        {
                            continue;
                        }

                        CharacterStats cs = partyMember.GetComponent<CharacterStats>();
                        if (cs == null)
                        {
                            continue;
                        }

                        float memberDistance = Onyx.Math.Distance2DSquared(usableObject.transform.position, partyMember.transform.position);
                        int memberSkill = cs.CalculateSkill(SkillManager.MechanicsSkill);
                        if (isTrapNeedingBest)
                        {
                            if (memberSkill >= skillSoFar &&
                                ((memberSkill > skillSoFar) || (memberDistance < distanceSoFar)))
                            {
                                bestSoFar = partyMember;
                                skillSoFar = memberSkill;
                                distanceSoFar = memberDistance;
                            }
                        }
                        else if (oclObject) // Redundant OCL != null check is for R#, which doesn't understand the above line
                        {
                            if (memberSkill >= skillSoFar &&
                                ((memberSkill > skillSoFar) || (memberDistance < distanceSoFar)))
                            {
                                bestSoFar = partyMember;
                                skillSoFar = memberSkill;
                                distanceSoFar = memberDistance;
                            }
                        }
                    }

                    if (bestSoFar != null)
                    {
                        closestToUsable = bestSoFar.GetComponent<PartyMember>();
                    }
                }
                else if (usableObject is NPCInteraction)
                {
                    // Allow lower priority characters to be selected instead for stealth (DE30518)
                    bool hasStealthyMember = PartyManager.Instance.IsAnyPartyMemberInStealth(true);
                    // When any member is in stealth, the nearest selected primary is chosen
                    // without the restriction the second argument applies otherwise.
                    closestToUsable = PartyManager.Instance.GetClosestSelectedPrimaryMember(usableObject.transform.position, !hasStealthyMember);
                }
                else
                {
                    closestToUsable = PartyManager.Instance.GetClosestSelectedPrimaryMember(usableObject.transform.position);
                }
                // End closest check

                List<PartyMember> partyMembers = PartyManager.Instance.GetSelectedPartyMembers();
                // If any selected member is already using the object, no new use is started. The
                // chosen member voices CannotDo instead.
                foreach (PartyMember partyMember in partyMembers)
                {
                    if (IsPartyMemberUsingObject(partyMember, usableObject))
                    {
                        if (closestToUsable != null)
                        {
                            ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.CannotDo, closestToUsable.gameObject);
                        }
                        return;
                    }
                }

                if (closestToUsable != null)
                {
                    AIBehavior behavior = null;
                    bool doingLockpick = false;
                    // A locked door or container that does not strictly require a key, and whose
                    // key the party lacks, is picked. The chosen member announces the lockpick and
                    // skips the CanDo line.
                    if (oclObject != null && oclObject.CurrentState == OCLState.Locked)
                    {
                        // it's a door or container and we don't have the key or a passcode
                        if ((oclObject is Door || oclObject is Container) &&
                            (oclObject.MustHaveKey == false && !oclObject.PartyHasKey()))
                        {
                            doingLockpick = true;
                            ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.LockPick, closestToUsable.gameObject);
                        }
                    }

                    if (GameInput.GetControl(MappedControl.QUEUE))
                    {
                        behavior = AIBehaviorManager.AllocateUseObjectBehavior(usableObject);
                        closestToUsable.AIController.BehaviorStack.QueueBehavior(behavior);
                    }
                    else
                    {
                        // A member already using this object is not cancelled and restarted.
                        if (IsPartyMemberUsingObject(closestToUsable, usableObject))
                        {
                            return;
                        }

                        OnCancelAction(closestToUsable.gameObject);

                        behavior = AIBehaviorManager.AllocateUseObjectBehavior(usableObject);
                        closestToUsable.AIController.BehaviorStack.PushForcedBehavior(behavior);

                        if (!doingLockpick && !(usableObject is NPCInteraction))
                        {
                            ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.CanDo, closestToUsable.gameObject);
                        }

                        if (SmartCamera.Instance)
                        {
                            SmartCamera.Instance.OnPartyMoveCommand();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when the member's current behavior is a use-object behavior aimed at this
        /// exact usable. Null inputs, an empty behavior stack or any other behavior type give
        /// false.
        /// </summary>
        private static bool IsPartyMemberUsingObject(PartyMember partyMember, Usable usable)
        {
            if (partyMember == null || usable == null)
            {
                return false;
            }

            Onyx.AIBehavior currentBehavior = partyMember.AIController.BehaviorStack.CurrentBehavior;
            if (currentBehavior == null)
            {
                return false;
            }

            AIBehaviorType currentBehaviorType = partyMember.AIController.GetCurrentBehaviorType();
            if (currentBehaviorType == Game.GameData.AIBehaviorType.UseObject)
            {
                UseObjectParams ai = currentBehavior.AIParams as UseObjectParams;
                return ai != null && ai.Usable == usable;
            }
            else
            {
                return false;
            }
        }

        public bool IsDragSelecting
        {
            get
            {
                return m_isSelecting;
            }
        }

        /// <summary>
        /// An attack that is null or has a forced target runs at once. A modal ability is pushed
        /// onto the modal stack. Otherwise a consume or cast action is queued or forced, and the
        /// use is recorded. Any other attack enters targeting mode: the cast state is stored,
        /// shaping is reset to 1, a long-cast preview is shown on the caster's tactical turn, and
        /// the cast cursors start. The immediate branch reads ability.GenericAbilityData, so the
        /// ability must be non-null there.
        /// </summary>
        public void StartCastingInput(GenericAbility ability, AttackBase attack, PartyMember partyMember, bool empower, bool queued)
        {
            if (attack == null || attack.HasForcedTarget)
            {
                AIController aiController = partyMember.AIController;

                // Modal abilities are toggled through the modal stack and skip the action,
                // queueing and record-keeping below.
                if (ability.GenericAbilityData.IsModal)
                {
                    aiController.ModalStack.Push(ability);
                }
                else
                {
                    //note: this is arguably happening 2x - once here, and once in the activating attack state
                    Game.AI.Action action;
                    // Food, drug and potion consumables become a consume action aimed at the user.
                    // Everything else becomes a cast aimed at the forced target, or at the caster
                    // when there is no attack, with a shape factor of 1.
                    if (ability.ConsumableOrigin != null && ability.ConsumableOrigin.IsFoodDrugOrPotion)
                    {
                        action = AIBehaviorManager.AllocateConsumeItemAction(partyMember.gameObject, partyMember.gameObject, ability, ability.ConsumableOrigin.AnimationVariation);
                    }
                    else
                    {
                        action = AIBehaviorManager.AllocateCastAction(partyMember.gameObject, attack != null ? attack.ForcedTarget : partyMember.gameObject, ability, empower, 1f);
                    }

                    if (queued)
                    {
                        AIBehavior behavior = AIBehaviorManager.AllocateQueuedActionBehavior(action);
                        aiController.BehaviorStack.QueueBehavior(behavior);
                    }
                    else
                    {
                        // Not restarted when the member is already executing this exact attack.
                        if (attack != null && aiController.GetCurrentAttack() == attack)
                        {
                            return;
                        }

                        // Pressing Empower on an ability the member is already using would otherwise keep cancelling it,
                        // so the action is not restarted in that case.
                        if (ability != null && aiController.GetCurrentAbility() == ability)
                        {
                            return;
                        }

                        OnCancelAction(partyMember.gameObject);

                        AIBehavior behavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithForcedAction(aiController, action, action.ShouldForceTarget);
                        aiController.BehaviorStack.PushForcedBehavior(behavior);
                    }

                    CharacterStats cs = partyMember.GetComponent<CharacterStats>();
                    if (cs != null)
                    {
                        cs.RecordAbilityUsed(action.Ability);
                    }

                    aiController.ResetHoldTimer();
                }
            }
            else
            {
                // Targeting mode: the click handling in OnyxUpdate confirms or cancels the cast
                // later. The shaping factors start at 1 so an earlier cast's size does not carry
                // over.
                this.CastingAbility = ability;
                this.CastingAttack = attack;
                this.m_castPartyMember = partyMember;
                this.m_castEmpowered = empower;
                this.ShapeAdjust = m_desiredAdjust = 1f;
                this.CastingAttack.ShapeAdjust = 1f;
                if (this.CastingAbility != null)
                {
                    this.CastingAbility.ShapeAdjust = 1f;
                }
                if (TacticalModeManager.IsInTacticalCombat() &&
                    this.CastingAttack.IsLongCast && TacticalModeManager.Instance.WhoseTurn == m_castPartyMember.AIController)
                {
                    TacticalModeManager.Instance.CreateLongCastPreview(this.CastingAttack, m_castPartyMember.AIController);
                }
                GameCursor.GenerateCastCursors(this.CastingAbility);
                GameInput.StartCast();
            }
        }

        /// <summary>
        /// Enters retarget mode for an attack that is starting. It throws if the member is null or
        /// its current behavior state is not an AttackIntroState. The ability comes from the
        /// attack's origin, and empowering is off.
        /// </summary>
        public void StartRetargetingInput(PartyMember partyMember)
        {
            if (partyMember == null)
            {
                throw new ArgumentNullException("partyMember");
            }

            AIController ai = partyMember.GetComponent<AIController>();
            AttackIntroState state = ai.BehaviorStack.CurrentBehavior.CurrentState as AttackIntroState;
            if (state == null)
            {
                throw new InvalidOperationException("Attempted to retarget '" + partyMember.name + "' but that character was not in an AttackIntroState.");
            }
            else
            {
                ActionParams params2 = state.Params as ActionParams;

                this.CastingAbility = params2.CurrentAttack.AbilityOrigin;
                this.CastingAttack = params2.CurrentAttack;
                this.m_castPartyMember = partyMember;
                this.m_castEmpowered = false;
                GameCursor.GenerateCastCursors(this.CastingAbility);
                GameInput.StartRetarget();
            }
        }

        /// <summary>
        /// Any change in party selection ends targeting and empowering, because the stored caster
        /// might no longer be selected.
        /// </summary>
        public void OnSelectionChanged()
        {
            if (IsCastingOrRetargeting() || GameCursor.IsEmpowering)
            {
                CancelModes(true);
            }
        }

        /// <summary>
        /// Ends drag selection, force attack and casting. In tactical combat it resets the turn
        /// preview initiative, and removes long-cast previews only when cancelAbility is true.
        /// Casts confirmed through CastCurrentAbility pass false so their long-cast preview stays.
        /// </summary>
        public void CancelModes(bool cancelAbility)
        {
            if (TacticalModeManager.IsInTacticalCombat())
            {
                if (cancelAbility)
                {
                    TacticalModeManager.Instance.RemoveLongCastPreviews();
                }
                TacticalModeManager.Instance.ResetTurnPreviewInitative();
            }
            this.m_isSelecting = false;
            this.IsInForceAttackMode = false;
            this.CancelCasting();
        }

        /// <summary>
        /// Stops everything the player ordered: modes, pending scene transitions and the cursor
        /// mode. Each selected member's action is also cancelled.
        /// </summary>
        public void CancelAllActions()
        {
            this.CancelModes(true);

            SceneTransition.CancelAllSceneTransitions();
            GameCursor.CurrentMode = GameCursor.InputMode.Default;

            List<GameObject> memberList = PartyManager.Instance.GetSelectedPartyMemberGameObjects();
            foreach (GameObject member in memberList)
            {
                if (member != null)
                {
                    this.CancelAction(member);
                }
            }
        }

        /// <summary>
        /// Stops the member's current and queued orders. In tactical combat, a member who is not
        /// taking its turn is left alone. Out of combat, the member is nudged to the nearest
        /// unoccupied spot within 6 units when that spot is more than 0.1 units away (squared
        /// 0.01). A current move is then redirected to that spot, and any other behavior is popped
        /// and replaced by a queued move.
        /// </summary>
        public void CancelAction(GameObject member)
        {
            if (member == null)
            {
                throw new ArgumentNullException("member");
            }

            if (TacticalModeManager.IsInTacticalCombat(member) && !TacticalModeManager.Instance.IsTakingTurn(member))
            {
                return;
            }

            AIController ai = member.GetComponent<AIController>();
            AIBehaviorType ait = ai.GetCurrentBehaviorType();

            bool placeCharacter = false;
            Vector3 positionTo = member.transform.position;

            // Queued orders are dropped in every case. Only the current behavior depends on the
            // placement result below.
            ai.BehaviorStack.ClearQueuedBehaviors();
            ai.ResetHoldTimer();
            if (!GameState.InCombat)
            {
                // If the action was not something we can move from and the person moved to return to a move state
                positionTo = NavMeshUtility.NearestUnoccupiedLocation(member.transform.position, 6f, ai.Mover);

                // If center of the searched sphere of a valid location is farther than the narrowing radius, don't move
                if (Onyx.Math.Distance2DSquared(positionTo, member.transform.position) > 0.01f)
                {
                    placeCharacter = true;
                }
            }

            // If not a move action, or would be a move action but found no spot, then cancel the behavior
            // Note: Due to the move action being kicked off later (so position NavMeshed pretty far away instead),
            // .GetCurrentState() is not a move state in this context
            if (!placeCharacter ||
                ait != AIBehaviorType.Move)
            {
                // The current attack is flagged as cancelled by the user before the behaviors are
                // popped.
                OnCancelAction(member);
                ai.SafePopAllBehaviors();
            }

            // Move to the calculated position via new behavior
            if (placeCharacter)
            {
                Onyx.AIBehavior behavior = ai.BehaviorStack.CurrentBehavior;

                // Add a new state rather than modifying the current move state (which is likely immediately replaced)
                if (ait != Game.GameData.AIBehaviorType.Move)
                {
                    behavior = AIBehaviorManager.AllocateMoveBehavior(positionTo, 0.05f, MovementType.Run);
                    ai.BehaviorStack.QueueBehavior(behavior);
                }
                // Overwrite the current move state's position, since it's likely to be replaced anyways
                else
                {
                    // Reuses the current move behavior with the new spot and a radius of 0.05, and
                    // re-enters it only while the Mover is enabled.
                    behavior.AIParams.SetPosition(positionTo);
                    behavior.AIParams.SetRadius(0.05f);

                    if (ai.Mover.enabled)
                    {
                        ai.BehaviorStack.ReenterCurrentBehavior(); // Refresh current move with the new position
                    }
                }
            }
        }

        /// <summary>
        /// Clears the targeting state and returns the cursor and GameInput to their defaults.
        /// CancelModes calls it, and it does not touch the long-cast previews.
        /// </summary>
        private void CancelCasting()
        {
            this.CastingAbility = null;
            this.CastingAttack = null;
            this.m_castPartyMember = null;
            GameCursor.CurrentMode = GameCursor.InputMode.Default;
            GameCursor.EndCasting();
            GameInput.EndTargetedAttack();
        }

        /// <summary>
        /// Works in screen space with y flipped. The drag corners are sorted into a rectangle, and
        /// a member counts as inside if its screen point is inside or its projected selection
        /// circle meets the rectangle. A click uses an empty rectangle and matches only the member
        /// under the cursor. The first pass only updates lasso highlights. When changeSelection is
        /// set and something was hit, a second pass selects or deselects and plays selection
        /// chatter.
        /// </summary>
        private void PerformSelection(bool changeSelection, bool performDrag)
        {
            Vector3 topLeft = this.m_dragSelectMin;
            Vector3 bottomRight = this.m_dragSelectMax;
            // Flips y so the rectangle and the character screen positions use the same top-left
            // origin.
            topLeft.y = Screen.height - topLeft.y;
            bottomRight.y = Screen.height - bottomRight.y;

            // Swapping the corners gives a positive width and height whichever way the drag went.
            if (bottomRight.x < topLeft.x)
            {
                float tempX = topLeft.x;
                topLeft.x = bottomRight.x;
                bottomRight.x = tempX;
            }
            if (bottomRight.y < topLeft.y)
            {
                float tempY = topLeft.y;
                topLeft.y = bottomRight.y;
                bottomRight.y = tempY;
            }

            Rect bounds = new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y); // Select Bounds

            // Handle just an object under the mouse
            PartyMember objectUnderMouse = null;
            // A click zeroes the rectangle, so the member is matched through objectUnderMouse
            // instead.
            if (!performDrag)
            {
                bounds.Set(0, 0, 0, 0);
                objectUnderMouse = ComponentUtils.GetComponent<PartyMember>(GameCursor.CharacterUnderCursor);
            }

            bool addSelect = GameInput.GetControl(MappedControl.MULTISELECT);
            bool minusSelect = GameInput.GetControl(MappedControl.MULTISELECT_NEGATIVE);

            bool hitSomething = false;

            Camera activeCamera = OnyxMainCamera.MainCamera;
            IEnumerable<PartyMember> activePartyMembers = PartyManager.Instance.GetActivePartyMembers();
            foreach (PartyMember member in activePartyMembers)
            {
                // Inactive members, faction-swapped members and pets are never part of lasso
                // selection.
                if (member == null || !member.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (member.IsFactionSwapped())
                {
                    continue;
                }

                if (member.AIController.IsPet)
                {
                    continue;
                }

                // The on-screen radius is found by projecting a point offset along world x by the
                // selection circle radius (1 when there is no circle). The distance between the
                // two screen points then gives a radius that follows the camera zoom.
                Vector3 screenPosition = activeCamera.WorldToScreenPoint(member.transform.position);
                screenPosition.y = Screen.height - screenPosition.y;

                float characterRadius = 1;
                var selectionCircle = member.GetComponent<ISelectionCircle>();
                if (selectionCircle != null)
                {
                    characterRadius = selectionCircle.Radius;
                }
                Vector3 worldPosition = member.transform.position;
                worldPosition.x += characterRadius;
                worldPosition = activeCamera.WorldToScreenPoint(worldPosition);
                worldPosition.y = Screen.height - worldPosition.y;
                Vector3 distance = worldPosition - screenPosition;

                float radius = distance.magnitude;

                Rect characterBounds = new Rect(screenPosition.x - radius, screenPosition.y - radius, radius * 2, radius * 2);

                bool isWithinRect = bounds.Contains(screenPosition) || bounds.Intersects(characterBounds) || objectUnderMouse == member;

                // Without modifiers, a member is selected exactly when inside. Add keeps members
                // outside as they are and selects those inside. Subtract keeps members outside as
                // they are and deselects those inside.
                bool selectCharacter = (!minusSelect ? isWithinRect : !isWithinRect);
                if (addSelect || minusSelect)
                {
                    if (!isWithinRect)
                    {
                        selectCharacter = PartyManager.Instance.IsSelectedPartyMember(member);
                    }
                }

                if (isWithinRect)
                {
                    hitSomething = true;
                }

                HighlightCharacter highlight = member.GetComponent<HighlightCharacter>();
                // A preview only: LassoSelected shows a pending selection while dragging. On the
                // committing pass it is false, and the second loop applies the real selection.
                if (selectCharacter)
                {
                    if (highlight)
                    {
                        highlight.LassoSelected = !changeSelection;
                        highlight.LassoDeselected = false;
                    }
                }
                else if (highlight)
                {
                    highlight.LassoSelected = false;
                    if (minusSelect)
                    {
                        if (isWithinRect)
                        {
                            highlight.LassoDeselected = true;
                        }
                    }
                }
            }

            // An empty lasso or a click on nothing leaves the selection unchanged.
            if (changeSelection && (hitSomething))
            {
                this.m_playMovementSound = true;

                foreach (PartyMember member in activePartyMembers)
                {
                    if (member == null || !member.gameObject.activeInHierarchy)
                    {
                        continue;
                    }

                    if (member.IsFactionSwapped())
                    {
                        continue;
                    }

                    if (member.AIController.IsPet)
                    {
                        continue;
                    }

                    Vector3 screenPosition = activeCamera.WorldToScreenPoint(member.transform.position);
                    screenPosition.y = Screen.height - screenPosition.y;

                    float characterRadius = 1;
                    var selectionCircle = member.GetComponent<ISelectionCircle>();
                    if (selectionCircle != null)
                    {
                        characterRadius = selectionCircle.Radius;
                    }
                    Vector3 worldPosition = member.transform.position;
                    worldPosition.x += characterRadius;
                    worldPosition = activeCamera.WorldToScreenPoint(worldPosition);
                    worldPosition.y = Screen.height - worldPosition.y;
                    Vector3 distance = worldPosition - screenPosition;

                    float radius = distance.magnitude;

                    Rect characterBounds = new Rect(screenPosition.x - radius, screenPosition.y - radius, radius * 2, radius * 2);

                    bool isWithinRect = bounds.Contains(screenPosition) || bounds.Intersects(characterBounds) || objectUnderMouse == member;

                    bool selectCharacter = (!minusSelect ? isWithinRect : !isWithinRect);
                    if (addSelect || minusSelect)
                    {
                        if (!isWithinRect)
                        {
                            selectCharacter = PartyManager.Instance.IsSelectedPartyMember(member);
                        }
                    }


                    if (selectCharacter)
                    {
                        // Dead or unconscious members are never selected. They are also not
                        // deselected by this branch.
                        if (!member.Health.IsDeadOrUnconscious)
                        {
                            PartyManager.Instance.SelectPartyMember(member);
                        }
                    }
                    else
                    {
                        PartyManager.Instance.DeselectPartyMember(member);
                    }

                    HighlightCharacter highlight = member.GetComponent<HighlightCharacter>();
                    if (highlight)
                    {
                        highlight.LassoSelected = false;
                        highlight.LassoDeselected = false;
                    }
                }

                List<PartyMember> selectedPartyMembers = PartyManager.Instance.GetSelectedPartyMembers();
                // Only the first non-null selected member reacts. Selecting it again in a row
                // counts toward the humor threshold, and the counter starts over once the
                // threshold is reached.
                for (int i = 0; i < selectedPartyMembers.Count; ++i)
                {
                    PartyMember partyMemberSelected = selectedPartyMembers[i];
                    if (partyMemberSelected != null)
                    {
                        if (!partyMemberSelected.IsUnconscious && !GameState.Paused)
                        {
                            if(m_lastSelectedPartyMemberForHumor == partyMemberSelected)
                            {
                                ++m_humorCounter;
                            }
                            else
                            {
                                m_humorCounter = 0;
                            }

                            ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.Selected, partyMemberSelected.gameObject, true);

                            if (ShouldPlaySelectedHumor())
                            {
                                m_humorCounter = 0;
                            }

                            m_lastSelectedPartyMemberForHumor = partyMemberSelected;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// True once the same member has been selected first in a row at least the global threshold
        /// number of times.
        /// </summary>
        public bool ShouldPlaySelectedHumor()
        {
            return m_humorCounter >= ChatterEventsGameData.Instance.SelectHumorThreshold;
        }
        #endregion

        /// <summary>
        /// Setting it starts or ends force-attack input in GameInput. Setting false always ends the
        /// targeted attack input, even when no force attack was active.
        /// </summary>
        public bool IsInForceAttackMode
        {
            get
            {
                return this.m_isInForceAttackMode;
            }
            set
            {
                if (value)
                {
                    GameInput.StartForceAttack();
                }
                else
                {
                    GameInput.EndTargetedAttack();
                }
                this.m_isInForceAttackMode = value;
            }
        }

        /// <summary>
        /// True only when a cast (not a retarget) is active for this exact member and ability.
        /// </summary>
        public bool IsCasting(PartyMember partyMember, GenericAbility ability)
        {
            return IsCasting() && this.m_castPartyMember == partyMember && this.CastingAbility == ability;
        }

        /// <summary>
        /// Shaping only applies to a cast or retarget that has both an ability and an attack. The
        /// caster must also have a SpellShaping status effect, and the attack must allow shape
        /// adjustment.
        /// </summary>
        public bool IsCastingShapable()
        {
            if (!IsCastingOrRetargeting())
            {
                return false;
            }

            if (this.CastingAbility == null || this.CastingAttack == null)
            {
                return false;
            }

            StatusEffectManager statusEffectManger = ComponentUtils.GetComponent<StatusEffectManager>(this.m_castPartyMember);
            return statusEffectManger != null &&
                   statusEffectManger.HasStatusEffectByType(Game.GameData.StatusEffectType.SpellShaping) &&
                   this.CastingAttack.CanShapeAdjust;
        }

        /// <summary>
        /// Reads GameCursor's casting flag, so any code that ends casting through GameCursor also
        /// ends it here.
        /// </summary>
        public static bool IsCasting()
        {
            return GameCursor.IsCasting;
        }

        public static bool IsCastingOrRetargeting()
        {
            return IsCasting() || GameCursor.CurrentMode == GameCursor.InputMode.Retargeting;
        }

        /// <summary>
        /// True while a click would aim an attack instead of moving or using. ObjectClicked uses
        /// this to ignore use clicks.
        /// </summary>
        public bool IsActionCursor()
        {
            return IsCastingOrRetargeting() || this.IsInForceAttackMode;
        }

        private StartPointID m_startPoint;
        public GameData.WorldMapTransitMode StartTransitMode;
        /// <summary>
        /// Distance from the destination at which the tactical movement line stops. It is set by
        /// UpdateMovementLine and subtracted in ProjectedDistance.
        /// </summary>
        private float m_arrivalDistance;

        /// <summary>
        /// A default PointLocation means the start point is referenced by name, so the name
        /// overload is used. Otherwise the fixed location overload is used.
        /// </summary>
        public void SetStartPoint(StartPointID point, UnityEngine.Object context = null)
        {
            if (point.Point == default(StartPoint.PointLocation)) // ReferenceByName
            {
                this.SetStartPoint(point.Name, context);
            }
            else
            {
                this.SetStartPoint(point.Point, context);
            }
        }

        /// <summary>
        /// Records the current map's type alongside the point, and falls back to MapType.None with
        /// a logged error when the scene has no map entry.
        /// </summary>
        public void SetStartPoint(StartPoint.PointLocation point, UnityEngine.Object context = null)
        {
            this.StartPoint = new StartPointID(point);
            if (GameState.Instance.CurrentMap != null)
            {
                this.TransitionLastScene = GameState.Instance.CurrentMap.MapType;
            }
            else
            {
                Debug.LogError("Current scene is not in AllMaps. World map start points may not work correctly.");
                this.TransitionLastScene = MapType.None;
            }
        }

        /// <summary>
        /// An empty name logs an on-screen warning that names the context object, then falls back
        /// to the name PartySpawner so the transition still has a start point.
        /// </summary>
        public void SetStartPoint(string name, UnityEngine.Object context)
        {
            if (string.IsNullOrEmpty(name))
            {
                UIDebug.LogOnScreenWarning("Attempted to use ReferenceByName Start Point with an empty name. Please configure the Start Point on '" + GameUtilities.GetDebugName(context) + "'.", context, UIDebug.Department.Design);
                name = "PartySpawner";
            }

            this.StartPoint = new StartPointID(name);
            if (GameState.Instance.CurrentMap != null)
            {
                this.TransitionLastScene = GameState.Instance.CurrentMap.MapType;
            }
            else
            {
                Debug.LogError("Current scene is not in AllMaps. World map start points may not work correctly.");
                this.TransitionLastScene = MapType.None;
            }
        }

        /// <summary>
        /// Flags the member's current attack as cancelled by the user before new orders replace it.
        /// A null member, one without an AIController, or one with no attack is ignored.
        /// </summary>
        public void OnCancelAction(GameObject partyMember)
        {
            if (partyMember == null)
            {
                return;
            }

            AIController ai = partyMember.GetComponent<AIController>();
            if (ai == null)
            {
                return;
            }

            AttackBase attack = ai.GetCurrentAttack();
            if (attack != null)
            {
                attack.SetUserCancelled();
            }
        }

        #region Money

        /// <summary>
        /// Reads and writes the PlayerInventory component's money, so the player object must carry
        /// one.
        /// </summary>
        public OnyxInt Money
        {
            get
            {
                return this.Inventory.Money;
            }
            set
            {
                this.Inventory.Money = value;
            }
        }

        /// <summary>
        /// True when the current money is at least the amount, so an exact match counts as
        /// affordable.
        /// </summary>
        public bool CanAfford(OnyxInt amount)
        {
            return this.Money >= amount;
        }

        #endregion

        private PlayerInventory m_inventory;

        /// <summary>
        /// Adds tales and updates the tracked maximum captain rank with the new crew trait level.
        /// During a ship duel, the summary is told about the gain and whether the level went up, by
        /// comparing the level before and after. SailorTale tutorials are then triggered.
        /// </summary>
        public void AddSailorTales(int sailorTales)
        {
            int before = GlobalShipSettingsGameData.Instance.GetCrewTraitLevel(this.SailorTales);

            this.SailorTales += sailorTales;

            if (AchievementTracker.Instance)
            {
                AchievementTracker.Instance.ForceSetTrackedStat(TrackedAchievementStat.MaxCaptainRankAchieved, GlobalShipSettingsGameData.Instance.GetCrewTraitLevel(this.SailorTales));
            }

            if (ShipDuelManager.IsInCombatEncounter())
            {
                ShipDuelManager.Instance.AddPlayerSailorTalesToSummary(sailorTales, GlobalShipSettingsGameData.Instance.GetCrewTraitLevel(this.SailorTales) > before);
            }

            TutorialManager.STriggerTutorialsOfType(TutorialEventType.SailorTale);
        }

        /// <summary>
        /// Ignores empty names and names already seen (compared without case), so each sprite is
        /// stored once.
        /// </summary>
        public void MarkCaptainSpriteSeen(string spriteName)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                return;
            }

            if (this.m_worldMapCaptainSpritesSeen == null)
            {
                this.m_worldMapCaptainSpritesSeen = new List<string>();
            }

            if (this.HasSeenCaptainSprite(spriteName))
            {
                return;
            }

            this.m_worldMapCaptainSpritesSeen.Add(spriteName);
        }

        /// <summary>
        /// Compares without regard to case, so names that differ only in letter case count as the
        /// same sprite.
        /// </summary>
        public bool HasSeenCaptainSprite(string spriteName)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                return false;
            }

            if (this.m_worldMapCaptainSpritesSeen == null)
            {
                return false;
            }

            foreach (string sprite in this.m_worldMapCaptainSpritesSeen)
            {
                if (sprite.Equals(spriteName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
