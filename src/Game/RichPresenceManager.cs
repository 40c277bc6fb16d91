/*
 * Publishes the player's current map, character level and class as Discord and Steam rich
 * presence. Discord is initialized on awake with ClientID and shut down on destroy, and its
 * callbacks are pumped every frame. RefreshPresence rebuilds the presence on start and after each
 * level load, and StaticRefreshPresence lets other code trigger it through the singleton. When no
 * player character stats are found, the main-menu presence is published instead.
 */
using UnityEngine;
using Onyx;
using Steamworks;
using Game.GameData;

namespace Game
{
    public class RichPresenceManager : SingletonBehavior<RichPresenceManager>
    {
        public string ClientID;
        /// <summary>
        /// Kept as a field because Initialize takes it by reference.
        /// </summary>
        private DiscordRpc.EventHandlers m_eventHandlers;
        /// <summary>
        /// Reused across refreshes, so fields a branch does not assign keep their earlier values;
        /// for example, details is only set in the menu branch.
        /// </summary>
        private DiscordRpc.RichPresence m_richPresence;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_eventHandlers = new DiscordRpc.EventHandlers();
            DiscordRpc.Initialize(ClientID, ref m_eventHandlers, autoRegister: true, "STEAM_APP_ID");

            GameState.OnLevelLoaded.Subscribe(OnLevelLoaded);
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            RefreshPresence();
        }

        /// <summary>
        /// Clears the Discord presence before shutting Discord down, and clears the Steam presence
        /// only when Steam was initialized.
        /// </summary>
        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            GameState.OnLevelLoaded.Unsubscribe(OnLevelLoaded);

            DiscordRpc.ClearPresence();
            DiscordRpc.Shutdown();

            // Clear steam rich presence
            if (SteamManager.Initialized)
            {
                SteamFriends.ClearRichPresence();
            }
        }

        /// <summary>
        /// Pumps Discord callbacks once per frame.
        /// </summary>
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            DiscordRpc.RunCallbacks();
        }

        private void OnLevelLoaded(string scene)
        {
            RefreshPresence();
        }

        /// <summary>
        /// Does nothing when no instance exists.
        /// </summary>
        public static void StaticRefreshPresence()
        {
            if (RichPresenceManager.Instance)
            {
                RichPresenceManager.Instance.RefreshPresence();
            }
        }

        /// <summary>
        /// Whether stats are found on the player character decides between the in-game and menu
        /// branches; every path ends with one Discord update.
        /// </summary>
        public void RefreshPresence()
        {

            CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(GameState.PlayerCharacter);
            if (stats)
            {

                if (GameState.Instance != null && GameState.Instance.CurrentMap != null)
                {
                    m_richPresence.largeImageKey = GameState.Instance.CurrentMap.DiscordImageKey;
                    // A negative DisplayName marks a map without a display name. Then the image
                    // text and state are blank, but the image key is still the map's.
                    if (GameState.Instance.CurrentMap.DisplayName >= 0)
                    {
                        string displayName = GameState.Instance.CurrentMap.GetDisplayName();
                        if (SteamManager.Initialized)
                        {
                            SteamFriends.SetRichPresence("current_map", displayName);
                        }

                        m_richPresence.largeImageText = displayName;
                        m_richPresence.state = displayName;
                    }
                    else
                    {
                        m_richPresence.largeImageText = string.Empty;
                        m_richPresence.state = string.Empty;
                    }
                }
                else
                {
                    m_richPresence.largeImageKey = string.Empty;
                    m_richPresence.largeImageText = string.Empty;
                    m_richPresence.state = string.Empty;
                }

                CharacterClassGameData primaryClass;
                CharacterClassGameData secondaryClass;
                stats.GetPrimarySecondaryClasses(out primaryClass, out secondaryClass);

                string classText = string.Empty;

                // Class text takes one of three forms: empty with no primary class, a title plus
                // the combined primary and secondary names for two classes, or just the primary
                // name. Both class forms use the primary class for the small image key.
                if (DataObject.IsNullOrEmpty(primaryClass))
                {
                    m_richPresence.smallImageKey = string.Empty;
                    m_richPresence.smallImageText = string.Empty;
                    classText = string.Empty;
                }
                else if (!DataObject.IsNullOrEmpty(secondaryClass))
                {
                    string classTitle = GuiStringTable.GetText(stats.GetClassTitleStringID()) + GuiStringTable.Format(1731, GuiStringTable.Format(4023, primaryClass.GetDisplayName(stats.Gender), secondaryClass.GetDisplayName(stats.Gender)));
                    classText = classTitle;
                    // The key is class_ followed by the lowercased ToString of the primary class
                    // data.
                    m_richPresence.smallImageKey = "class_" + primaryClass.ToString().ToLowerInvariant();
                    m_richPresence.smallImageText = GuiStringTable.Format(1485, Ordinal.Get(stats.Level), classTitle);
                }
                else
                {
                    string classTitle = primaryClass.GetDisplayName(stats.Gender);
                    classText = classTitle;
                    m_richPresence.smallImageKey = "class_" + primaryClass.ToString().ToLowerInvariant();
                    m_richPresence.smallImageText = GuiStringTable.Format(1485, Ordinal.Get(stats.Level), classTitle);
                }

                if (SteamManager.Initialized)
                {
                    // The level is sent as an ordinal string; steam_display names the localization
                    // token Steam uses to show these values.
                    SteamFriends.SetRichPresence("character_level_ord", Ordinal.Get(stats.Level));
                    SteamFriends.SetRichPresence("character_name", stats.GetName());
                    SteamFriends.SetRichPresence("character_class", classText);
                    SteamFriends.SetRichPresence("steam_display", "#InGameDisplay");
                }
            }
            else
            {
                m_richPresence.largeImageKey = "lg_mainmenu";
                m_richPresence.largeImageText = string.Empty;
                // Main-menu presence: a fixed large image key and menu text from the GUI string
                // table, with the other fields blank.
                m_richPresence.state = GuiStringTable.GetText(976);
                m_richPresence.details = string.Empty;
                m_richPresence.smallImageKey = string.Empty;
                m_richPresence.smallImageText = string.Empty;

                if (SteamManager.Initialized)
                {
                    SteamFriends.SetRichPresence("steam_display", "#InMenuDisplay");
                }
            }




            DiscordRpc.UpdatePresence(ref m_richPresence);

        }
    }
}
