/*
 * Lists exported characters for import: local exports from CharacterExporter first, then
 * characters found by a Steam Workshop query, all filtered by the search box text. Typing only
 * restarts a short timer that reloads the list locally, while submitting or clearing the search
 * cancels any running Workshop query and sends a new one built from words that name a class, race,
 * subrace or gender. Query results arrive later through a CallResult and are kept in
 * m_entriesFromSteamQuery until the next cancel. Reload also blanks the list when an enabled
 * challenge prohibits party members, and caps the level box one below the player's level.
 */
using System.Collections.Generic;
using Onyx;
using Steamworks;
using UnityEngine;
using TMPro;
using Game.GameData;

namespace Game.UI
{
    public class UIExportedCharactersPopulator : UIPopulator
    {
        /// <summary>
        /// Passed as both the creator and the consumer app ID of the Workshop query.
        /// </summary>
        private const uint WorkshopAppId = 0u;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            if (m_searchBox != null)
            {
                m_searchBox.onValueChanged.AddListener(OnSearchChanged);
                m_searchBox.onSubmit.AddListener(OnSearchSubmit);
            }

            if (m_clearSearch != null)
            {
                UIEventListener.Get(m_clearSearch).onClick += OnClearSearch;
            }
        }

        [SerializeField] private TMP_Text m_errorLabel;

        [SerializeField] private TMP_InputField m_searchBox;

        [SerializeField] private UIIntegerBox m_levelBox;

        /// <summary>
        /// Falls back to 1 when no level box is assigned.
        /// </summary>
        public OnyxInt ImportLevel => m_levelBox != null ? m_levelBox.Value : 1;

        [SerializeField] private UIMultiSpriteImageButton m_customLevelCheckbox;

        public bool UseCustomLevel => m_customLevelCheckbox != null && m_customLevelCheckbox.ToggleState;


        [SerializeField] private GameObject m_clearSearch;

        [Tooltip("Allow searches to also search the Steam workshop?")] public bool SearchWorkshopEnabled;

        /// <summary>
        /// Workshop results of the last completed query, minus characters already exported locally;
        /// Reload shows them after the local ones.
        /// </summary>
        private List<CharacterExportMetadata> m_entriesFromSteamQuery = new List<CharacterExportMetadata>();

        /// <summary>
        /// Seconds left until a pending Reload; zero or less means nothing is pending.
        /// </summary>
        private float m_reloadTimer;

        /// <summary>
        /// Handle of the query in flight; zeroed once released.
        /// </summary>
        private UGCQueryHandle_t m_currentSteamQuery;
        private CallResult<SteamUGCQueryCompleted_t> m_currentQueryListener;

        protected override void OnyxEnable()
        {
            // Reload runs first so the level box Max matches the player's current level before
            // Value is set to it.
            Reload();
            if (m_levelBox != null)
            {
                m_levelBox.Value = m_levelBox.Max;
            }

            CharacterExporter.OnAvailableCharactersChanged.Subscribe(OnAvailableCharactersChanged);
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            if (m_levelBox != null)
            {
                m_levelBox.Value = m_levelBox.Max;
            }

            // Sends the first Workshop query, which also reloads the list.
            SearchWorkshop();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            CharacterExporter.OnAvailableCharactersChanged.Unsubscribe(OnAvailableCharactersChanged);
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (m_reloadTimer > 0)
            {
                // Unscaled time keeps the countdown running while the game's time scale is zero.
                // Example: keystrokes at 0.0 s and 0.3 s reload only once, at 0.7 s.
                m_reloadTimer -= Time.unscaledDeltaTime;

                if (m_reloadTimer <= 0)
                {
                    Reload();
                }
            }
        }

        /// <summary>
        /// Stops the callback of the current query so its results are never added, releases the
        /// handle and drops the earlier results, so a new query starts from an empty Workshop list.
        /// </summary>
        private void CancelSteamQuery()
        {
            // Exit now if Steam is not being used.
            if (!SteamManager.AppUsesSteam)
            {
                return;
            }

            if (m_currentQueryListener != null)
            {
                m_currentQueryListener.Cancel();
            }

            SteamUGC.ReleaseQueryUGCRequest(m_currentSteamQuery);
            m_currentSteamQuery.m_UGCQueryHandle = 0;
            m_entriesFromSteamQuery.Clear();
        }

