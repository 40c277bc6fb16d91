/*
 * Drives the character creation and level-up window. It opens for a new player, a new companion or
 * a level-up, and copies the target character into an editable CharacterCreationCharacter. It then
 * leads the user through a chain of controllers, built by following each controller's SucceededBy
 * link from a root chosen by creation type. SignalValueChanged keeps controllers, stages and UI
 * elements in step: it rebuilds ability selection states when class choices change, refreshes the
 * paperdoll preview and re-checks completion. Navigation moves an index along the chain, skipping
 * controllers that ask to be skipped, and swaps the visible controller only after the old one's
 * reverse transition ends. Finishing either loops into another level-up pass while the character
 * can still gain levels, or fades to black and then applies the choices to the real character;
 * cancelling uses the same fade with a different end handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.GameData;
using JetBrains.Annotations;
using Onyx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Math = System.Math;

namespace Game.UI
{
    /// <summary>
    /// Tags this window with the OnCharacterCreationClosed script event, which
    /// CloseCharacterCreation broadcasts after a new player is finished.
    /// </summary>
    [ScriptEventType(ScriptEvent.ScriptEvents.OnCharacterCreationClosed)]
    public class UICharacterCreationManager : UISingletonHudWindow<UICharacterCreationManager>, Game.UI.ISelectAnObject<CharacterCreationCharacter>, IMonoBehaviour
    {
        /// <summary>
        /// Given a path from Backgrounds, chosen by creation type, at the end of Show.
        /// </summary>
        public UIDynamicLoadTexture CharacterCreationBackground;

        public string NewCompanionPrefabString;
        /// <summary>
        /// Objects switched off each time Show runs; null entries are skipped.
        /// </summary>
        public GameObject[] StartsDisabled;
        /// <summary>
        /// Its local scale sets the paperdoll render size, its texture receives the paperdoll
        /// render, and dragging on it rotates the preview.
        /// </summary>
        public UITexture CharacterRenderZone;
        public GameObject CharacterPlatform;
        public UIPaperdollZoomButton ZoomButton;
        /// <summary>
        /// Reset to its end state for a level-up and to its start state for new characters when the
        /// window opens.
        /// </summary>
        public UICharacterCreationTweenTrigger NamePlateTweener;

        /// <summary>
        /// Indexed by CharacterCreationType in Show, so the entries must follow the enum order
        /// NewPlayer, NewCompanion, LevelUp; only the chosen one stays enabled.
        /// </summary>
        public UICharacterCreationController[] RootControllers;
        public UICharacterCreationController AttributesController;
        /// <summary>
        /// First link of the controller chain, always at index 0 of m_controllers.
        /// </summary>
        private UICharacterCreationController m_rootController;

        /// <summary>
        /// Stage components found under the root controller, inactive ones included; each is asked
        /// to refresh its completed state whenever values change.
        /// </summary>
        private UICharacterCreationStage[] m_stages;

        /// <summary>
        /// One background path per creation type, indexed the same way as RootControllers.
        /// </summary>
        public string[] Backgrounds = new string[(int) CharacterCreationType.Count];

        /// <summary>
        /// The ordered controller chain: the root followed by each SucceededBy link until one is
        /// missing.
        /// </summary>
        private List<UICharacterCreationController> m_controllers = new List<UICharacterCreationController>();
        /// <summary>
        /// Position in m_controllers of the shown controller. A value equal to the chain length
        /// means the user has gone past the last controller, and GetController then returns null.
        /// </summary>
        private int m_controllerIndex;
        /// <summary>
        /// Index reached by Clear after skipping controllers that ask to be skipped; CanGoBack
        /// never allows going before it.
        /// </summary>
        private int m_startingControllerIndex;
        /// <summary>
        /// Highest stage index reached so far. It only grows until Clear resets it, and it gates
        /// shortcut jumps and stage completion.
        /// </summary>
        private int m_maxStageVisited;
        public TextMeshPro[] ControllerSubtitles;

        [SerializeField]
        private TMP_Text m_controllerTitle;

        /// <summary>
        /// Controller waiting to be shown once the current one finishes its reverse transition;
        /// HandleTransitionComplete clears it.
        /// </summary>
        private UICharacterCreationController m_nextController;

        public UILevelUpNotification LevelUpNotification;

        public CharacterCreationType CreationType { get; set; }

        /// <summary>
        /// Raised by the CurrentStage setter with the new stage number.
        /// </summary>
        public OnyxEvent<int> OnStageChanged = new OnyxEvent<int>();

        [HideInInspector]
        public GameObject TargetCharacter { get; private set; }

        /// <summary>
        /// When set, CloseCharacterCreation applies the same choices to this object too and then
        /// clears the field.
        /// </summary>
        [HideInInspector]
        public GameObject AdditionalTargetCharacter;     //need to also apply to portrait replication.

        /// <summary>
        /// Level that the current pass levels up to. HandleLevelLooping raises it by one for each
        /// further level, and the ability selection states are built for this level.
        /// </summary>
        [HideInInspector]
        public int EndingLevel;
        /// <summary>
        /// Experience written to the character's stats before FinishLevelUp runs.
        /// </summary>
        private int m_endingXp;
        /// <summary>
        /// Deducted from the player inventory's money when a new character is applied.
        /// </summary>
        private int m_playerCost;
        /// <summary>
        /// Passed to ClearAllAbilities, and used to report a respec rather than a level-up to
        /// analytics.
        /// </summary>
        private bool m_isRespec;

        /// <summary>
        /// ISelectAnObject view of ActiveCharacter; setting it goes through the same setter and so
        /// raises the change event.
        /// </summary>
        public CharacterCreationCharacter SelectedObject
        {
            get
            {
                return ActiveCharacter;
            }
            set
            {
                ActiveCharacter = value;
            }
        }

        private CharacterCreationCharacter m_character;
        /// <summary>
        /// Working copy edited by the UI. Every assignment, even of the same value, triggers
        /// m_onSelectedObjectChanged.
        /// </summary>
        public CharacterCreationCharacter ActiveCharacter
        {
            get
            {
                return m_character;
            }
            set
            {
                m_character = value;
                m_onSelectedObjectChanged.Trigger();
            }
        }

        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
        OnyxEvent ISelectAnObject<CharacterCreationCharacter>.OnSelectedObjectChanged
        {
            get
            {
                return m_onSelectedObjectChanged;
            }
        }

        private int m_currentStage;
        /// <summary>
        /// The setter raises OnStageChanged only when the value actually changes;
        /// OpenCharacterCreation writes the field directly, so reopening the window does not raise
        /// it.
        /// </summary>
        public int CurrentStage
        {
            get
            {
                return m_currentStage;
            }
            set
            {
                if (m_currentStage == value)
                {
                    return;
                }

                m_currentStage = value;
                OnStageChanged.Trigger(m_currentStage);
            }
        }

        /// <summary>
        /// Count is not a real creation type: it sizes Backgrounds and marks the number of values.
        /// </summary>
        public enum CharacterCreationType
        {
            NewPlayer,
            NewCompanion,
            LevelUp,
            Count
        }

        /// <summary>
        /// One pick of abilities at a given character level from a set of progression categories,
        /// optionally tied to a class. Points is how many abilities may be chosen.
        /// SelectedAbilities stays null until TryAddAbilitySelectionState assigns it when the state
        /// is accepted.
        /// </summary>
        public class AbilitySelectionState
        {
            /// <summary>
            /// Convenience constructor for states not tied to a class; CharacterClass becomes
            /// CharacterClassGameData.Empty.
            /// </summary>
            public AbilitySelectionState(ProgressionCategoryFlag category, int characterLevel, BaseProgressionTableGameData progressionTable)
                : this(category, characterLevel, progressionTable, CharacterClassGameData.Empty)
            {
            }

            public int CharacterLevel;
            public ProgressionCategoryFlag Category;
            public string CategoryName;
            public string CategoryUnlockDescription;
            public List<UnlockableAbility> SelectedAbilities;

            /// <summary>
            /// Defaults to one pick; callers overwrite it, and TryAddAbilitySelectionState caps it
            /// to what is actually available.
            /// </summary>
            public int Points = 1;
            public List<BaseProgressionTableGameData> ProgressionTables = new List<BaseProgressionTableGameData>();

            public CharacterClassGameData CharacterClass;

            /// <summary>
            /// A null or empty progression table is not added, so ProgressionTables may start empty
            /// and be filled by the caller.
            /// </summary>
            public AbilitySelectionState(ProgressionCategoryFlag category, int characterLevel, BaseProgressionTableGameData progressionTable, CharacterClassGameData characterClass)
            {
                Category = category;
                CharacterLevel = characterLevel;
                CharacterClass = characterClass;
                if (!DataObject.IsNullOrEmpty(progressionTable))
                {
                    ProgressionTables.Add(progressionTable);
                }
            }

            /// <summary>
            /// True while fewer abilities are picked than Points allows. Example: Points 2 with one
            /// pick gives true.
            /// </summary>
            public bool IsOutstanding
            {
                get
                {
                    return SelectedAbilities.Count < Points;
                }
            }

            /// <summary>
            /// Two states are equal when level, category (compared with Is) and class all match;
            /// selections and points play no part. This lets recalculation carry old picks over to
            /// new states and lets TryAddAbilitySelectionState merge duplicates.
            /// </summary>
            public override bool Equals(object obj)
            {
                AbilitySelectionState other = obj as AbilitySelectionState;
                if (other != null)
                {
                    return other.CharacterLevel == CharacterLevel && Category.Is(other.Category) && other.CharacterClass == CharacterClass;
                }

                return false;
            }

            /// <summary>
            /// An ability fits when its category lies within this state's flags and, when a
            /// character is given, its requirements hold for that character's core data; a null
            /// character skips the requirement check.
            /// </summary>
            public bool IsAbilityValid(UnlockableAbility ability, CharacterCreationCharacter character)
            {
                return Category.Has(ability.Category) && (character == null || ability.RequirementsMet(character.CoreData));
            }

            /// <summary>
            /// Reports the first failing check in the same order as IsAbilityValid. Unlike
            /// IsAbilityValid, a null character here counts as a failure (EmptyCharacter) rather
            /// than a pass.
            /// </summary>
            public UnlockableAbility.RequirementsFailed GetAbilityRequirementsFailed(UnlockableAbility ability, CharacterCreationCharacter character)
            {
                if (!Category.Has(ability.Category))
                {
                    return UnlockableAbility.RequirementsFailed.IncorrectCategory;
                }

                if (character == null)
                {
                    return UnlockableAbility.RequirementsFailed.EmptyCharacter;
                }

                return ability.GetRequirementsFailed(character.CoreData);
            }

            /// <summary>
            /// Mixes only level and category, so states that differ just by class share a hash,
            /// which stays consistent with Equals. Example: level 3 with category hash h gives 3 +
            /// 31h.
            /// </summary>
            public override int GetHashCode()
            {
                return CharacterLevel.GetHashCode() + (Category.GetHashCode() * 31);
            }
        }

        /// <summary>
        /// Counts usable points for the state's whole category.
        /// </summary>
        private static int CalculateNumberOfPointsAbleToUseForSelectionState(AbilitySelectionState selectionState, CharacterCreationCharacter character)
        {
            return CalculateNumberOfPointsAbleToUseForSelectionState(selectionState, character, selectionState.Category);
        }

        /// <summary>
        /// Finds how many of the state's points can actually be spent on one category flag. The
        /// character's level is set to the state's level so the tables list the abilities unlocked
        /// by then, and the result is the smaller of Points and the ability count. Example: Points
        /// 2 with one available ability gives 1. Throws ArgumentException if the flag lies outside
        /// the state's category.
        /// </summary>
        private static int CalculateNumberOfPointsAbleToUseForSelectionState(AbilitySelectionState selectionState, CharacterCreationCharacter character, ProgressionCategoryFlag category)
        {
            if (!selectionState.Category.Has(category))
            {
                throw new ArgumentException("The provided progression category is not available for the provided selection state.");
            }

            int prevLevel = character.CoreData.CharacterLevel;
            // Temporarily changes shared character data; the finally block restores the old level
            // even if a table lookup throws.
            character.CoreData.CharacterLevel = selectionState.CharacterLevel;
            try
            {
                List<UnlockableAbility> potentialAbilities = new List<UnlockableAbility>();

                foreach (BaseProgressionTableGameData table in selectionState.ProgressionTables)
                {
                    // Every table appends into the same list, so abilities from several class
                    // tables add up.
                    table.GetAbilities(potentialAbilities, character.CoreData, category, BaseProgressionTableGameData.DefaultUnlockFilterFlags);
                }

                return Math.Min(selectionState.Points, potentialAbilities.Count);
            }
            finally
            {
                character.CoreData.CharacterLevel = prevLevel;
            }
        }

        /// <summary>
        /// Rebuilds the character's ability selection states for EndingLevel from class power-level
        /// increases, weapon proficiencies and per-class progression point unlocks, passing each
        /// through TryAddAbilitySelectionState. With preserveSelections, picks from a previous
        /// state that Equals a new one are copied over.
        /// </summary>
        public void CalculateAbilitySelectionStates(CharacterCreationCharacter character, bool preserveSelections)
        {
            // Snapshot taken before clearing, so earlier picks can be restored below.
            List<AbilitySelectionState> oldSelectionStates = new List<AbilitySelectionState>(character.AbilitySelectionStates);

            character.AbilitySelectionStates.Clear();

            // classLevel always equals EndingLevel; for EndingLevel 5, prevLevel is 4 and
            // classLevel is 5.
            int prevLevel = EndingLevel - 1;

            int classLevel = prevLevel + 1;

            // No power-level states are built for level 1.
            if (classLevel > 1)
            {
                // A multiclass character reaching a power-level increase gets one state per class
                // it has, each tied to that class and that class's table.
                if (character.IsMulticlassCharacter && CharacterProgressionGameData.Instance.PowerLevelIncreasesAtLevel(true, classLevel))
                {
                    foreach (var characterClass in CustomGameDataLookup.GetAllClasses())
                    {
                        if (!DataObject.IsNullOrEmpty(characterClass) && character.HasClass(characterClass))
                        {
                            var table = ProgressionTableManagerGameData.Instance.GetClassProgressionTable(characterClass);

                            AbilitySelectionState selectionState = new AbilitySelectionState(BaseProgressionTableGameData.UnlockableFlags, classLevel, table, characterClass);
                            TryAddAbilitySelectionState(character, selectionState);
                        }
                    }
                }
                else
                {
                    // Otherwise a single state, not tied to a class, draws from the tables of
                    // every class the character has.
                    AbilitySelectionState selectionState = new AbilitySelectionState(BaseProgressionTableGameData.UnlockableFlags, classLevel, null);
                    foreach (ClassProgressionTable table in ProgressionTableManagerGameData.Instance.ClassTables)
                    {
                        if (character.HasClass(table.CharacterClass))
                        {
                            selectionState.ProgressionTables.Add(table.Table);
                        }
                    }

                    TryAddAbilitySelectionState(character, selectionState);

                    // A single-class character reaching a power-level increase gets another
                    // class-less state with the same flags and level, so it Equals the one above.
                    // If that one was accepted, TryAddAbilitySelectionState merges the two by
                    // adding this state's Points, turning one pick into two.
                    if (!character.IsMulticlassCharacter && CharacterProgressionGameData.Instance.PowerLevelIncreasesAtLevel(false, classLevel))
                    {
                        selectionState = new AbilitySelectionState(BaseProgressionTableGameData.UnlockableFlags, classLevel, ProgressionTableManagerGameData.Instance.GetClassProgressionTable(character.GetSingleClass()));
                        TryAddAbilitySelectionState(character, selectionState);
                    }
                }
            }

            // Proficiency points for this level. When positive, a proficiency state is added with
            // that many points, still capped by the abilities available.
            int weaponProficiencyPoints = CharacterProgressionGameData.Instance.GetWeaponProficiencyPoints(character, classLevel);
            if (weaponProficiencyPoints > 0)
            {
                AbilitySelectionState selectionState = new AbilitySelectionState(ProgressionCategoryFlag.Proficiency, classLevel, ProgressionTableManagerGameData.Instance.ProficienciesProgressionTable);
                selectionState.Points = weaponProficiencyPoints;
                TryAddAbilitySelectionState(character, selectionState);
            }

            foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> classLevelData in character.AllClassLevelData)
            {
                ClassProgressionTableGameData progressionTable = ProgressionTableManagerGameData.Instance.GetClassProgressionTable(classLevelData.Key);

                // Entries with no class key or no class taken are skipped; a class without a
                // progression table is logged and skipped.
                if (DataObject.IsNullOrEmpty(classLevelData.Key) || !classLevelData.Value.HasClass())
                {
                    continue;
                }

                if (DataObject.IsNullOrEmpty(progressionTable))
                {
                    Debug.LogError("CharacterCreation: Failed to find ProgressionTable for class '" + classLevelData.Key + "'.");
                    continue;
                }

                // Each point unlock for this level becomes its own class-tied state, carrying its
                // category name, a gendered unlock description and its point count.
                foreach (ProgressionPointUnlock progressionPointUnlock in progressionTable.GetLevelAbilityPoints(classLevel))
                {
                    AbilitySelectionState selectionState = new AbilitySelectionState(progressionPointUnlock.Categories, classLevel, progressionTable, classLevelData.Key);
                    selectionState.CategoryName = progressionTable.GetCategoryName(selectionState.Category);
                    selectionState.CategoryUnlockDescription = progressionPointUnlock.GetUnlockDescription((Gender)character.Gender);
                    selectionState.Points = progressionPointUnlock.Points;
                    TryAddAbilitySelectionState(character, selectionState);
                }
            }

            // Matching uses Equals, so picks follow a state by level, category and class even
            // though the state objects are new.
            if (preserveSelections)
            {
                foreach (AbilitySelectionState state in character.AbilitySelectionStates)
                {
                    foreach (AbilitySelectionState oldState in oldSelectionStates)
                    {
                        if (state.Equals(oldState))
                        {
                            state.SelectedAbilities.Clear();
                            state.SelectedAbilities.AddRange(oldState.SelectedAbilities);

                            // Drops picks from the end until they fit the new Points. Example:
                            // three old picks against Points 2 removes the last one.
                            while (state.SelectedAbilities.Count > 0 && state.SelectedAbilities.Count > state.Points)
                            {
                                state.SelectedAbilities.RemoveAt(state.SelectedAbilities.Count - 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts a state only if at least one of its category flags has a usable point. On the
        /// first such flag, an existing equal state absorbs it by adding this state's Points.
        /// Otherwise this state's Points is cut to the usable count, its selection list is created
        /// and it is appended. If no flag has usable points, the state is dropped.
        /// </summary>
        private static void TryAddAbilitySelectionState(CharacterCreationCharacter character, AbilitySelectionState state)
        {
            foreach (ProgressionCategoryFlag flag in state.Category.AllFlags())
            {
                int points = CalculateNumberOfPointsAbleToUseForSelectionState(state, character, flag);
                if (points > 0)
                {
                    for (int i = 0; i < character.AbilitySelectionStates.Count; ++i)
                    {
                        if (character.AbilitySelectionStates[i].Equals(state))
                        {
                            // The amount added is the incoming state's own Points, not the capped
                            // count computed above.
                            character.AbilitySelectionStates[i].Points += state.Points;
                            return;
                        }
                    }

                    state.Points = points;
                    state.SelectedAbilities = new List<UnlockableAbility>();
                    character.AbilitySelectionStates.Add(state);
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the window for the given creation type and target. Setup runs only when the window
        /// is not already visible, and if the window manager refuses to show it, nothing else
        /// happens. The depth offset, the Done button state and the exit button are refreshed on
        /// every call.
        /// </summary>
        public void OpenCharacterCreation(CharacterCreationType type, GameObject character, int playerCost, int endingLevel, int endingXp, bool isRespec)
        {
            if (!IsVisible)
            {
                if (!UIWindowManager.Instance.WindowCanShow(this))
                {
                    return;
                }

                TargetCharacter = character;

                CreationType = type;
                EndingLevel = endingLevel;
                m_endingXp = endingXp;
                m_playerCost = playerCost;
                m_isRespec = isRespec;
                // New players and companions start from a blank slate: abilities are cleared,
                // skills are reset when the stats are mutable, and the portrait cache is loaded.
                if (CreationType != CharacterCreationType.LevelUp)
                {
                    CharacterStats stats = character.GetComponent<CharacterStats>();
                    if (stats)
                        stats.ClearAllAbilities(m_isRespec);

                    CharacterStatsMutable mutableStats = stats as CharacterStatsMutable;
                    if (mutableStats != null)
                    {
                        mutableStats.ResetAllSkills();
                    }

                    UICharacterCustomizeManager.LoadPortraitCache();
                }

                if (CreationType == CharacterCreationType.LevelUp)
                {
                    NamePlateTweener.ResetToEnd();
                }
                else
                {
                    NamePlateTweener.ResetToStart();
                }

                // Written to the field, not the property, so no stage change event fires before
                // the window shows.
                m_currentStage = 0;

                ShowWindow();

                // A new player gets an immediate black screen for a couple of frames before fading
                // in. Other types cancel any area transition fade and fade in directly over 0.75
                // seconds.
                if (CreationType == CharacterCreationType.NewPlayer)
                {
                    StartCoroutine(FadeOutAfterDelay());
                }
                else
                {
                    FadeManager.Instance.CancelFade(FadeManager.FadeType.AreaTransition);
                    FadeManager.Instance.FadeFromBlack(FadeManager.FadeType.Script, 0.75f, AudioFadeMode.None);
                }

                // Clears any closing guard left from an earlier session, so the next finish or
                // cancel can start its fade.
                m_closing = false;
            }

            // Pushes the window to a local z of -5 while keeping x and y.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -5);

            HandleDoneVisibility(IsCharacterCreationReadyForCompletion());

            if (ExitButton)
            {
                ExitButton.SetActive(true);
            }
        }

        /// <summary>
        /// Cuts to black instantly, waits two frames, then fades back in over 0.75 seconds.
        /// </summary>
        private IEnumerator FadeOutAfterDelay()
        {
            FadeManager.Instance.CancelFade(FadeManager.FadeType.AreaTransition);
            FadeManager.Instance.FadeToBlack(FadeManager.FadeType.Script, 0.0f, AudioFadeMode.None);

            for (int i = 0; i < 2; i++)
            {
                yield return null;
            }

            FadeManager.Instance.FadeFromBlack(FadeManager.FadeType.Script, 0.75f, AudioFadeMode.None);
        }

        /// <summary>
        /// Returns the points left to spend: the configured pool minus the sum of each base stat's
        /// distance from the creation base value. Stats lowered below the base give points back.
        /// Example: with base 10 and pool 15, stats 12, 10, 8, 10, 10, 10 sum to 0 over base,
        /// leaving 15.
        /// </summary>
        public int GetRemainingAttributePoints(CharacterCreationCharacter activeCharacter)
        {
            int remainingPointsToSpend = 0;
            for (int i = 0; i < activeCharacter.BaseStats.Length; i++)
            {
                remainingPointsToSpend += activeCharacter.BaseStats[i] - ProgressionTableManagerGameData.Instance.CharacterCreationBaseStat;
            }

            return ProgressionTableManagerGameData.Instance.CharacterCreationAttributePoints - remainingPointsToSpend;
        }

        /// <summary>
        /// Raising a stat needs at least one remaining point and the stat below the creation
        /// maximum.
        /// </summary>
        public bool AllowIncStat(CharacterCreationCharacter activeCharacter, AttributeType stat)
        {
            if (GetRemainingAttributePoints(activeCharacter) <= 0)
            {
                return false;
            }

            if (activeCharacter.BaseStats[(int)stat] < ProgressionTableManagerGameData.Instance.CharacterCreationAttributeMaximum)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lowering a stat only checks the creation minimum, since it never costs points.
        /// </summary>
        public bool AllowDecStat(CharacterCreationCharacter activeCharacter, AttributeType stat)
        {
            if (activeCharacter.BaseStats[(int)stat] > ProgressionTableManagerGameData.Instance.CharacterCreationAttributeMinimum)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Drops references to the target, the controllers and the working character before the
        /// base teardown.
        /// </summary>
        protected override void OnyxDestroy()
        {
            TargetCharacter = null;

            if (m_controllers != null)
            {
                m_controllers.Clear();
            }

            m_character = null;

            base.OnyxDestroy();
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            UIEventListener events = UIEventListener.Get(CharacterRenderZone.gameObject);
            // Drags on the render zone rotate the paperdoll preview.
            events.onDrag += new Action<GameObject, Vector2>(OnDragPaperdoll);
        }

        /// <summary>
        /// Only horizontal movement counts, at half rate: a drag of 20 along x rotates by 10.
        /// </summary>
        private void OnDragPaperdoll(GameObject go, Vector2 disp)
        {
            float displacement = disp.x;
            Paperdoll.Rotate(displacement * 0.5f);
        }

        /// <summary>
        /// Turns on or off only those child cameras of the camera control whose names contain one
        /// of the three pass names. Other cameras are left alone, and nothing happens if no camera
        /// control instance exists.
        /// </summary>
        protected void SetMainCameraActive(bool active)
        {
            if (SingletonBehavior<CameraControl>.Instance)
            {
                Camera[] cameraChildren = SingletonBehavior<CameraControl>.Instance.GetComponentsInChildren<Camera>(true);
                for (int i = 0; i < cameraChildren.Length; ++i)
                {
                    if (cameraChildren[i].name.Contains("LightShadowPass") || cameraChildren[i].name.Contains("DepthPrePass") || cameraChildren[i].name.Contains("MainPass"))
                    {
                        cameraChildren[i].gameObject.SetActive(active);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the main cameras and the hair transparency LOD that Show switched off, and
        /// always lets the window hide.
        /// </summary>
        [UsedImplicitly]
        protected override bool Hide(bool forced)
        {
            Paperdoll.DisableCamera();

            SetMainCameraActive(true);

            GameRender.UpdateHairTransparencyLOD(true);

            return true;
        }

        /// <summary>
        /// Prepares the window for the current CreationType, in an order that matters. First the
        /// root controller is chosen and the chain built, and the target's appearance component is
        /// prepared. Then the working character is read from the target before the level-up or
        /// new-character adjustments change it. After that the paperdoll is loaded and the root
        /// controller activated, and finally Clear sets up the first step.
        /// </summary>
        protected override void Show()
        {
            SetMainCameraActive(false);
            GameRender.UpdateHairTransparencyLOD(false);

            foreach (var gameObject in StartsDisabled)
            {
                if (gameObject != null)
                {
                    gameObject.SetActive(false);
                }
            }

            // Keeps an existing working character between openings; one is created only the first
            // time.
            if (SelectedObject == null)
            {
                SelectedObject = new CharacterCreationCharacter();
            }

            switch (CreationType)
            {
                case UICharacterCreationManager.CharacterCreationType.NewPlayer:
                    Paperdoll.CreateCameraCharacterCreation();
                    break;
                case UICharacterCreationManager.CharacterCreationType.NewCompanion:
                    Paperdoll.CreateCameraRecruitment();
                    break;
                case UICharacterCreationManager.CharacterCreationType.LevelUp:
                    Paperdoll.CreateCameraLevelUp();
                    break;
            }

            Paperdoll.SetRenderSize(new Rect(0, 0, CharacterRenderZone.transform.localScale.x, CharacterRenderZone.transform.localScale.y));
            CharacterRenderZone.mainTexture = Paperdoll.RenderImage;

            for (int i = 0; i < RootControllers.Length; ++i)
            {
                RootControllers[i].gameObject.SetActive(false);
            }

            // Only the root for this creation type is enabled; the others stay off.
            m_rootController = RootControllers[(int)CreationType];
            m_rootController.gameObject.SetActive(true);

            CalculateAllControllers();

            // New characters replace any GenericAppearance with an NPCAppearance, which is added
            // only if none exists yet.
            if (CreationType == UICharacterCreationManager.CharacterCreationType.NewPlayer || CreationType == CharacterCreationType.NewCompanion)
            {
                GenericAppearance ga = TargetCharacter.GetComponent<GenericAppearance>();
                if (ga)
                {
                    ga.DestroyAppearance();
                    ResourceManager.DestroyComponent(ga);
                }

                NPCAppearance npca = TargetCharacter.GetComponent<NPCAppearance>();
                if (!npca)
                {
                    ResourceManager.AddComponent<NPCAppearance>(TargetCharacter);
                }
            }

            ActiveCharacter.GetFrom(TargetCharacter);

            if (CreationType == CharacterCreationType.LevelUp)
            {
                LevelUpNotification.gameObject.SetActive(true);
                BeginLevelUp();
            }
            else
            {
                LevelUpNotification.gameObject.SetActive(false);
                BeginNewCharacter();
            }

            m_onSelectedObjectChanged.Trigger();

            Paperdoll.LoadOrCreatePaperDoll(TargetCharacter);

            m_rootController.Activate();
            m_rootController.Show();

            if (CreationType == CharacterCreationType.LevelUp)
            {
                SetLastPickedSubraceForRace(ActiveCharacter.Race, ActiveCharacter.Subrace);
            }
            else
            {
                // New characters start with a random gender, with even odds for each.
                ActiveCharacter.Gender = OEIRandom.FloatValue() < 0.5f ? CustomGameDataLookup.GetGenderDataObject(Gender.Female) : CustomGameDataLookup.GetGenderDataObject(Gender.Male);

                // Seeds a random remembered subrace for each valid race not seen before; entries
                // from earlier openings are kept.
                for (int i = 0; i < CharacterProgressionGameData.Instance.CharacterCreationValidRaces.Count; ++i)
                {
                    RaceGameData race = CharacterProgressionGameData.Instance.CharacterCreationValidRaces[i];
                    if (!LastPickedSubrace.ContainsKey(race))
                    {
                        LastPickedSubrace.Add(race, OEIRandom.Element(race.CharacterCreationSubraces));
                    }
                }

                // Starts as human. InitializeRace reads the remembered subrace by indexer, so the
                // human race must be among the valid races seeded above.
                InitializeRace(CustomGameDataLookup.GetRace(Race.Human));
            }

            CharacterCreationBackground.SetPath(Backgrounds[(int)CreationType]);

            // Clear runs last, so the controller chain and ability states reflect the adjusted
            // working character.
            Clear();
        }

        /// <summary>
        /// Raises every held class by one level in the working copy, so the UI shows the level
        /// being gained.
        /// </summary>
        private void BeginLevelUp()
        {
            foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> classLevelData in ActiveCharacter.AllClassLevelData)
            {
                if (!classLevelData.Value.HasClass())
                {
                    continue;
                }

                classLevelData.Value.ClassLevel++;
            }

            LevelUpNotification.UpdateLabels();
        }

        /// <summary>
        /// New characters start with no class progress and every class selection slot emptied.
        /// </summary>
        private void BeginNewCharacter()
        {
            ActiveCharacter.ClearCharacterClassProgress();
            for (int i = 0; i < ActiveCharacter.ClassSelections.Length; ++i)
            {
                ActiveCharacter.ClassSelections[i] = null;
            }
        }

        /// <summary>
        /// Commits the current level's choices and prepares the next level within the same session.
        /// The choices are applied to the target, experience is set and the level-up finished. Then
        /// the working copy is reread, the animal companion levelled, EndingLevel and each held
        /// class raised by one, and the UI reset. Example: levelling from 3 to 6 finishes 4, then
        /// loops through 5 and 6 before closing.
        /// </summary>
        public void HandleLevelLooping()
        {
            int prevLevel = EndingLevel - 1;

            ActiveCharacter.ApplyTo(CreationType, TargetCharacter, false, false, true, CharacterCreationValueType.All);
            CharacterStats stats = TargetCharacter.GetComponent<CharacterStats>();

            stats.Experience = m_endingXp;
            stats.FinishLevelUp();

            ActiveCharacter.GetFrom(TargetCharacter);
            // Marks the level just committed as the starting point for the next pass.
            ActiveCharacter.StartingLevel = EndingLevel;

            GameObject animalCompanion = GameUtilities.FindAnimalCompanion(stats.gameObject);
            if (animalCompanion)
            {
                CharacterStats companionStats = animalCompanion.GetComponent<CharacterStats>();
                if (companionStats)
                {
                    companionStats.LevelUpToLevel(stats.Level);
                }
            }

            EndingLevel++;
            foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> classLevelData in ActiveCharacter.AllClassLevelData)
            {
                if (!classLevelData.Value.HasClass())
                {
                    continue;
                }

                classLevelData.Value.ClassLevel++;
            }

            Clear();
            LevelUpNotification.UpdateLabels();

            // prevLevel 0 means the pass just committed was level 1, so first-level setup runs: a
            // chant is built from the chanter trait's known phrases, and the animal name is stored
            // on the manager for any animal-companion summon.
            if (prevLevel == 0)
            {
                ChanterTrait chanterTrait = stats.AbilityList.FindAbilityByType<ChanterTrait>();
                if (chanterTrait != null)
                {
                    Chant chant = Chant.CreateEmptyChant(TargetCharacter);
                    chant.SetPhrases(chanterTrait.GetKnownPhrases());
                    chant.OverrideName = GuiStringTable.Format(1632, 1);
                }

                foreach (GenericAbility ability in stats.AbilityList.Abilities)
                {
                    AttackSummon attackSummon = ability.Attack as AttackSummon;
                    if (attackSummon != null &&
                        attackSummon.AttackSummonData.SummonType == AISummonType.AnimalCompanion)
                    {
                        AnimalCompanionManager companionManager = ResourceManager.GetOrAddComponent<AnimalCompanionManager>(TargetCharacter);
                        companionManager.AnimalName = ActiveCharacter.AnimalName;
                    }
                }
            }
        }

        /// <summary>
        /// Sets race, body type, remembered subrace and an empty culture, then resets appearance to
        /// defaults. A godlike race borrows a random valid race for its body type; any other race
        /// uses itself.
        /// </summary>
        private void InitializeRace(RaceGameData race)
        {
            ActiveCharacter.Race = race;
            ActiveCharacter.RacialBodyType = (Race)((Race)race == Race.Godlike ? OEIRandom.Element(CharacterProgressionGameData.Instance.CharacterCreationValidRaces) : race);
            ActiveCharacter.Subrace = LastPickedSubrace[race];
            ActiveCharacter.Culture = CultureGameData.Empty;

            ActiveCharacter.SetDefaultAppearance();
        }

        /// <summary>
        /// For new characters without a speaker, picks the first voice option whose speaker gender
        /// matches the character's gender. It stores that speaker on the working copy, the stats'
        /// starting speaker and the mutable stats. If no option matches, nothing is set.
        /// </summary>
        public void InitializeVoice()
        {
            if (CreationType == CharacterCreationType.NewPlayer || CreationType == CharacterCreationType.NewCompanion)
            {
                List<PlayerVoiceGameData> voiceOptions = new List<PlayerVoiceGameData>();
                ResourceManager.GetGameDataObjects<PlayerVoiceGameData>(voiceOptions);

                if (voiceOptions.Count > 0 && DataObject.IsNullOrEmpty(ActiveCharacter.Speaker))
                {
                    CharacterStats stats = TargetCharacter.GetComponent<CharacterStats>();
                    CharacterStatsMutable mutableStats = TargetCharacter.GetComponent<CharacterStatsMutable>();
                    for (int i = 0; i < voiceOptions.Count; ++i)
                    {
                        PlayerVoiceGameData option = voiceOptions[i];
                        if (option.SpeakerReference.Gender == ActiveCharacter.Gender.GenderComponent.Type)
                        {
                            ActiveCharacter.Speaker = option.SpeakerReference;
                            stats.OverrideStartingSpeakerData = option.SpeakerReference;
                            mutableStats.SetSpeaker(option.SpeakerReference);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For new characters, each portrait populator under the window, active or not, selects its
        /// default portrait.
        /// </summary>
        public void InitializePortrait()
        {
            if (CreationType == CharacterCreationType.NewPlayer || CreationType == CharacterCreationType.NewCompanion)
            {
                UICharacterCreationPortraitPopulator[] portraitPopulators = GetComponentsInChildren<UICharacterCreationPortraitPopulator>(true);
                for (int i = 0; i < portraitPopulators.Length; ++i)
                {
                    portraitPopulators[i].SelectDefaultPortrait();
                }
            }
        }

        /// <summary>
        /// Returns the remembered subrace, falling back to the race's first creation subrace; a
        /// race with no creation subraces makes that index throw.
        /// </summary>
        public SubraceGameData GetLastPickedSubraceForRace(RaceGameData raceData)
        {
            if (LastPickedSubrace != null && LastPickedSubrace.ContainsKey(raceData))
            {
                return LastPickedSubrace[raceData];
            }

            return raceData.CharacterCreationSubraces[0];
        }

        /// <summary>
        /// Remembers a subrace only if it belongs to the race's creation subraces; otherwise the
        /// call is ignored. An existing entry is replaced.
        /// </summary>
        public void SetLastPickedSubraceForRace(RaceGameData pickedRace, SubraceGameData newSubrace)
        {
            if (!pickedRace.CharacterCreationSubraces.Contains(newSubrace))
            {
                return;
            }

            if (LastPickedSubrace == null)
            {
                return;
            }

            if (LastPickedSubrace.ContainsKey(pickedRace))
            {
                LastPickedSubrace[pickedRace] = newSubrace;
            }
            else
            {
                LastPickedSubrace.Add(pickedRace, newSubrace);
            }
        }

        /// <summary>
        /// Remembered subrace per race, kept across openings of the window.
        /// </summary>
        public Dictionary<RaceGameData, SubraceGameData> LastPickedSubrace = new Dictionary<RaceGameData, SubraceGameData>();

        /// <summary>
        /// Rebuilds m_controllers from the root by following SucceededBy until a controller has
        /// none, so the links must not form a loop. Every controller object under this window is
        /// switched off first, the root included; the root is activated again later in Show.
        /// </summary>
        private void CalculateAllControllers()
        {
            m_controllers.Clear();
            m_controllers.Add(m_rootController);

            m_stages = m_rootController.GetComponentsInChildren<UICharacterCreationStage>(true);

            UICharacterCreationController[] children = GetComponentsInChildren<UICharacterCreationController>(true);

            foreach (UICharacterCreationController controller in children)
            {
                controller.gameObject.SetActive(false);
            }

            while (m_controllers[m_controllers.Count - 1].SucceededBy)
            {
                m_controllers.Add(m_controllers[m_controllers.Count - 1].SucceededBy);
            }
        }

        /// <summary>
        /// Set while a finish or cancel fade is running, so a second request is ignored; each end
        /// handler resets it.
        /// </summary>
        private bool m_closing = false;

        /// <summary>
        /// Runs when the cancel fade ends and unsubscribes itself, so it fires once. A new player
        /// returns to the main menu after the game state and cross-scene objects are reset, without
        /// hiding the window here. A new companion's object is destroyed, while a level-up keeps
        /// its target. The window then hides and the screen fades back in.
        /// </summary>
        private void CancelCharacterCreation()
        {
            FadeManager.Instance.OnFadeEnded -= CancelCharacterCreation;
            m_closing = false;

            if (CreationType == CharacterCreationType.NewPlayer)
            {
                Debug.Log("\n");
                Debug.Log("------- LOAD TO MAIN MENU --------\n\n");
                GameState.Instance.Reset(GameState.ResetStyle.FrontEnd);
                RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).DeletedAllObjectsInContainer();
                SceneLoadManager.Instance.LoadScene("MainMenu", SceneLoadMode.NonAdditive);
                return;
            }
            else
            {
                if (CreationType == CharacterCreationType.NewCompanion)
                {
                    ResourceManager.DestroyGameObject(TargetCharacter);
                }
            }

            HideWindow(false);

            FadeManager.Instance.FadeFromBlack(FadeManager.FadeType.Script, 0.75f, AudioFadeMode.MusicAndFx);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Writes the working character onto one target. New characters get their abilities
        /// cleared, the choices applied, global abilities, experience, a finished level-up, the
        /// cost taken from the player's money and a name prefix. A level-up gets experience, a
        /// finished level-up and its animal companion levelled to match.
        /// </summary>
        private void HandleCloseCharacterCreationApply(GameObject target)
        {
            var stats = target.GetComponent<CharacterStats>();

            if (CreationType != CharacterCreationType.LevelUp)
            {
                stats.ClearAllAbilities(m_isRespec);
            }

            // The same value fills both leading flags of ApplyTo: on for new characters, off for
            // level-ups.
            bool hideEquipment = CreationType != CharacterCreationType.LevelUp;
            ActiveCharacter.ApplyTo(CreationType, target, hideEquipment, hideEquipment, true, CharacterCreationValueType.All);

            //The character has been just released from the CharacterCreation and all the attribute and skill are set
            if (CreationType != CharacterCreationType.LevelUp)
            {
                stats.AddGlobalAbilities();

                // Experience is written before FinishLevelUp runs, the same order
                // HandleLevelLooping uses.
                stats.Experience = m_endingXp;
                stats.FinishLevelUp();

                // Skipped if the player has no inventory.
                PlayerInventory playerInventory = GameState.PlayerCharacter.Inventory;
                if (playerInventory)
                    playerInventory.Money -= m_playerCost;


                if (CreationType == CharacterCreationType.NewPlayer)
                {
                    target.name = "Player_" + ActiveCharacter.Name;
                }
                else if (CreationType == CharacterCreationType.NewCompanion)
                {
                    target.name = "Companion_P_" + ActiveCharacter.Name;
                }
            }
            else
            {
                if (CreationType == CharacterCreationType.LevelUp)
                {
                    stats.Experience = m_endingXp;
                    stats.FinishLevelUp();

                    GameObject animalCompanion = GameUtilities.FindAnimalCompanion(stats.gameObject);
                    if (animalCompanion)
                    {
                        CharacterStats companionStats = animalCompanion.GetComponent<CharacterStats>();
                        if (companionStats)
                        {
                            companionStats.LevelUpToLevel(stats.Level);
                        }
                    }
                }
            }

            if (CreationType != CharacterCreationType.LevelUp)
            {
                Grimoire grimoire = Grimoire.Find(target);
                if (grimoire != null)
                {
                    grimoire.OriginalOwnerName = ActiveCharacter.Name;
                }
            }

            // Chant and companion setup runs for new characters and for a level-up whose starting
            // level is 0. After a loop StartingLevel is no longer 0, so this block does not repeat
            // what HandleLevelLooping already did.
            if (CreationType != CharacterCreationType.LevelUp || (ActiveCharacter.StartingLevel == 0 && CreationType == CharacterCreationType.LevelUp))
            {
                ChanterTrait chanterTrait = stats.AbilityList.FindAbilityByType<ChanterTrait>();
                if (chanterTrait != null)
                {
                    // A fresh chant is added to the ability list and filled with one phrase per
                    // known phrase of the chanter trait.
                    Chant chant = Chant.CreateEmptyChant(target);
                    stats.AbilityList.Add(chant);

                    chant.CurrentPhrases.Clear();
                    foreach (var knownPhrase in chanterTrait.GetKnownPhrases())
                    {
                        Phrase phrase = new Phrase();
                        phrase.Initialize(knownPhrase, chant);
                        chant.CurrentPhrases.Add(phrase);
                    }

                    chant.OverrideName = GuiStringTable.Format(1632, 1);
                }

                foreach (GenericAbility ability in stats.AbilityList.Abilities)
                {
                    AttackSummon attackSummon = ability.Attack as AttackSummon;
                    if (attackSummon != null &&
                        attackSummon.AttackSummonData.SummonType == AISummonType.AnimalCompanion)
                    {
                        AnimalCompanionManager companionManager = ResourceManager.GetOrAddComponent<AnimalCompanionManager>(target);
                        companionManager.AnimalName = ActiveCharacter.AnimalName;

                        // On one specific prologue map, a new player's animal companion summon
                        // becomes a pet summoned as a ghost.
                        if (target == GameState.PlayerCharacter.gameObject && CreationType == CharacterCreationType.NewPlayer &&
                            GameState.Instance.CurrentMap != null && GameState.Instance.CurrentMap.MapType == MapType.AR_2102_Prologue_Berath)
                        {
                            attackSummon.OverrideSummonType = AISummonType.Pet;
                            attackSummon.SummonAsGhost = true;
                        }
                    }
                }
            }

            if (CreationType == CharacterCreationType.NewPlayer)
            {
                // Lets string lookups use the new player's gender.
                StringTableManager.PlayerGender = stats.Gender;
            }

            UICharacterCustomizeManager.ClearPortraitCache();

            // Counts each created companion for achievement tracking.
            if (CreationType == CharacterCreationType.NewCompanion)
            {
                if (SingletonBehavior<AchievementTracker>.Instance)
                {
                    SingletonBehavior<AchievementTracker>.Instance.IncrementTrackedStat(TrackedAchievementStat.NumAdventuresCreated);
                }
            }
        }

        /// <summary>
        /// Runs when the finish fade reaches black and unsubscribes itself. A default voice and
        /// portrait are picked before the choices are applied, so ApplyTo includes them, and any
        /// additional target gets the same choices. Follow-up for the creation type then runs,
        /// after which the screen fades in and the window hides.
        /// </summary>
        private void CloseCharacterCreation()
        {
            FadeManager.Instance.OnFadeEnded -= CloseCharacterCreation;

            InitializeVoice();
            InitializePortrait();

            HandleCloseCharacterCreationApply(TargetCharacter);

            if (AdditionalTargetCharacter != null)
            {
                HandleCloseCharacterCreationApply(AdditionalTargetCharacter);
            }

            if (CreationType == CharacterCreationType.NewPlayer)
            {
                ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnCharacterCreationClosed);
                PromotionalUnlockTracker.Instance.Activate();

                RichPresenceManager.StaticRefreshPresence();

                if (AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.Instance.IncrementMemberStateId();
                    AnalyticsManager.Instance.CharacterStateEvent(TargetCharacter, AnalyticsManager.ECharacterUpdateType.NewPlayer, true);
                }
            }
            else if (CreationType == CharacterCreationType.LevelUp)
            {
                // The tutorial fires when the fade-in started below ends.
                FadeManager.Instance.OnFadeEnded += TriggerLevelUpTutorial;
                if (AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.ECharacterUpdateType type = (m_isRespec ? AnalyticsManager.ECharacterUpdateType.Respec : AnalyticsManager.ECharacterUpdateType.LevelUp);
                    AnalyticsManager.Instance.IncrementMemberStateId();
                    AnalyticsManager.Instance.CharacterStateEvent(TargetCharacter, type, true);
                }
            }

            // A new player with a Ghost component has it enabled, and each of its summoned
            // creatures gets one too.
            if (CreationType == CharacterCreationType.NewPlayer)
            {
                Ghost ghost = TargetCharacter.GetComponent<Ghost>();
                if (ghost)
                {
                    ghost.enabled = true;

                    AIController aiController = TargetCharacter.GetComponent<AIController>();
                    if (aiController)
                    {
                        for (int i = 0; i < aiController.SummonedCreatureList.Count; ++i)
                        {
                            aiController.SummonedCreatureList[i].AddComponent<Ghost>();
                        }
                    }
                }
            }

            FadeManager.Instance.FadeFromBlack(FadeManager.FadeType.Script, 0.75f, AudioFadeMode.MusicAndFx);
            HideWindow(false);

            if (CreationType == CharacterCreationType.NewCompanion)
            {
                // The companion joins as active when fewer than five active primary members exist;
                // otherwise it joins as available but inactive and the party window opens.
                // Example: four active members means it joins active, five means it waits.
                if (PartyManager.Instance.GetActivePrimaryPartyMembers().Count < 5)
                {
                    PartyManager.Instance.AddToParty(TargetCharacter, PartyMemberType.Primary, PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);
                    PartyManager.Instance.PlaceNewPartyMember(TargetCharacter);
                }
                else
                {
                    PartyManager.Instance.AddToParty(TargetCharacter, PartyMemberType.Primary, PartyMemberStatus.InactiveAvailable, PartyManager.AddToPartyFlags.None);
                    UIPartyManager.Instance.ShowWindowScripted(false);
                }

                if (AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.Instance.IncrementMemberStateId();
                    AnalyticsManager.Instance.CharacterStateEvent(TargetCharacter, AnalyticsManager.ECharacterUpdateType.NewCompanion, true);
                }
            }

            // Unused assets are unloaded for every type except a new player.
            if (CreationType != CharacterCreationType.NewPlayer)
            {
                Resources.UnloadUnusedAssets();
            }

            // Cleared so the next session does not apply choices to a stale extra target.
            AdditionalTargetCharacter = null;

            m_closing = false;
        }

        /// <summary>
        /// One-shot handler: triggers the level-up tutorials and removes itself from the fade
        /// event.
        /// </summary>
        private void TriggerLevelUpTutorial()
        {
            TutorialManager.STriggerTutorialsOfType(TutorialEventType.LevelUpComplete);
            FadeManager.Instance.OnFadeEnded -= TriggerLevelUpTutorial;
        }

        /// <summary>
        /// Starts a 0.75-second fade to black that calls CancelCharacterCreation when it ends. A
        /// new player fades music and effects, other types only music. Ignored while another close
        /// or cancel is in progress.
        /// </summary>
        public void HandleCharacterCreationCancel()
        {
            if (!m_closing)
            {
                AudioFadeMode audioFadeMode = CreationType == CharacterCreationType.NewPlayer ? AudioFadeMode.MusicAndFx : AudioFadeMode.Music;
                FadeManager.Instance.OnFadeEnded += CancelCharacterCreation;
                FadeManager.Instance.FadeToBlack(FadeManager.FadeType.Script, 0.75f, audioFadeMode);

                m_closing = true;
            }
        }

        /// <summary>
        /// Resets the session to its first step. It rebuilds the controller chain, empties skill
        /// picks, refreshes stages, rebuilds ability states without keeping picks, signals every
        /// value, computes auto-granted abilities for EndingLevel and resets the stage counters. It
        /// then activates the root and advances to the first controller that is not skipped,
        /// recording that index as the earliest one reachable by going back.
        /// </summary>
        private void Clear()
        {
            CalculateAllControllers();

            ActiveCharacter.ActiveSkillSelection = SkillGameData.Empty;
            ActiveCharacter.PassiveSkillSelection = SkillGameData.Empty;
            foreach (UICharacterCreationStage stage in m_stages)
            {
                stage.RefreshCompletedState();
            }

            CalculateAbilitySelectionStates(ActiveCharacter, false);
            m_rootController.SignalValueChanged(CharacterCreationValueType.All);

            ActiveCharacter.CalculateAutoGrantAbilities(EndingLevel);

            // Set through the property, so OnStageChanged fires if a previous pass left a non-zero
            // stage.
            CurrentStage = 0;
            m_maxStageVisited = 0;
            m_controllerIndex = 0;

            SetActiveController(m_controllers[0]);

            SelectNextController();
            m_startingControllerIndex = m_controllerIndex;

            RefreshNextButtons();
        }

        /// <summary>
        /// Message box handler that detaches itself from the sender, then either loops into another
        /// level or starts closing, using the same test as HandleCharacterCreationComplete; the
        /// chosen result is not examined.
        /// </summary>
        private void OnSpellPerEncounterLevelUpDialogConfirmed(UIMessageBox.Result result, UIMessageBox sender)
        {
            var stats = TargetCharacter.GetComponent<CharacterStats>();
            sender.OnDialogEnd -= this.OnSpellPerEncounterLevelUpDialogConfirmed;

            if (null == stats)
            {
                return;
            }

            if (stats.GetMaxLevelCanLevelUpTo() > EndingLevel)
            {
                HandleLevelLooping();
            }
            else
            {
               StartClosingSequence();
            }
        }

        /// <summary>
        /// Plays the final-select sound and starts a 0.75-second fade to black that calls
        /// CloseCharacterCreation when it ends; ignored while a close or cancel is already running.
        /// </summary>
        private void StartClosingSequence()
        {
            if (!m_closing)
            {
                AudioFadeMode audioFadeMode = CreationType == CharacterCreationType.NewPlayer ? AudioFadeMode.MusicAndFx : AudioFadeMode.Music;
                UIAudioManager.Instance.Play(UIAudioEventType.FinalSelect);
                FadeManager.Instance.OnFadeEnded += CloseCharacterCreation;
                FadeManager.Instance.FadeToBlack(FadeManager.FadeType.Script, 0.75f, audioFadeMode);

                m_closing = true;
            }
        }

        /// <summary>
        /// For a level-up whose character can still go past EndingLevel, loops into the next level
        /// instead of closing. A target without stats stops here without closing.
        /// </summary>
        public void HandleCharacterCreationComplete()
        {
            if (CreationType == CharacterCreationType.LevelUp)
            {
                var stats = TargetCharacter.GetComponent<CharacterStats>();
                if (null == stats)
                {
                    return;
                }

                if (stats.GetMaxLevelCanLevelUpTo() > EndingLevel)
                {
                    HandleLevelLooping();
                    return;
                }
            }

            StartClosingSequence();
        }

        /// <summary>
        /// True only when every controller in the chain reports complete; an empty chain counts as
        /// ready.
        /// </summary>
        public bool IsCharacterCreationReadyForCompletion()
        {
            foreach (var controller in m_controllers)
            {
                if (!controller.IsComplete())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Switches the Done button's labels and enabled state. The child label named LevelLabel
        /// shows only during a level-up that has more levels to go, and all other labels show in
        /// the remaining cases, so exactly one group is visible. The button's enabled state follows
        /// the argument.
        /// </summary>
        public void HandleDoneVisibility(bool enabled)
        {
            if (DoneButton)
            {
                UIMultiSpriteImageButton btn = DoneButton.GetComponent<UIMultiSpriteImageButton>();
                CharacterStats stats = TargetCharacter.GetComponent<CharacterStats>();

                TextMeshPro[] labels = DoneButton.GetComponentsInChildren<TextMeshPro>(true);

                foreach (TextMeshPro label in labels)
                {
                    if (label.name == "LevelLabel")
                    {
                        label.gameObject.SetActive(CreationType == CharacterCreationType.LevelUp && stats.GetMaxLevelCanLevelUpTo() != EndingLevel);
                    }
                    else
                    {
                        label.gameObject.SetActive(CreationType != CharacterCreationType.LevelUp || stats.GetMaxLevelCanLevelUpTo() == EndingLevel);
                    }
                }

                if (btn)
                {
                    btn.SetEnabled(enabled);
                }
            }
        }

        public GameObject DoneButton;

        [CanBeNull]
        public GameObject ExitButton;

        /// <summary>
        /// Advances from the current controller when it is complete. It first handles the next
        /// press, then moves either to the controller's own next internal page or to the next
        /// controller in the chain. Past the end of the chain this completes creation instead, and
        /// an incomplete controller stays put.
        /// </summary>
        public void EndStage()
        {
            UICharacterCreationController currentController = GetCurrentController();
            if (currentController != null)
            {
                if (currentController.IsComplete())
                {
                    currentController.OnNextButtonPressed();
                    if (currentController.ShouldAdvanceInternal())
                    {
                        currentController.AdvanceInternal();
                        SetSubtitle(currentController.GetSubTitle());
                    }
                    else
                    {
                        SelectNextController();
                    }
                    RefreshNextButtons();
                }
            }
            else
            {
                HandleCharacterCreationComplete();
            }

            HandleDoneVisibility(IsCharacterCreationReadyForCompletion());
        }

        /// <summary>
        /// Steps back from the current controller to the nearest earlier one that is not skipped.
        /// At index 0 or 1 nothing moves, so going back from the root or from the controller right
        /// after it does nothing.
        /// </summary>
        public void PreviousController()
        {
            if (m_controllerIndex > 1)
            {
                int tryIndex = m_controllerIndex;
                int prevTryIndex = tryIndex;
                UICharacterCreationController controller = GetController(m_controllerIndex);
                while (tryIndex >= 0)
                {
                    // The first pass always moves on, since tryIndex still equals the starting
                    // index.
                    if (tryIndex != prevTryIndex && !controller.ShouldSkip())
                    {
                        break;
                    }

                    tryIndex--;
                    controller = GetController(tryIndex);
                }

                SetActiveController(controller);
            }

            RefreshNextButtons();
        }

        public void NextController()
        {
            EndStage();
        }

        /// <summary>
        /// True when the current index lies past the first controller Clear settled on.
        /// </summary>
        public bool CanGoBack()
        {
            return m_controllerIndex > m_startingControllerIndex;
        }

        /// <summary>
        /// Refreshes every navigation control, inactive ones included, unless the user is past the
        /// last controller.
        /// </summary>
        public void RefreshNextButtons()
        {
            if (GetCurrentController() != null)
            {
                UICharacterCreationNavControl[] navButtons = GetComponentsInChildren<UICharacterCreationNavControl>(true);
                foreach (UICharacterCreationNavControl button in navButtons)
                {
                    button.Refresh();
                }
            }
        }

        /// <summary>
        /// Central change notification. Class or subclass changes rebuild ability states while
        /// keeping picks, and recompute auto-grants. Then every UI element is told, the preview is
        /// refreshed, navigation, stages and the Done button are updated, and the selected-object
        /// event is raised.
        /// </summary>
        public void SignalValueChanged(CharacterCreationValueType valueType)
        {
            const CharacterCreationValueType Class_Or_Subclass = CharacterCreationValueType.Class | CharacterCreationValueType.Subclass;
            if ((valueType & Class_Or_Subclass) != 0)
            {
                CalculateAbilitySelectionStates(SelectedObject, true);
                SelectedObject.CalculateAutoGrantAbilities(EndingLevel);
            }

            UICharacterCreationElement[] elements = GetComponentsInChildren<UICharacterCreationElement>(true);
            foreach (UICharacterCreationElement element in elements)
            {
                element.SignalValueChanged(valueType);
            }

            RefreshCharacter(valueType);
            RefreshNextButtons();

            foreach (UICharacterCreationStage stage in m_stages)
            {
                stage.RefreshCompletedState();
            }

            HandleDoneVisibility(IsCharacterCreationReadyForCompletion());

            m_onSelectedObjectChanged.Trigger();
        }

        public void SignalCustomizationCategoryChanged(UICharacterCreationCustomizationCategory.CustomizationCategory category)
        {
            var customElements = GetComponentsInChildren<UICharacterCreationElement>(true);

            foreach (UICharacterCreationElement element in customElements)
            {
                element.SignalCustomizationCategoryChanged(category);
            }
        }

        /// <summary>
        /// Updates the paperdoll preview for appearance-related changes. For new characters it also
        /// picks the default equipment set: the set from settings, replaced by the valid loadout
        /// with the highest priority. A changed set marks abilities for recalculation in ApplyTo. A
        /// voice-only change applies just the voice; when both kinds change, the appearance branch
        /// passes the full value set.
        /// </summary>
        public void RefreshCharacter(CharacterCreationValueType valueType)
        {
            bool recalcAbilities = false;

            const CharacterCreationValueType refreshAppearanceSubset = CharacterCreationValueType.Gender |
                                                                       CharacterCreationValueType.Race |
                                                                       CharacterCreationValueType.Subrace |
                                                                       CharacterCreationValueType.Culture |
                                                                       CharacterCreationValueType.BodyType |
                                                                       CharacterCreationValueType.Color |
                                                                       CharacterCreationValueType.BodyPart |
                                                                       CharacterCreationValueType.Personality;

            if ((valueType & refreshAppearanceSubset) != 0)
            {
                // Nothing is applied when no paperdoll character exists yet.
                if (Paperdoll.ActivePaperdollCharacter)
                {
                    Paperdoll.HandleAlternateModelDisable();

                    if (CreationType != CharacterCreationType.LevelUp)
                    {
                        //Anything that needs to be handled by default goes here (possibly make some registry)
                        EquipmentSetData defaultEquippedEquipmentSet = CharacterCreationSettingsGameData.Instance.DefaultEquipmentSet;
                        CharacterCreationLoadout selectedLoadout = null;
                        foreach (var loadout in CharacterCreationSettingsGameData.Instance.Loadouts)
                        {
                            if (loadout.IsValidForCharacter(ActiveCharacter.CoreData))
                            {
                                // With >=, a later loadout of equal priority replaces an earlier
                                // one. Example: valid priorities 2, 5, 5 select the third.
                                if (selectedLoadout == null || loadout.GetPriority() >= selectedLoadout.GetPriority())
                                {
                                    selectedLoadout = loadout;
                                }
                            }
                        }

                        if (selectedLoadout != null)
                        {
                            defaultEquippedEquipmentSet = selectedLoadout.Equipment;
                        }

                        if (ActiveCharacter.ClassEquipmentSetData != defaultEquippedEquipmentSet)
                        {
                            ActiveCharacter.ClassEquipmentSetData = defaultEquippedEquipmentSet;
                            recalcAbilities = true;
                        }
                    }

                    ActiveCharacter.ApplyTo(CreationType, Paperdoll.ActivePaperdollCharacter.gameObject,
                                            false, recalcAbilities, false, valueType);
                }
            }
            else if ((valueType & CharacterCreationValueType.Voice) != 0)
            {
                ActiveCharacter.ApplyTo(CreationType, Paperdoll.ActivePaperdollCharacter.gameObject, false, false, false, CharacterCreationValueType.Voice);
            }
        }

        /// <summary>
        /// Clears the preview's appearance override, then sets it from the first selected ability
        /// whose status effects include a form change, loading that form's appearance asset; later
        /// matches are ignored.
        /// </summary>
        public void SetAlternatePaperDollModel()
        {
            Paperdoll.AppearanceOverride = null;
            //Run through and find an appropriate model (if it's available and valid)
            foreach (AbilitySelectionState state in SelectedObject.AbilitySelectionStates)
            {
                if (state != null)
                {
                    foreach (UnlockableAbility unlockables in state.SelectedAbilities)
                    {
                        GenericAbilityGameData genericData = unlockables.AddAbility as GenericAbilityGameData;
                        if (genericData != null)
                        {
                            foreach (StatusEffectGameData statusEffect in genericData.StatusEffects)
                            {
                                ChangeFormEffectComponent component = statusEffect.GetComponent<ChangeFormEffectComponent>();
                                if (component != null)
                                {
                                    Paperdoll.AppearanceOverride = ResourceManager.LoadAsset(component.NewFormAppearance,
                                        AssetBundleHint.Characters, false, RootObjectContainer.ContainerType.LocalScene) as CharacterModelVisualData;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends a full refresh to each controller in the chain, but not to the other UI elements.
        /// </summary>
        public void RefreshAll()
        {
            //Run through the controllers and call SignalValueChanged for each
            foreach (UICharacterCreationController cc in m_controllers)
            {
                cc.SignalValueChanged(CharacterCreationValueType.All);
            }
        }

        /// <summary>
        /// Moves forward to the next controller that is not skipped, calling HandleSkip on each
        /// skipped one. Running off the end completes creation; being past the end already does
        /// nothing.
        /// </summary>
        public void SelectNextController()
        {
            if (GetCurrentController() == null)
            {
                return;
            }

            int currentIndex = m_controllerIndex + 1;
            UICharacterCreationController controller = GetController(currentIndex);
            while (controller && controller.ShouldSkip())
            {
                controller.HandleSkip();
                controller = GetController(++currentIndex);
            }

            if (!controller)
            {
                HandleCharacterCreationComplete();
            }
            else
            {
                SetActiveController(controller);
            }
        }

        /// <summary>
        /// Jumps toward a requested controller without passing unfinished work. It walks the chain
        /// from the start and stops at the target, at the first incomplete controller, or at the
        /// first one with internal pages left. Example: with A complete, B incomplete and C
        /// requested, B becomes active. If the walk ends without stopping, the last controller is
        /// used.
        /// </summary>
        public void MoveToController(UICharacterCreationController newController)
        {
            UICharacterCreationController newControllerFallback = null;

            for (int i = 0; i < m_controllers.Count; ++i)
            {
                newControllerFallback = GetController(i);

                if (newControllerFallback == newController || !newControllerFallback.IsComplete() || newControllerFallback.ShouldAdvanceInternal())
                {
                    break;
                }
            }

            if (newControllerFallback != null)
            {
                SetActiveController(newControllerFallback);
            }
        }

        /// <summary>
        /// Makes a controller current, refusing one that asks to be skipped. Null means moving past
        /// the end: the current controller is told to close, the index becomes the chain length and
        /// the stage comes from the last controller. Otherwise the new controller is stored as
        /// pending and shown only after the current one's reverse transition ends. A controller not
        /// in the chain changes nothing.
        /// </summary>
        public void SetActiveController(UICharacterCreationController newController)
        {
            if (newController && newController.ShouldSkip())
            {
                return;
            }

            UICharacterCreationController currentController = GetCurrentController();

            if (newController == null)
            {
                if (currentController)
                {
                    currentController.OnTransitionEnd.Subscribe(HandleTransitionComplete);
                    currentController.Deactivate();
                }
                m_controllerIndex = m_controllers.Count;

                // Stage tracking only grows here, so revisiting an earlier controller keeps later
                // stages reachable.
                m_maxStageVisited = Math.Max(currentController.GetStageIndex(), m_maxStageVisited);
                CurrentStage = GetStageNumberForController(GetCurrentController());

                HandleDoneVisibility(IsCharacterCreationReadyForCompletion());
                RefreshNextButtons();
                return;
            }

            for (int i = 0; i < m_controllers.Count; ++i)
            {
                if (GetController(i) == newController)
                {
                    m_nextController = newController;
                    if (currentController)
                    {
                        currentController.OnTransitionEnd.Subscribe(HandleTransitionComplete);
                        currentController.Deactivate();
                    }
                    m_controllerIndex = i;
                    SetSubtitle(newController.GetSubTitle());

                    m_maxStageVisited = Math.Max(newController.GetStageIndex(), m_maxStageVisited);
                    CurrentStage = GetStageNumberForController(GetCurrentController());

                    break;
                }
            }

            HandleDoneVisibility(IsCharacterCreationReadyForCompletion());
            RefreshNextButtons();
        }

        /// <summary>
        /// Fires when a controller's transition ends, and acts only on the reverse direction. The
        /// finished controller is unsubscribed, and the pending controller, if any, is subscribed,
        /// activated and shown, so the next swap can wait on its reverse transition in turn.
        /// </summary>
        private void HandleTransitionComplete(UICharacterCreationController controller, AnimationOrTween.Direction direction)
        {
            if (direction == AnimationOrTween.Direction.Reverse)
            {
                OnyxEventUtility.UnsubscribeSafe<Action<UICharacterCreationController, AnimationOrTween.Direction>>(controller.OnTransitionEnd, HandleTransitionComplete);
                if (m_nextController)
                {
                    m_nextController.OnTransitionEnd.Subscribe(HandleTransitionComplete);
                    m_nextController.Activate();
                    m_nextController.Show();
                }
                m_nextController = null;
            }
        }

        /// <summary>
        /// Title overloads set the text from a string table entry, a database string or plain text.
        /// </summary>
        public void OverrideWindowTitle(StringTableType tableType, int id)
        {
            m_controllerTitle.text = StringTableManager.GetText(tableType, id);
        }

        public void OverrideWindowTitle(DatabaseString newDBString)
        {
            m_controllerTitle.text = newDBString.GetText();
        }

        public void OverrideWindowTitle(string title)
        {
            m_controllerTitle.text = title;
        }

        /// <summary>
        /// Subtitle overloads narrow down to a string table lookup, with the GUI table as the
        /// default.
        /// </summary>
        public void OverrideSubtitles(DatabaseString newDBString)
        {
            OverrideSubtitles(newDBString.StringID);
        }

        public void OverrideSubtitles(int newDBStringID)
        {
            OverrideSubtitles(StringTableType.Gui, newDBStringID);
        }

        public void OverrideSubtitles(StringTableType tableType, int id)
        {
            SetSubtitle(StringTableManager.GetText(tableType, id));
        }

        /// <summary>
        /// Reads from the pending controller when one exists, since the current one may still be
        /// transitioning out. A non-empty override title wins over the database title; if neither
        /// is set, the title stays as it is.
        /// </summary>
        public void ResetWindowTitle()
        {
            UICharacterCreationController controllerToReadFrom = GetCurrentController();

            if (m_nextController != null)
            {
                controllerToReadFrom = m_nextController;
            }

            if (controllerToReadFrom != null)
            {
                if (!string.IsNullOrEmpty(controllerToReadFrom.OverrideControllerTitle))
                {
                    OverrideWindowTitle(controllerToReadFrom.OverrideControllerTitle);
                }
                else if (controllerToReadFrom.ControllerTitle.IsValidString)
                {
                    OverrideWindowTitle(controllerToReadFrom.ControllerTitle);
                }
            }
        }

        /// <summary>
        /// Same source choice as ResetWindowTitle, showing that controller's subtitle through the
        /// GUI string table path.
        /// </summary>
        public void ResetSubtitles()
        {
            UICharacterCreationController controllerToReadFrom = GetCurrentController();
            if (m_nextController != null)
            {
                controllerToReadFrom = m_nextController;
            }

            if (controllerToReadFrom != null)
            {
                OverrideSubtitles(controllerToReadFrom.ControllerSubtitle);
            }
        }

        /// <summary>
        /// Returns the first controller in the chain with the given type, or null.
        /// </summary>
        public UICharacterCreationController GetController(UICharacterCreationController.ControllerType type)
        {
            foreach (UICharacterCreationController controller in m_controllers)
            {
                if (controller.Type == type)
                {
                    return controller;
                }
            }

            return null;
        }

        /// <summary>
        /// Out-of-range indices, including the past-the-end value, give null instead of throwing.
        /// </summary>
        public UICharacterCreationController GetController(int index)
        {
            if (index >= m_controllers.Count || index < 0)
            {
                return null;
            }

            return m_controllers[index];
        }

        public UICharacterCreationController GetCurrentController()
        {
            return GetController(m_controllerIndex);
        }

        /// <summary>
        /// None when past the end of the chain.
        /// </summary>
        public UICharacterCreationController.ControllerType GetCurrentControllerType()
        {
            UICharacterCreationController controller = GetCurrentController();
            if (controller)
            {
                return controller.Type;
            }

            return UICharacterCreationController.ControllerType.None;
        }

        /// <summary>
        /// A controller can be jumped to only if its stage has been visited and every controller
        /// before it in the chain is complete; a controller not in the chain is unreachable.
        /// </summary>
        public bool IsControllerReachableByShortcut(UICharacterCreationController targetController)
        {
            if (m_maxStageVisited < targetController.GetStageIndex())
            {
                return false;
            }

            foreach (UICharacterCreationController controller in m_controllers)
            {
                if (controller == targetController)
                {
                    return true;
                }

                if (!controller.IsComplete())
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// A stage counts as complete only if a later stage has been visited and every controller
        /// up to the end of that stage is complete; reaching the first controller after the stage
        /// returns true. Example: with stages 0, 0, 1, 2 and the first two controllers complete,
        /// stage 0 is complete once the stage-1 controller is reached. If no controller follows the
        /// stage, the result is whether it was found.
        /// </summary>
        public bool IsStageComplete(int index)
        {
            bool found = false;
            if (m_maxStageVisited <= index)
            {
                return false;
            }

            foreach (UICharacterCreationController controller in m_controllers)
            {
                if (controller.GetStageIndex() == index)
                {
                    found = true;
                }
                else if (found)
                {
                    return true;
                }

                if (!controller.IsComplete())
                {
                    return false;
                }
            }

            return found;
        }

        /// <summary>
        /// Null stands for past the end and maps to the last controller's stage; an empty chain
        /// fails here.
        /// </summary>
        public int GetStageNumberForController(UICharacterCreationController controller)
        {
            if (controller == null)
            {
                controller = m_controllers[m_controllers.Count - 1];
            }

            return controller.GetStageIndex();
        }

        /// <summary>
        /// Writes the text in upper case to every subtitle label.
        /// </summary>
        private void SetSubtitle(string text)
        {
            foreach (TextMeshPro t in ControllerSubtitles)
            {
                t.text = text.ToUpperLocal();
            }
        }

        public static List<string> GetVoiceVariations(CharacterCreationCharacter character)
        {
            return null;
        }

        /// <summary>
        /// These overloads read gender and subrace from either a working character or live stats.
        /// </summary>
        public static List<string> GetModelVariations(List<string> buffer, CharacterCreationCharacter character, UICharacterCreationAppearanceSetter.AppearanceType appearanceType)
        {
            return GetModelVariations(buffer, (Gender)character.Gender, character.Subrace, appearanceType);
        }

        public static List<string> GetModelVariations(List<string> buffer, CharacterStats character, UICharacterCreationAppearanceSetter.AppearanceType appearanceType)
        {
            return GetModelVariations(buffer, character.Gender, character.SubraceData, appearanceType);
        }

        /// <summary>
        /// Appends the available model paths for the appearance type to buffer and returns that
        /// same list. Heads come from the subrace's own per-gender lists, with any non-male gender
        /// using the female list. Hair and facial hair come from shared per-gender lists and add
        /// nothing when the subrace can't have them. Other appearance types add nothing.
        /// </summary>
        public static List<string> GetModelVariations(List<string> buffer, Gender gender, SubraceGameData subrace, UICharacterCreationAppearanceSetter.AppearanceType appearanceType)
        {
            SubraceAppearanceData subraceInfo = NPCAppearanceOptionsGameData.Instance.GetSubraceAppearanceData(subrace);

            switch (appearanceType)
            {
                case UICharacterCreationAppearanceSetter.AppearanceType.Head:
                    if (gender == Gender.Male)
                    {
                        for (int i = 0; i < subraceInfo.MaleHeadAppearancePieces.Length; ++i)
                        {
                            if (IsAvailable(subraceInfo.MaleHeadAppearancePieces[i].ModelVisualDataPath))
                            {
                                buffer.Add(subraceInfo.MaleHeadAppearancePieces[i].ModelVisualDataPath);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < subraceInfo.FemaleHeadAppearancePieces.Length; ++i)
                        {
                            if (IsAvailable(subraceInfo.FemaleHeadAppearancePieces[i].ModelVisualDataPath))
                            {
                                buffer.Add(subraceInfo.FemaleHeadAppearancePieces[i].ModelVisualDataPath);
                            }
                        }
                    }
                    break;
                case UICharacterCreationAppearanceSetter.AppearanceType.Hair:
                    if (!subraceInfo.CanHaveHair)
                    {
                        return buffer;
                    }

                    AppearancePiece[] hairPieces = gender == Gender.Male
                                                    ? NPCAppearanceOptionsGameData.Instance.MaleHairLists.HairAppearancePieces
                                                    : NPCAppearanceOptionsGameData.Instance.FemaleHairLists.HairAppearancePieces;
                    for (int i = 0; i < hairPieces.Length; ++i)
                    {
                        if (IsAvailable(hairPieces[i].ModelVisualDataPath))
                        {
                            buffer.Add(hairPieces[i].ModelVisualDataPath);
                        }
                    }
                    return buffer;
                case UICharacterCreationAppearanceSetter.AppearanceType.FacialHair:
                    if (!subraceInfo.CanHaveFacialHair)
                    {
                        return buffer;
                    }

                    AppearancePiece[] facialPieces = gender == Gender.Male
                                                    ? NPCAppearanceOptionsGameData.Instance.MaleHairLists.FacialHairAppearancePieces
                                                    : NPCAppearanceOptionsGameData.Instance.FemaleHairLists.FacialHairAppearancePieces;
                    for (int i = 0; i < facialPieces.Length; ++i)
                    {
                        if (IsAvailable(facialPieces[i].ModelVisualDataPath))
                        {
                            buffer.Add(facialPieces[i].ModelVisualDataPath);
                        }
                    }
                    return buffer;
            }

            return buffer;
        }

        /// <summary>
        /// A path is unavailable when it contains, ignoring case, the data string of any package
        /// other than the base game that is not owned.
        /// </summary>
        private static bool IsAvailable(string path)
        {
            foreach (KeyValuePair<ProductPackage, string> pair in ProductConfiguration.PackageDataPairs)
            {
                if (pair.Key == ProductPackage.BaseGame)
                {
                    continue;
                }

                if (!ProductConfiguration.HasPackage(pair.Key) && path.Contains(pair.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Counts options from the raw lists without the package filter used by GetModelVariations,
        /// so the two counts can differ. Genders other than male and female throw for the head,
        /// hair and facial hair types.
        /// </summary>
        public static int GetTotalModelVariations(CharacterCreationCharacter character, UICharacterCreationAppearanceSetter.AppearanceType atype)
        {
            SubraceAppearanceData subraceInfo = NPCAppearanceOptionsGameData.Instance.GetSubraceAppearanceData(character.Subrace);

            if ( !character.Subrace.CanHaveHair && atype == UICharacterCreationAppearanceSetter.AppearanceType.Hair)
            {
                return 1;//NO HAIR
            }

            if (!subraceInfo.CanHaveFacialHair && atype == UICharacterCreationAppearanceSetter.AppearanceType.FacialHair)
            {
                return 0;//NO Facial Hair
            }

            switch (atype)
            {
                case UICharacterCreationAppearanceSetter.AppearanceType.Head:
                    switch ((Gender)character.Gender)
                    {
                        case Gender.Male:
                            return subraceInfo.MaleHeadAppearancePieces.Length;
                        case Gender.Female:
                            return subraceInfo.FemaleHeadAppearancePieces.Length;
                        default:
                            throw new NotImplementedException("Genderless characters are not supported.");
                    }
                case UICharacterCreationAppearanceSetter.AppearanceType.Hair:
                    switch ((Gender)character.Gender)
                    {
                        case Gender.Male:
                            return NPCAppearanceOptionsGameData.Instance.MaleHairLists.HairAppearancePieces.Length;
                        case Gender.Female:
                            return NPCAppearanceOptionsGameData.Instance.FemaleHairLists.HairAppearancePieces.Length;
                        default:
                            throw new NotImplementedException("Genderless characters are not supported.");
                    }
                case UICharacterCreationAppearanceSetter.AppearanceType.FacialHair:
                    switch ((Gender)character.Gender)
                    {
                        case Gender.Male:
                            return NPCAppearanceOptionsGameData.Instance.MaleHairLists.FacialHairAppearancePieces.Length;
                        case Gender.Female:
                            return NPCAppearanceOptionsGameData.Instance.FemaleHairLists.FacialHairAppearancePieces.Length;
                        default:
                            throw new NotImplementedException("Genderless characters are not supported.");
                    }
                // The portrait count comes from the populator's shared options list.
                case UICharacterCreationAppearanceSetter.AppearanceType.Portrait:
                    return UICharacterCreationPortraitPopulator.PortraitOptions.Count;
            }

            return 0;
        }

        private static int CountGameObjectsIn(UnityEngine.Object[] array)
        {
            if (array == null)
            {
                return 0;
            }
            else
            {
                int count = 0;

                foreach (UnityEngine.Object o in array)
                {
                    if (o is GameObject)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        #region IMonoBehaviour Members

        /// <summary>
        /// These explicit interface members forward to the Unity component's own properties.
        /// </summary>
        bool IMonoBehaviour.enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }

        string IMonoBehaviour.name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        GameObject IMonoBehaviour.gameObject
        {
            get
            {
                return this.gameObject;
            }
        }

        Transform IMonoBehaviour.transform
        {
            get
            {
                return this.transform;
            }
        }

        #endregion
    }
}
