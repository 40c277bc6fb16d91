/*
 * Shows the current actor's turn resources each frame: an action bar that is either full or empty,
 * a movement bar, a projected-movement bar and a remaining-distance label. The actor and the bar
 * color are set by TacticalModeManager's turn-start event, and nothing updates until the first
 * turn starts. Each UI reference is checked for null before use.
 */
using System;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UITacticalResources : OnyxBehavior
    {
        // The progress bar for the current actor's actions.
        [SerializeField]
        private UISprite m_actionProgressBar = null;

        // The progress bar for the current actor's movement.
        [SerializeField]
        private UISprite m_moveProgressBar = null;

        // The progress bar for the current character's projected movement.
        [SerializeField]
        private UISprite m_moveProjectedProgressBar = null;

        // The label showing the remaining move distance.
        [SerializeField]
        private TextMeshPro m_moveValue = null;

        // The current actor.
        private AIController m_currentActor = null;

        // Ally or foe color depending on perspective
        private Color m_color;

        /// <summary>
        /// Last distance written to the label. Later frames only reformat the text when the
        /// distance differs, and the -1 start value makes the first frame normally write it.
        /// </summary>
        private float m_displayedAvailableMoveDistance = -1.0f;


        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            TacticalModeManager.OnTurnStart.Subscribe(OnTurnStart);
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            TacticalModeManager.OnTurnStart.Unsubscribe(OnTurnStart);
        }


        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (m_currentActor != null)
            {
                // Update the resources from the current actor.
                bool isPartyMember = PartyManager.IsControllablePartyMember(m_currentActor);
                if (m_actionProgressBar != null)
                {
                    m_actionProgressBar.fillAmount = m_currentActor.AvailableAction ? 1.0f : 0.0f;
                    m_actionProgressBar.color = m_color;
                }

                if (m_moveProgressBar != null)
                {
                    float pathDistance = 0.0f;
                    float availableDistance = m_currentActor.AvailableMoveDistance;

                    // For controllable party members, the bar subtracts the path being walked, or
                    // the projected distance while standing. While walking a non-empty path, the
                    // cached available distance is used in place of the live one.
                    if (isPartyMember)
                    {
                        pathDistance = m_currentActor.Mover.IsMoving ? m_currentActor.Mover.PathDistance : GameState.PlayerCharacter.ProjectedDistance;

                        if(m_currentActor.Mover.IsMoving && pathDistance > 0)
                        {
                            availableDistance = m_currentActor.CachedAvailableMoveDistance;
                        }
                    }

                    // Fill is the remaining distance over a full round's reach (movement time per
                    // round times desired speed), clamped to 0..1. Example: 6 available, 2 on the
                    // path, 2 seconds per round at speed 4 gives (6 - 2) / 8 = 0.5.
                    m_moveProgressBar.fillAmount = Mathf.Clamp01((availableDistance - pathDistance) / (TacticalModeManager.MovementTimePerRound * m_currentActor.Mover.DesiredSpeed));
                    m_moveProgressBar.color = m_color;
                }

                if (m_moveValue != null)
                {
                    float distance = m_currentActor.AvailableMoveDistance;
                    if (distance != m_displayedAvailableMoveDistance)
                    {
                        // Negative distances display as zero.
                        m_moveValue.text = TextUtils.FormatDistance(Mathf.Max(0, distance));
                        m_displayedAvailableMoveDistance = distance;
                    }
                }

                if (m_moveProjectedProgressBar != null && GUICastingManager.Instance != null)
                {
                    // Non-party actors get an empty projected bar. The bar is only touched while a
                    // GUICastingManager instance exists.
                    m_moveProjectedProgressBar.fillAmount = isPartyMember ? Mathf.Clamp01(m_currentActor.AvailableMovement/TacticalModeManager.MovementTimePerRound) : 0.0f;
                    m_moveProjectedProgressBar.color = Color.yellow;
                }
            }
        }

        /// <summary>
        /// Handle TurnStart event.
        /// </summary>
        /// <param name="obj">Event data.</param>
        private void OnTurnStart(AIController obj)
        {
            m_currentActor = obj;

            // Friendly is the default, including for a null actor or one without a faction; only a
            // hostile relationship to the player selects the foe color.
            m_color = InGameHUD.Instance.FriendlyColor;
            if (m_currentActor != null && m_currentActor.Faction && m_currentActor.Faction.GetRelationshipToPlayer() == GameData.Relationship.Hostile)
            {
                m_color = InGameHUD.Instance.FoeColor;
            }
            
        }
    }
}
