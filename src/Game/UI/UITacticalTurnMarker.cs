/*
 * Displays one actor's turn entry: portrait, colored banner, name, initiative value and health
 * pips. Reload fills the entry from a TacticalEvent and keeps it current through the actor's
 * faction and health events. It drops the previous actor's subscriptions before adding new ones,
 * and Destroy drops them too. Each frame, the entry plays the slide-in for non-preview events,
 * sets the highlight frame, the name color and the visibility of the initiative and health
 * widgets. Hovering the entry makes the game cursor treat its actor as the character under the
 * cursor.
 */
using Game.TacticalMode;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// UI class to display info about a tactical mode event.
    /// </summary>
    public class UITacticalTurnMarker : OnyxBehavior
    {
        [SerializeField]
        private UISprite m_bannerBg = null;

        [SerializeField]
        private UIPipBar m_healthBar = null;

        [SerializeField]
        private GameObject m_healthFrame = null;
        [SerializeField]
        private GameObject m_healthBg = null;

        [SerializeField]
        private TMP_Text m_nameLabel = null;

        [SerializeField]
        private TMP_Text m_initiativeLabel = null;

        [SerializeField]
        private UITexture m_actorPortrait = null;

        [SerializeField]
        private UITexture m_actorPortrait2 = null;

        [SerializeField]
        private Texture allyFilter = null;

        [SerializeField]
        private Texture enemyFilter = null;

        [SerializeField]
        private UISprite selectedFrame = null;

        /// <summary>
        /// Preview events reset both tweens and play the peek tween. Other events jump the full
        /// tween to its end, and Update plays it every frame.
        /// </summary>
        [SerializeField]
        private TweenPosition m_peekTween = null;

        [SerializeField]
        private TweenPosition m_fullTween = null;

        private TacticalEvent m_event = null;

        private UIMultiSpriteImageButton m_button;
        private AIController m_actor = null;
        private bool m_hovered = false;
        /// <summary>
        /// True while this entry has set GameCursor.OverrideCharacterUnderCursor, so it only clears
        /// an override it set itself.
        /// </summary>
        private bool m_isOverridingCharacter = false;
        /// <summary>
        /// Set by HandleOnColorChanged to the ally or enemy filter, or to the party member's small
        /// portrait when one exists.
        /// </summary>
        private Texture m_portrait = null;

        private UIFetchColor m_labelColor = null;


        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_button = GetComponent<UIMultiSpriteImageButton>();
            m_labelColor = m_nameLabel.GetComponent<UIFetchColor>();
            
            m_button.OnHoverAlways.Subscribe(OnHoverAlways);

            // Cleared so the plain texture shows; HandleOnColorChanged clears both portraits'
            // materials again.
            m_actorPortrait.material = null;

            // Both tweens stay off until Reload or Update plays them.
            m_peekTween.enabled = false;
            m_fullTween.enabled = false;

            m_initiativeLabel.gameObject.SetActive(false);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            m_hovered = false;
            // Clears only an override this entry set, so disabling it leaves another entry's
            // override in place.
            if (m_isOverridingCharacter)
            {
                m_isOverridingCharacter = false;
                GameCursor.OverrideCharacterUnderCursor = null;
            }
        }

        protected override void OnyxDestroy()
        {
            if (m_button != null)
            {
                m_button.OnHoverAlways.UnsubscribeSafe(OnHoverAlways);
            }

            // The same unsubscriptions as at the start of Reload, so no handlers stay attached to
            // the last actor's faction or health.
            if (m_actor != null && m_actor.Faction != null)
            {
                m_actor.Faction.OnFactionChanged.UnsubscribeSafe(HandleOnColorChanged);
            }

            if (m_actor != null && m_actor.Health != null)
            {
                m_actor.Health.OnDamaged.UnsubscribeSafe(HandleOnHealthChanged);
                m_actor.Health.OnHealed.UnsubscribeSafe(HandleOnHealthChanged);
            }

            base.OnyxDestroy();
        }


        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Preview events are left to the peek tween started in Reload.
            if (m_event != null && m_event.IsPreview == false)
            {
                m_fullTween.Play(true);
            }

            bool isUnderCursor = false;
            if (m_actor != null)
            {
                // A world hover only counts when this actor is not merely the cursor override;
                // hovering this entry is covered by m_hovered instead.
                isUnderCursor = GameCursor.CharacterUnderCursor == m_actor.gameObject && GameCursor.OverrideCharacterUnderCursor != m_actor.gameObject;   
            }
            if (isUnderCursor || (m_actor != null && m_actor.Faction != null && m_actor.Faction.ShouldHighlight) || m_hovered)
            {
                selectedFrame.alpha = 1.0f;
            }
            else
            {
                selectedFrame.alpha = 0.0f;
            }

            if (m_labelColor != null)
            {
                // The name is dimmed by default and turns cream only for the actor whose turn it
                // is.
                m_labelColor.SetColor(PresetColor.SuppressedEffect);

                if (m_actor != null && TacticalModeManager.Instance.WhoseTurn != null && TacticalModeManager.Instance.WhoseTurn == m_actor)
                {
                    m_labelColor.SetColor(PresetColor.Cream);
                }
            }

            m_initiativeLabel.gameObject.SetActive(m_event != null && GameState.Option.GetOption(GameOption.BoolOption.TACTICAL_SHOW_INITIATIVE));
            if (m_event != null)
            {
                // Refreshed every frame while an event is set, formatted with no decimals.
                m_initiativeLabel.text = FloatUtils.ToStringObfuscate(m_event.InitiativeDelay, "F0");
            }

            // The health bar, frame and background are shown only for an actor whose health is
            // visible while combat tooltips are enabled.
            bool hide = m_actor != null && m_actor.Health.HealthVisible && GameState.Option.GetOption(GameOption.BoolOption.COMBAT_TOOLTIPS_UI);

            m_healthBar.gameObject.SetActive(hide);
            m_healthFrame.gameObject.SetActive(hide);
            m_healthBg.gameObject.SetActive(hide);
        }

        private void OnHoverAlways(GameObject sender, bool over)
        {
            // Entering sets the cursor override to this actor's object; leaving clears it only if
            // this entry set it.
            m_hovered = over;
            if (m_hovered)
            {
                m_isOverridingCharacter = true;
                GameCursor.OverrideCharacterUnderCursor = ComponentUtils.GetGameObject(m_actor);
            }
            else if (m_isOverridingCharacter)
            {
                m_isOverridingCharacter = false;
                GameCursor.OverrideCharacterUnderCursor = null;
            }
        }

        /// <summary>
        /// Reload.
        /// </summary>
        /// <param name="evnt">Event to display.</param>
        public void Reload(Game.TacticalMode.TacticalEvent evnt)
        {
            // The previous actor's handlers are removed first, so a reused entry stops updating
            // from its old actor.
            if (m_actor != null && m_actor.Faction != null)
            {
                m_actor.Faction.OnFactionChanged.UnsubscribeSafe(HandleOnColorChanged);
            }
            
            if (m_actor != null && m_actor.Health != null)
            {
                m_actor.Health.OnDamaged.UnsubscribeSafe(HandleOnHealthChanged);
                m_actor.Health.OnHealed.UnsubscribeSafe(HandleOnHealthChanged);
            }

            m_actor = evnt.Actor;
            m_event = evnt;

            // If the pointer is still over this entry, the override moves to the new actor
            // immediately.
            if (m_isOverridingCharacter)
            {
                GameCursor.OverrideCharacterUnderCursor = ComponentUtils.GetGameObject(m_actor);
            }

            // Preview events start fully retracted and play the peek tween; other events jump the
            // full tween to its end state.
            if (evnt.IsPreview)
            {
                m_fullTween.ResetTo(0.0f);
                m_peekTween.ResetTo(0.0f);
                m_peekTween.Play(true);
            } else
            {
                m_fullTween.ResetTo(1.0f);
            }

            m_actor.Faction.OnFactionChanged.Subscribe(HandleOnColorChanged);
            // Called once directly so the portrait and colors match the current faction before any
            // change event arrives.
            HandleOnColorChanged(m_actor.gameObject, m_actor.Faction.CurrentTeam);
            m_nameLabel.text = evnt.IsObscured ? GuiStringTable.GetText(301) : CharacterStatsUtility.Name(evnt.Actor.gameObject);

            if (m_actor != null && m_actor.Health != null)
            {
                m_actor.Health.OnDamaged.Subscribe(HandleOnHealthChanged);
                m_actor.Health.OnHealed.Subscribe(HandleOnHealthChanged);

                // Called directly to show the current health at once; the handler reads neither
                // the sender nor the empty args.
                HandleOnHealthChanged(m_actor.gameObject, CombatEventArgs.Empty);
            }
        }

        public void HandleOnHealthChanged(GameObject gameObject, CombatEventArgs args)
        {
            // Sets the pip bar from the actor's current health ratio; both arguments are ignored.
            m_healthBar.Progress = m_actor.Health.CurrentHealthRatio;
        }

        public void HandleOnColorChanged(GameObject sender, GameData.TeamGameData newTeam)
        {
            // Defaults to the ally filter and friendly color, and a hostile faction switches both
            // to the enemy set. A party member's small portrait then replaces either filter.
            m_portrait = allyFilter;
            Color color = InGameHUD.Instance.FriendlyColor;
            if (m_actor.Faction && m_actor.Faction.GetRelationshipToPlayer() == GameData.Relationship.Hostile)
            {
                color = InGameHUD.Instance.FoeColor;
                m_portrait = enemyFilter;
            }

            if (m_actor.PartyMember != null && m_actor.PartyMember.PartyMemberData.SmallPortrait != null)
            {
                m_portrait = m_actor.PartyMember.PartyMemberData.SmallPortrait;
            }

            if (m_actorPortrait != null && m_actorPortrait2 != null)
            {
                m_actorPortrait.material = null;
                m_actorPortrait2.material = null;

                m_actorPortrait.mainTexture = m_portrait;
                m_actorPortrait2.mainTexture = m_portrait;
            }

            if (m_bannerBg != null)
            {
                m_bannerBg.color = color;
            }

            if (m_actor != null && m_actor.Health != null)
            {
                // The pips take the same friendly or foe color as the banner.
                m_healthBar.SetPipActiveColor(color);
            }
        }

        /// <summary>
        /// Handle click of the event control UI.
        /// </summary>
        private void OnClick()
        {
            // Does nothing for obscured events, outside the default cursor mode or without an
            // actor. Otherwise the camera focuses on the actor, and a controllable party member is
            // passed to ExclusiveSelectPartyMember.
            if (m_event != null && !m_event.IsObscured && GameCursor.CurrentMode == GameCursor.InputMode.Default && m_actor != null)
            {
                CameraControl.Instance.FocusOnObject(m_actor.gameObject);

                // Also select in party if shown
                if (PartyManager.IsControllablePartyMember(m_actor.PartyMember))
                {
                    PartyManager.Instance.ExclusiveSelectPartyMember(m_actor.PartyMember, true);
                }
            }
        }
    }
}
