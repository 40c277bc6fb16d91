/*
 * Drives the new-game challenge window. When shown, it enables every default-type challenge in the
 * shared GameState.Option.EnabledGodChallenges list. Child populators let the player toggle
 * entries and report hovers here for the description text. Either accept button writes the chosen
 * challenges into the difficulty options before hiding. Hiding without accepting clears the
 * difficulty flags and the challenge list and reactivates the main menu. The regular accept path
 * also opens the options window, and this window is shown again if that window closes while
 * GameState.NewGame is false.
 */
using System;
using System.ComponentModel;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Window to select challenges for a new game.
    /// </summary>
    public class UIChallengesManager : UISingletonHudWindow<UIChallengesManager>
    {
        public UIMultiSpriteImageButton AcceptButton;
        public UIMultiSpriteImageButton AcceptShortcutButton;
        [SerializeField]
        private TMP_Text m_hoverText;

        /// <summary>
        /// Set by ApplyChangesToGame and cleared in Show. Hide reads it to decide whether to
        /// discard the selections, so each accept path must set it before calling HideWindow.
        /// </summary>
        private bool m_changesApplied;

        #region Protected Methods
        protected override void OnyxStart()
        {
            base.OnyxStart();

            m_hoverText.text = string.Empty;
            AcceptButton.onClick += OnAcceptClick;
            AcceptShortcutButton.onClick += OnAcceptShortcutClick;

            // Passing true includes inactive children, so populators under disabled panels still
            // forward their hover events.
            var populators = this.GetComponentsInChildren<UIGodChallengesPopulator>(true);
            foreach (var populator in populators)
            {
                populator.OnGodChallengeHovered.Subscribe(OnGodChallengeHovered);
            }
        }
        #endregion

        #region Private Methods
        private void OnAcceptClick(GameObject sender)
        {
            ApplyChangesToGame();

            // Because the flag was set just above, Hide keeps the chosen options instead of
            // resetting them.
            HideWindow(false);
            UIOptionsManager.Instance.ToggleGameMode();
            // The handler unsubscribes itself on its first call, so each accept causes at most one
            // re-show.
            UIOptionsManager.Instance.OnWindowHidden += HandleDifficultyOptionsClosed;
        }
        private void OnAcceptShortcutClick(GameObject sender)
        {
            ApplyChangesToGame();

            HideWindow(false);
            UIMainMenuClickHandler.StartIntroShortcut();
        }

        private void OnGodChallengeHovered(GodChallengeGameData godChallenge, bool over)
        {
            if(over)
            {
                SetHoverText(godChallenge);
            }
            else
            {
                // Passing Empty makes SetHoverText clear the text when the pointer leaves an
                // entry.
                SetHoverText(GodChallengeGameData.Empty);
            }
        }

        private void SetHoverText(GodChallengeGameData godChallenge)
        {
            if(DataObject.IsNullOrEmpty(godChallenge))
            {
                m_hoverText.text = string.Empty;
            }
            else
            {
                string hoverText = godChallenge.GetDisplayName() + "\n" + godChallenge.GetEffectsList();
                m_hoverText.text = hoverText;
            }
        }

        protected override void Show()
        {
            base.Show();

            // Reset on every show, so an earlier accept does not stop a later cancel from
            // discarding the selections.
            m_changesApplied = false;
            UIMainMenuManager menu = UIMainMenuManager.Instance;
            if (menu)
            {
                menu.MenuActive = false;
            }

            // Default-type challenges start out enabled. The Contains check keeps the list free of
            // duplicates when the window is shown again.
            foreach (var godChallenge in Game.CustomGameDataLookup.GetAllGodChallenges())
            {
                if (godChallenge.Type == GodChallengeType.Default && !GameState.Option.EnabledGodChallenges.Contains(godChallenge))
                {
                    GameState.Option.EnabledGodChallenges.Add(godChallenge);
                }
            }
        }

        protected override bool Hide(bool forced)
        {
            if(!m_changesApplied)
            {
                // Cancelling restores Easy difficulty, turns off Trial of Iron and Expert, and
                // empties the challenge list.
                GameState.Option.Difficulty = GameDifficulty.Easy;
                GameState.Option.TrialOfIron = false;
                GameState.Option.Expert = false;
                GameState.Option.EnabledGodChallenges.Clear();

                UIMainMenuManager menu = UIMainMenuManager.Instance;
                if (menu)
                {
                    menu.MenuActive = true;
                }
            }

            return base.Hide(forced);
        }

        private void ApplyChangesToGame()
        {
            m_changesApplied = true;

            // If any enabled challenge matches the predicate, all new-game bonuses are cleared
            // before the options are written.
            if (GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.DisablesNewGameBonusesPredicate))
            {
                NewGameBonusManager.Instance.ClearBonuses();
            }

            // These settings are here because challenges can only be enabled at New Game
            foreach (var challenge in GameState.Option.EnabledGodChallenges)
            {
                // These flags only turn settings on. For example, Difficulty keeps whatever value
                // it had unless some enabled challenge has PathOfTheDamned.
                if (challenge.PathOfTheDamned)
                {
                    GameState.Option.Difficulty = GameDifficulty.PathOfTheDamned;
                }

                if (challenge.LevelScalingOnlyUp)
                {
                    // A level-scaling challenge sets scaling to All and also turns on the
                    // scale-up-only option.
                    GameState.Option.LevelScaling = LevelScalingOption.All;
                    GameState.Option.SetOption(GameOption.BoolOption.LEVEL_SCALE_UP_ONLY, true);
                }

                if (challenge.ExpertMode)
                {
                    GameState.Option.Expert = true;
                }

                if (challenge.TrialOfIron)
                {
                    GameState.Option.TrialOfIron = true;
                }
            }
        }

        private static void HandleDifficultyOptionsClosed(UIHudWindow window)
        {
            UISingletonHudWindow<UIOptionsManager>.Instance.OnWindowHidden -= HandleDifficultyOptionsClosed;

            // If a new game has not started yet, the challenge window is shown again. Show then
            // resets m_changesApplied, so closing the window after that discards the earlier
            // choices.
            if (!GameState.NewGame)
            {
                UIChallengesManager popup = UIChallengesManager.Instance;
                if (popup != null)
                {
                    popup.ShowWindow();
                }
            }
        }
        #endregion
    }
}