        private void OnClearSearch(GameObject sender)
        {
            m_searchBox.text = string.Empty;
            CancelSteamQuery();
            SearchWorkshop();
            Reload();
        }

        private void OnSearchChanged(string text)
        {
            // Each keystroke restarts the 0.4 second window; only the local filter reruns, Steam
            // is queried again only on submit or clear.
            m_reloadTimer = 0.4f;
        }

        private void OnSearchSubmit(string text)
        {
            CancelSteamQuery();
            SearchWorkshop();
        }

        private void SearchWorkshop()
        {
            if (!SearchWorkshopEnabled)
            {
                return;
            }

            if (!SteamManager.AppUsesSteam)
            {
                return;
            }

            if (m_searchBox == null)
            {
                return;
            }

            // Asks for ready-to-use items of all users ranked by vote, first page only.
            m_currentSteamQuery = SteamUGC.CreateQueryAllUGCRequest(
                EUGCQuery.k_EUGCQuery_RankedByVote,
                EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items_ReadyToUse,
                new AppId_t(WorkshopAppId),
                new AppId_t(WorkshopAppId),
                1);
            SteamUGC.AddRequiredTag(m_currentSteamQuery, "Character");
            // Key-value tags are needed in the results so CharacterExportMetadata can read the
            // character details.
            SteamUGC.SetReturnKeyValueTags(m_currentSteamQuery, true);

            // Do some rudimentary keyword filtering based on Character attributes.
            var queryParts = m_searchBox.text.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

            // Every word adds a required key-value tag for each kind it names, so all named traits
            // must match. Example: a two-word search naming a race and a class adds one "race" and
            // one "class" requirement; a word naming nothing adds none.
            foreach (string part in queryParts)
            {
                foreach (var cd in CustomGameDataLookup.GetAllClasses())
                {
                    if (string.Equals(part, cd.GetDisplayName(Gender.Male), System.StringComparison.CurrentCultureIgnoreCase) ||
                        string.Equals(part, cd.GetDisplayName(Gender.Female), System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Add keyvalue requirement for queried class.
                        SteamUGC.AddRequiredKeyValueTag(m_currentSteamQuery, "class", cd.ID.ToString());
                        // The first class whose name matches ends the class search for this word.
                        break;
                    }
                    // Lets a hybrid title match inside the inner loop also end the outer class
                    // loop.
                    bool titleFound = false;
                    foreach (var title in cd.HybridClassTitles)
                    {
                        // For hybrid class titles, also require the other class.
                        if (string.Equals(part, title.GetTitle(Gender.Male), System.StringComparison.CurrentCultureIgnoreCase) ||
                            string.Equals(part, title.GetTitle(Gender.Female), System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            SteamUGC.AddRequiredKeyValueTag(m_currentSteamQuery, "class", cd.ID.ToString());
                            // Both classes of the hybrid are required, so only characters carrying
                            // both class tags match.
                            SteamUGC.AddRequiredKeyValueTag(m_currentSteamQuery, "class", title.OtherClassID.ToString());
                            titleFound = true;
                            break;
                        }
                    }
                    if (titleFound)
                    {
                        break;
                    }
                }

                foreach (var rd in CustomGameDataLookup.GetAllRaces())
                {
                    if (string.Equals(part, rd.GetDisplayName(Gender.Male), System.StringComparison.CurrentCultureIgnoreCase) ||
                        string.Equals(part, rd.GetDisplayName(Gender.Female), System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        SteamUGC.AddRequiredKeyValueTag(m_currentSteamQuery, "race", rd.ID.ToString());
                        break;
                    }
                }

                foreach (var sd in CustomGameDataLookup.GetAllSubraces())
                {
                    if (string.Equals(part, sd.GetDisplayName(Gender.Male), System.StringComparison.CurrentCultureIgnoreCase) ||
                        string.Equals(part, sd.GetDisplayName(Gender.Female), System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        SteamUGC.AddRequiredKeyValueTag(m_currentSteamQuery, "subrace", sd.ID.ToString());
                        break;
                    }
                }

                // Gender words are compared with the localized gender strings but tagged with the
                // enum name.
                if (string.Equals(part, GuiStringTable.GetGenderString(Gender.Male), System.StringComparison.CurrentCultureIgnoreCase))
                {
                    SteamUGC.AddRequiredKeyValueTag(m_currentSteamQuery, "gender", Gender.Male.ToString());
                }

                if (string.Equals(part, GuiStringTable.GetGenderString(Gender.Female), System.StringComparison.CurrentCultureIgnoreCase))
                {
                    SteamUGC.AddRequiredKeyValueTag(m_currentSteamQuery, "gender", Gender.Female.ToString());
                }
            }


            SteamAPICall_t querySend = SteamUGC.SendQueryUGCRequest(m_currentSteamQuery);

            // OnSearchQueryCompleted receives the result once Steam runs its callbacks.
            m_currentQueryListener = CallResult<SteamUGCQueryCompleted_t>.Create(OnSearchQueryCompleted);
            m_currentQueryListener.Set(querySend);

            // Shows the list right away, with only local characters when the query was just
            // cancelled.
            Reload();
        }

        private void OnAvailableCharactersChanged()
        {
            Reload();
        }

        private void Reload()
        {
            // The challenge check only runs when an error label is assigned.
            if (m_errorLabel != null)
            {
                var charClasses = GameState.Option.EnabledGodChallenges;

                foreach (var charClass in charClasses)
                {
                    if (charClass.ProhibitPartyMembers)
                    {
                        // This challenge prohibits party members, so you can't import a character.
                        m_errorLabel.text = GuiStringTable.Format(4943, charClass.GetDisplayName());
                        Populate(0);
                        // With the empty object off, only the error message is visible.
                        EmptyObjectEnabled = false;
                        return;
                    }
                }

                EmptyObjectEnabled = true;
                m_errorLabel.text = string.Empty;
            }

            if (m_levelBox != null)
            {
                int level = 1;
                var charStats = ComponentUtils.GetComponent<CharacterStats>(GameState.PlayerCharacter);
                if (charStats != null)
                {
                    level = charStats.Level;
                }

                // Keeps imported characters below the player. Example: a level 8 player gives a
                // Max of 7; a level 1 player gives 0.
                m_levelBox.Max = level - 1;
            }

            {
                // One index across both loops places Workshop clones after the local ones and
                // gives Populate the total count.
                int index = 0;
                foreach (var exportData in CharacterExporter.AvailableCharacters)
                {
                    // Without a search box every character is shown.
                    if (m_searchBox == null || exportData.FilterMatches(m_searchBox.text))
                    {
                        var element = ActivateClone<UIExportedCharacterElement>(index++);

                        element.SelectedObject = exportData;
                    }
                }

                foreach (var exportData in m_entriesFromSteamQuery)
                {
                    if (m_searchBox == null || exportData.FilterMatches(m_searchBox.text))
                    {
                        var element = ActivateClone<UIExportedCharacterElement>(index++);

                        element.SelectedObject = exportData;
                    }
                }

                Populate(index);
            }
        }

        private void OnSearchQueryCompleted(SteamUGCQueryCompleted_t result, bool ioFailure)
        {
            if (ioFailure)
            {
                Debug.LogError("IO Failure when querying Steam Workshop for exported characters.", this);
                return;
            }

            // Each result is read by its index from the still-open query handle, so the handle is
            // released only after this loop.
            for (uint i = 0; i < result.m_unNumResultsReturned; i++)
            {
                try
                {
                    // Attempt to load the character from the details.
                    var metadata = new CharacterExportMetadata(m_currentSteamQuery, i);

                    // Skips Workshop characters that are already exported locally, so none appears
                    // twice.
                    if (CharacterExporter.GetExportedCharacter(metadata.InstanceID) == null)
                    {
                        m_entriesFromSteamQuery.Add(metadata);
                    }
                }

                catch (System.Exception ex)
                {
                    Debug.LogError("Failed to load character from Workshop. See the following exception.");
                    Debug.LogException(ex);
                }
            }

            // It's fine to call these now because we have already read all the data out.
            m_currentQueryListener = null;
            SteamUGC.ReleaseQueryUGCRequest(m_currentSteamQuery);
            m_currentSteamQuery.m_UGCQueryHandle = 0;

            // Shows the newly added Workshop characters.
            Reload();
        }
    }
}
