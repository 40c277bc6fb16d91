/*
 * A turn-order marker for a cast that will finish, filled in by Reload with the cast's event.
 * Reload colors the banner and picks the portrait by the actor's relation to the player, and loads
 * the attack's icon into two circle-clipped sprites. It then starts a peek or a full slide-in
 * tween, depending on whether the event is a preview. Each frame the marker shows the initiative
 * delay if that option is on. It lights the selection frame when the actor is under the cursor,
 * when the actor's faction asks for highlighting, or when the marker is hovered. Hovering also
 * points the cursor's character override at the actor.
 */
using UnityEngine;
using Onyx;
using TMPro;
using Game.GameData;
using Game.TacticalMode;

namespace Game.UI
{
	public class UITacticalCastMarker : OnyxBehavior 
	{
		[SerializeField] private UISprite						m_bannerBg;
		[SerializeField] private TMP_Text						m_nameLabel;
		[SerializeField] private TMP_Text						m_initiativeLabel;
		[SerializeField] private UITexture						m_actorPortrait;			// The medium-sized version of the true actor's portrait.
		[SerializeField] private UISprite						m_castPortrait;			// Small-size version of default handler
		[SerializeField] private UISprite						m_castPortrait2;			// Small-size version of default handler
		[SerializeField] Texture								allyFilter;
		[SerializeField] Texture								enemyFilter;
		[SerializeField] UISprite								selectedFrame;

		// Animation
		[SerializeField] private TweenPosition					m_peekTween;
		[SerializeField] private TweenPosition					m_fullTween;

		private TacticalCastFinishedEvent						m_event;
		private UIMultiSpriteImageButton						m_button;
		private Texture											m_portrait;
		private AIController										m_actor;

		private bool											m_hovered;
		private bool											m_isOverridingCharacter;

		// Methods

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			m_button = GetComponent<UIMultiSpriteImageButton>();
			m_button.OnHoverAlways.Subscribe(OnHoverAlways);

			// Tweens start disabled, so nothing slides before Reload chooses between the peek and
			// the full animation.
			m_peekTween.enabled = false;
			m_fullTween.enabled = false;

			m_initiativeLabel.gameObject.SetActive(false);
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

			if (m_button != null)
			{
				m_button.OnHoverAlways.UnsubscribeSafe(OnHoverAlways);
			}
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();

			m_hovered = false;
			// Only clears a cursor override that this marker set, so disabling one marker doesn't
			// wipe another marker's override.
			if (m_isOverridingCharacter)
			{
				m_isOverridingCharacter = false;
				GameCursor.OverrideCharacterUnderCursor = null;
			}
		}


		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			if (m_event != null && !m_event.IsPreview)
			{
				m_fullTween.Play(true);
			}

			m_initiativeLabel.gameObject.SetActive(m_event != null && GameState.Option.GetOption(GameOption.BoolOption.TACTICAL_SHOW_INITIATIVE));

			if (m_event != null)
			{
				m_initiativeLabel.text = m_event.InitiativeDelay.ToStringObfuscate("F0");

			}

			// The cursor being over the actor counts, but not when the cursor override already
			// points at the actor; for this marker's own hover, m_hovered covers that case.
			bool shouldHighlight = m_actor != null && GameCursor.CharacterUnderCursor == m_actor.gameObject && GameCursor.OverrideCharacterUnderCursor != m_actor.gameObject;
			if (shouldHighlight || 
				(m_actor != null && m_actor.Faction != null && m_actor.Faction.ShouldHighlight) ||
				m_hovered)
			{
				selectedFrame.alpha = 1;
			}
			else
			{
				selectedFrame.alpha = 0;
			}
		}

		void OnHoverAlways( GameObject sender, bool over )
		{
			m_hovered = over;
			if ( m_hovered )
			{
				m_isOverridingCharacter = true;
				GameCursor.OverrideCharacterUnderCursor = ComponentUtils.GetGameObject( m_actor );
			}
			else if (m_isOverridingCharacter)
			{
				m_isOverridingCharacter = false;
				GameCursor.OverrideCharacterUnderCursor = null;
			}
		}

		public void Reload( TacticalCastFinishedEvent evnt )
		{
			m_event		= evnt;
			m_actor		= evnt.Actor;
			// The portrait defaults to the ally filter, becomes the enemy filter for a hostile
			// faction, and is replaced by a party member's small portrait when one exists. For
			// example, a hostile party member keeps the foe banner color but shows its own
			// portrait.
			m_portrait	= allyFilter;

			if (evnt.IsPreview)
			{
				m_fullTween.ResetTo(0);
				m_peekTween.ResetTo(0);
				
				m_peekTween.Play(true);
			}
			else
			{
				m_fullTween.ResetTo(1);
			}

			Color overrideColor = InGameHUD.Instance.FriendlyColor;
			if ( evnt.Actor.Faction && evnt.Actor.Faction.GetRelationshipToPlayer() == Relationship.Hostile )
			{
				overrideColor = InGameHUD.Instance.FoeColor;
				m_portrait = enemyFilter;
			}
			if ( evnt.Actor.PartyMember && evnt.Actor.PartyMember.PartyMemberData.SmallPortrait )
			{
				m_portrait = evnt.Actor.PartyMember.PartyMemberData.SmallPortrait;
			}

			if ( m_actorPortrait != null )
			{
				m_actorPortrait.material = null;
				m_actorPortrait.mainTexture = m_portrait;
			}
			if ( m_castPortrait != null && m_castPortrait2 != null )
			{
				m_castPortrait.spriteName = "ICO_field_ability";
				m_castPortrait2.spriteName = "ICO_field_ability";

				InGameHUD.SetWidgetIcon( null, m_castPortrait, evnt.Attack );
				InGameHUD.SetWidgetIcon( null, m_castPortrait2, evnt.Attack );
				m_castPortrait.atlas = SingletonBehavior< UIAtlasManager >.Instance.GetCircleClippedAtlas(m_castPortrait.atlas);
				m_castPortrait2.atlas = SingletonBehavior<UIAtlasManager>.Instance.GetCircleClippedAtlas(m_castPortrait2.atlas);
			}
			
			m_bannerBg.color = overrideColor;
			m_nameLabel.text = evnt.Attack.GetName();
		}

		/// <summary>
		/// Called when this event marker is clicked.
		/// </summary>
		private void OnClick()
		{
			// Clicking does nothing for obscured events or while the cursor is in another input
			// mode. Otherwise it focuses the camera on the actor and, for a controllable party
			// member, selects only that member.
			if ((m_event != null) && !m_event.IsObscured && (GameCursor.CurrentMode == GameCursor.InputMode.Default) && (m_actor != null))
			{
				SingletonBehavior<CameraControl>.Instance.FocusOnObject(m_actor.gameObject);
				if (PartyManager.IsControllablePartyMember(m_actor.PartyMember))
				{
					SingletonBehavior<PartyManager>.Instance.ExclusiveSelectPartyMember(m_actor.PartyMember, true);
				}
			}
		}
	}
} // Game.UI namespace
