/*
 * Holds one ship duel event: ShipDuel-table string ids for its name and an application
 * notification, a location, GUIDs of events it supersedes, crew capacity, turns to resolve, two
 * effect arrays and audio event names. Parse fills these from JSON. UpdateReferences has to run
 * after Parse: it turns SupersedesIDs into Supersedes through an IGameDataProvider, using the
 * ShipDuelEventGameData placeholder where an id is Guid.Empty or does not resolve. The Get methods
 * turn each string id into text, optionally for a gender. Empty supplies one shared placeholder.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.Collections.Generic;

    public class ShipDuelEventComponent : GameDataComponent
    {
        /// <summary>
        /// Null until Empty is first read; every later read returns the same instance.
        /// </summary>
        private static ShipDuelEventComponent s_empty = null;

        public ShipDuelEventComponent() : base()
        {
        }

        public int DisplayName { get; private set; }

        public StringTableType DisplayNameStringTable
        {
            get
            {
                // Both string ids of this class use the ShipDuel table, not Gui.
                return StringTableType.ShipDuel;
            }
        }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(DisplayNameStringTable, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(DisplayNameStringTable, DisplayName, gender);
        }

        public int ApplicationNotification { get; private set; }

        public StringTableType ApplicationNotificationStringTable
        {
            get
            {
                return StringTableType.ShipDuel;
            }
        }

        public string GetApplicationNotification()
        {
            return StringTableManager.GetText(ApplicationNotificationStringTable, ApplicationNotification);
        }

        public string GetApplicationNotification(Gender gender)
        {
            return StringTableManager.GetText(ApplicationNotificationStringTable, ApplicationNotification, gender);
        }

        public ShipLocation Location { get; private set; }

        /// <summary>
        /// After UpdateReferences, holds one entry per SupersedesIDs element in the same order;
        /// null after Parse alone.
        /// </summary>
        public List<ShipDuelEventGameData> Supersedes { get; private set; }

        /// <summary>
        /// Raw ids from Parse; null when the key is absent.
        /// </summary>
        public List<Guid> SupersedesIDs { get; private set; }

        public string Icon { get; private set; }

        public int CrewCapacity { get; private set; }

        public int TurnsToResolve { get; private set; }

        /// <summary>
        /// Effects and OnResolveEffects are stored as parsed and are not touched by
        /// UpdateReferences; each is null when its key is absent.
        /// </summary>
        public ShipDuelEventEffect[] Effects { get; set; }

        public ShipDuelEventEffect[] OnResolveEffects { get; set; }

        public string AudioEventStart { get; private set; }

        public string AudioEventResolved { get; private set; }

        public string AudioEventApplied { get; private set; }

        public string AudioEventProgress { get; private set; }

        public string AudioEventLoop { get; private set; }

        /// <summary>
        /// Read as decimal and cast to float, rounding to the nearest float; 0 when absent.
        /// </summary>
        public float AudioEventLoopFadeOut { get; private set; }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A new list on each call, so running UpdateReferences again rebuilds it instead of
            // appending duplicates; without SupersedesIDs it stays empty.
            this.Supersedes = new List<ShipDuelEventGameData>();
            if (this.SupersedesIDs != null)
            {
                for (int i = 0; i < this.SupersedesIDs.Count; i++)
                {
                    // Placeholders keep indexes aligned with SupersedesIDs. For example, ids [A,
                    // Guid.Empty, C] with C unresolved give [A's event, Empty, Empty].
                    if (this.SupersedesIDs[i] != Guid.Empty)
                    {
                        // The as-cast gives null when the provider's result is null or not a
                        // ShipDuelEventGameData; both cases fall back below.
                        ShipDuelEventGameData item = gameDataManager.GetGameDataObject(this.SupersedesIDs[i]) as ShipDuelEventGameData;
                        if (item != null)
                        {
                            this.Supersedes.Add(item);
                        }
                        else
                        {
                            this.Supersedes.Add(ShipDuelEventGameData.Empty);
                        }
                    }
                    else
                    {
                        this.Supersedes.Add(ShipDuelEventGameData.Empty);
                    }
                }
            }
        }

        public static ShipDuelEventComponent Empty
        {
            get
            {
                if (ShipDuelEventComponent.s_empty == null)
                {
                    ShipDuelEventComponent.s_empty = new ShipDuelEventComponent();
                    ShipDuelEventComponent.s_empty.InitEmptyComponent();
                }
                return ShipDuelEventComponent.s_empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // Only Supersedes and the two ids are set; SupersedesIDs, Effects and OnResolveEffects
            // stay null on the placeholder.
            this.Supersedes = new List<ShipDuelEventGameData>();
            this.DisplayName = -1;
            this.ApplicationNotification = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Stops at the first EndObject. Keys are compared case-sensitively, and a repeated key
            // overwrites the earlier value.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string str = jsonReader.Value as string;
                    if (str.Equals("DisplayName"))
                    {
                        // .Value throws InvalidOperationException on a JSON null, for this and the
                        // other integer reads.
                        this.DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("ApplicationNotification"))
                    {
                        this.ApplicationNotification = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("Location"))
                    {
                        // Enum.Parse is case-sensitive and throws ArgumentException for a name
                        // that is no ShipLocation member.
                        this.Location = (ShipLocation) Enum.Parse(typeof(ShipLocation), jsonReader.ReadAsString());
                    }
                    else if (str.Equals("SupersedesIDs"))
                    {
                        // Only ids are kept here; Supersedes is built from them in
                        // UpdateReferences.
                        this.SupersedesIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (str.Equals("Icon"))
                    {
                        this.Icon = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("CrewCapacity"))
                    {
                        this.CrewCapacity = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("TurnsToResolve"))
                    {
                        this.TurnsToResolve = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("Effects"))
                    {
                        this.Effects = GameDataObject.ParseArray<ShipDuelEventEffect>(jsonReader);
                    }
                    else if (str.Equals("OnResolveEffects"))
                    {
                        this.OnResolveEffects = GameDataObject.ParseArray<ShipDuelEventEffect>(jsonReader);
                    }
                    else if (str.Equals("AudioEventStart"))
                    {
                        this.AudioEventStart = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("AudioEventResolved"))
                    {
                        this.AudioEventResolved = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("AudioEventApplied"))
                    {
                        this.AudioEventApplied = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("AudioEventProgress"))
                    {
                        this.AudioEventProgress = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("AudioEventLoop"))
                    {
                        this.AudioEventLoop = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("AudioEventLoopFadeOut"))
                    {
                        // .Value throws on a JSON null, like the integer reads.
                        this.AudioEventLoopFadeOut = (float) jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returning leaves the reader on this object's closing token for the caller.
                    return;
                }
            }
        }
    }
}
