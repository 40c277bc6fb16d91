/*
 * Base behaviour for clickable world objects. It counts uses and saves that count, and it decides
 * whether the object can be used or clicked from detection, fog, cursor mode and UI state. Hover
 * arrives either from a Collider2D's OnHover and OnClick events, wired in CacheComponents, or, for
 * objects without one, from per-frame polling in OnyxUpdate. Both routes meet in
 * MouseEnterCollider and MouseExitCollider, which feed NotifyMouseEnter, NotifyMouseExit and the
 * shared GameCursor slots. RefreshIcon shows, moves or hides a floating UI icon from that hover
 * state plus HUD highlight and visibility events. A click is handed to the player character
 * through TriggerUse, while Use bumps the counter and fires the OnUsed script and the OVS
 * notification.
 */
using Onyx;
using System;
using System.IO;
using UnityEngine;
using System.Text;
using Newtonsoft.Json;
using Game.UI;

namespace Game
{
	/// <summary>
	/// All interactable objects that are not cursors should inherit from this class
	/// </summary>
	[System.Serializable]
	[ScriptEventTypeAttribute(ScriptEvent.ScriptEvents.OnUsed)]
	public abstract class Usable : OnyxBehavior, IPersistentData, IPersistentDataJson
	{
		/// <summary>
		/// Holds the state written to saves, which is only OnUsedCount; it is read and written
		/// through the OnUsedCount property, Save, SaveJson and LoadVersion1.
		/// </summary>
		[System.Serializable]
		private class PersistentData
		{
			[System.NonSerialized] public int OnUsedCount = 0;
		}

		[HideInInspector]
		private PersistentData m_persistentUsable = new PersistentData();

		/// <summary>
		/// Version of this class's binary data; Load accepts only this value and throws on anything
		/// else.
		/// </summary>
		public const int SaveVersion = 1;
		[System.NonSerialized]
		private int m_loadVersion;

		public int OnUsedCount
		{
			get { return m_persistentUsable.OnUsedCount; }
			set { m_persistentUsable.OnUsedCount = value; }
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

		public virtual void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, m_persistentUsable.OnUsedCount);
		}

		public virtual void SaveJson(StringBuilder writer)
		{
			PersistentUtils.WriteJsonInt(writer, "OnUsedCount", m_persistentUsable.OnUsedCount);
		}

		/// <summary>
		/// Records the version and registers this object with SaveLoadManager as loaded before any
		/// data is read, then dispatches to the reader for that version. Version 1 reads a single
		/// int into OnUsedCount; an unknown version such as 2 throws and leaves OnUsedCount as it
		/// was.
		/// </summary>
		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

			switch (m_loadVersion)
			{
				case (1):
					LoadVersion1(reader);
					break;
				default:
					throw new System.Exception("Invalid version number " + version + " passed into Usable.");
			}
		}

		/// <summary>
		/// Only registers the object as loaded at the current SaveVersion; no value is read from
		/// the JSON, so OnUsedCount keeps whatever it held.
		/// </summary>
		public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
		}

		private void LoadVersion1(BinaryReader reader)
		{
			m_persistentUsable.OnUsedCount = PersistentUtils.ReadInt(reader);
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		/// <summary>
		/// Fixed identifier returned by GetTypeID; a subclass that overrides GetTypeID returns its
		/// own.
		/// </summary>
		public static readonly Guid TypeID = new Guid("60f32e9e-e412-48ea-8a0e-a56e1e8f8ec3");
		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual bool IsUsable
		{
			get
			{
				// All three must hold: detected (or no Detectable at all), revealed in fog of war,
				// and the component active and enabled. IsClickable, GetDesiredCursor and the
				// polled click in OnyxUpdate all depend on this.
				return (IsDetected && IsRevealedInFog && isActiveAndEnabled);
			}
		}

		public bool IsDetected
		{
			get
			{
				// An object without a Detectable component counts as detected; one that has a
				// Detectable stays unusable until that component reports detection.
				bool noDetectable = m_detectable == null || m_detectable.IsDetected;
				return noDetectable;
			}
		}

		[Tooltip("The point a user should stand when using the object.")]
		public GameObject InteractionObject;
		[Tooltip("Additional points where a user may stand when using the object.")]
		public GameObject[] AdditionalInteractionObjects = new GameObject[0];

		/// <summary>
		/// Distance within which a click allows use, and the distance to path to first;
		/// OnDrawGizmosSelected draws each only when it is above 0.1.
		/// </summary>
		public abstract float UsableRadius { get; }
		public abstract float ArrivalRadius { get; }

		[Tooltip("The animation a user should play when interacting with this object.")]
		public UseAnimation Animation = UseAnimation.High;

		[Tooltip("The audio event list for this usable. If this object is an OCL or TRAP, there should be a specific audio event list that should be used instead of this one.")]
		public Game.GameData.UsableAudioEventListGameDataReference UsableAudioEventList = new Game.GameData.UsableAudioEventListGameDataReference();

		public virtual bool MustRaycastToHover { get { return false; } }

		public virtual bool Use(GameObject user)
		{
			// The counter goes up before the script and the OVS run, so anything they read sees
			// the incremented value. This base version always returns true.
			OnUsedCount += 1;

			ScriptEvent scriptEvent = GetComponent<ScriptEvent>();
			if (scriptEvent)
			{
				scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnUsed);
			}

			// Send a notification to an OVS if one exists.
			OVS ovs = GetComponent<OVS>();
			if(ovs != null)
			{
				ovs.NotifyEvent(Game.GameData.OVSEvent.OnUse);
			}

			return true;
		}

		public virtual bool PrerequisiteAction(GameObject user)
		{
			return false;
		}

		/// <summary>
		/// True ties the sound bank to this game object in Preactivate; false loads it into the
		/// global sound bank and leaves the unload to OnyxDestroy.
		/// </summary>
		protected virtual bool StopAudioOnUnload { get { return true; } }

		protected override void Preactivate()
		{
			base.Preactivate();

			if(!DataReference.IsNullOrEmpty(UsableAudioEventList))
			{
				if(StopAudioOnUnload)
				{
					UsableAudioEventList.Data.LoadBank(gameObject);
				}
				else
				{
					GameAudioManager.Instance.SoundBank.LoadBank(UsableAudioEventList.Data.SoundBank);
				}
            }
        }
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
		}

		/// <summary>
		/// Adds a HighlightCharacter when one is missing, before the base start runs; a newly added
		/// one on a Door is set to be occluded by the scene. An existing highlight is left
		/// untouched.
		/// </summary>
		protected override void OnyxStart()
		{
			// Usables that don't have a character highlight component always should have one.
			if (!GetComponent<HighlightCharacter>())
			{
				// Doors should cull.
				HighlightCharacter highlightCharacter = ResourceManager.AddComponent<HighlightCharacter>(gameObject);
				if (GetComponent<Door>())
				{
					highlightCharacter.OccludedByScene = true;
				}
			}

			base.OnyxStart();
		}

		public override void CacheComponents()
		{
			// Unsubscribes from the previously cached collider first, so that calling
			// CacheComponents again does not attach the handlers twice.
			if (m_collider2D)
			{
				m_collider2D.OnHover -= OnColliderHover;
				m_collider2D.OnClick -= OnColliderClick;
			}

			m_collider2D = GetComponent<Collider2D>();
			if (m_collider2D)
			{
				m_collider2D.OnHover += OnColliderHover;
				m_collider2D.OnClick += OnColliderClick;
			};

			m_detectable = GetComponent<Detectable>();

			base.CacheComponents();
		}

		protected override void OnyxDestroy()
		{
			// Mirrors the false branch of Preactivate: only a bank loaded into the global sound
			// bank is unloaded here, with the list's UnloadBankDelay, and only while the audio
			// manager instance exists.
			if(!DataReference.IsNullOrEmpty(UsableAudioEventList) && !StopAudioOnUnload && GameAudioManager.Instance != null)
			{
				GameAudioManager.Instance.SoundBank.UnloadBank(UsableAudioEventList.Data.SoundBank, UsableAudioEventList.Data.UnloadBankDelay);
			}

			if (m_collider2D)
			{
				m_collider2D.OnHover -= OnColliderHover;
				m_collider2D.OnClick -= OnColliderClick;
			}

			base.OnyxDestroy();
		}

		/// <summary>
		/// Subscribes to HUD highlight and visibility changes, each undone in OnyxDisable, then
		/// refreshes the icon so it can reappear.
		/// </summary>
		protected override void OnyxEnable()
		{
			// Subscribe to HUD stuff.
			if (InGameHUD.Instance != null)
			{
				InGameHUD.Instance.OnHighlightChanged += OnHighlightChanged;
				InGameHUD.Instance.OnHudVisibilityChanged.Subscribe(OnHUDVisibilityChanged);
			}

			// We may need to make ourselves visible again on enable (on maps you've already been on, in combat, etc.)
            RefreshIcon();

			base.OnyxEnable();
		}

		/// <summary>
		/// Ends hover first, because this also runs on destroy, then unsubscribes.
		/// RefreshIcon(true) forces the icon hidden, since onDisable blocks the show branch.
		/// </summary>
		protected override void OnyxDisable()
		{
			// OnyxDisable is called when destroying. Make sure to undo mouse over stuff.
			MouseExitCollider();

			// Unsubscribe from HUD stuff.
			if (InGameHUD.Instance != null)
			{
				InGameHUD.Instance.OnHighlightChanged -= OnHighlightChanged;
				InGameHUD.Instance.OnHudVisibilityChanged.Unsubscribe(OnHUDVisibilityChanged);
			}

			RefreshIcon(true);

			base.OnyxDisable();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			// Make sure we're not on a physics layer, we have no collider, and we are over UI, or that we do have a character collider and the mouse is over it.
			if (gameObject.layer != LayerUtility.FindLayerValue("Character") && m_collider2D == null)
			{
				bool mouseInside = DoesMouseIntersect;
				if (IsIconHovered())
				{
					mouseInside = true;
				}

				if (mouseInside && !m_mouseOverCollider)
				{
					MouseEnterCollider();
				}
				else if (!mouseInside && m_mouseOverCollider)
				{
					MouseExitCollider();
				}
			}

			// If hover is live but the object is no longer clickable, hover is torn down and the
			// object is published as UnusableUnderCursor. MouseExitCollider and NotifyMouseExit
			// both clear that slot, so it must be set after them.
			if (m_mouseOver && !IsClickable)
			{
				MouseExitCollider();
				NotifyMouseExit();

				GameCursor.UnusableUnderCursor = this;

				RefreshIcon();
			}

			// Check clicking.
			if (m_collider2D == null && m_activeIcon == null && m_mouseOver && IsClickable)
			{
				// Skips the click when the cursor is over a character belonging to some other
				// object.
				if (GameCursor.CharacterUnderCursor == null || GameCursor.CharacterUnderCursor.gameObject == gameObject)
				{
					if (GameInput.GetControlUp(MappedControl.INTERACT, true))
					{
						if (IsUsable)
						{
							TriggerUse();
						}

						// Zeroing the timestamp cancels a pending tooltip, whether or not the use
						// went ahead.
						m_mouseOverAtTime = 0.0f;
					}
				}
			}

			// Check tooltip visible.
			if (m_mouseOver && m_mouseOverAtTime > 0.0f && Time.realtimeSinceStartup >= m_mouseOverAtTime + UICamera.tooltipDelay)
			{
				m_mouseOverAtTime = 0.0f;
				m_tooltipActive = true;
				OnTooltip(true);
			}
		}

		private void OnHUDVisibilityChanged()
		{
			RefreshIcon();
		}

		private void OnColliderHover(GameObject go, bool over)
		{
			if (over)
			{
				MouseEnterCollider();
			}
			else
			{
				MouseExitCollider();
			}
		}

		private void OnColliderClick(GameObject go)
		{
			// A collider click is ignored while an icon is shown for this object.
			if (m_activeIcon == null)
			{
				TriggerUse();
			}
		}

		/// <summary>
		/// Hands the click to the player character instead of calling Use directly; both the
		/// collider click path and the polled click path come through here.
		/// </summary>
		public virtual void TriggerUse()
		{
			GameState.PlayerCharacter.ObjectClicked(this);
		}

		public virtual GameCursor.CursorType GetDesiredCursor()
		{
			// Shows the interact cursor only when the object is usable and the primary party
			// member is selected; otherwise the normal cursor.
			if (IsUsable && PartyManager.Instance.IsPrimaryPartyMemberSelected())
			{
				return GameCursor.CursorType.Interact;
			}
			return GameCursor.CursorType.Normal;
		}

		/// <summary>
		/// Shared by every usable: false while the UI blocks mouse input, during a drag selection,
		/// or while a cursor override character is set.
		/// </summary>
		public static bool CanClickUsables
		{
			get
			{
				bool inDragSelect = GameState.PlayerCharacter.IsDragSelecting;
				return UI.UIWindowManager.MouseInputAvailable && !inDragSelect && GameCursor.OverrideCharacterUnderCursor == null;
			}
		}

		/// <summary>
		/// Returns false at the first failing check; the mouse intersection test runs only when
		/// MustRaycastToHover is true.
		/// </summary>
		public virtual bool IsClickable
		{
			get
			{
				// Make sure the cursor is in default mode.
				if (GameCursor.CurrentMode != GameCursor.InputMode.Default)
				{
					return false;
				}

				if (InGameUIManager.MouseOverUI)
				{
					return false;
				}

				if (!IsUsable)
				{
					return false;
				}

				if (!CanClickUsables)
				{
					return false;
				}

				if (MustRaycastToHover && !DoesMouseIntersect)
				{
					return false;
				}

				return true;
			}
		}

		//--------------------------
		// Mouse detection stuff.
		protected bool m_mouseOver;
		/// <summary>
		/// Set while the pointer is over the collider or, on the polled path, over the object or
		/// its icon. m_mouseOver is set only once NotifyMouseEnter has accepted the hover.
		/// </summary>
		protected bool m_mouseOverCollider;
		bool m_tooltipActive;
		/// <summary>
		/// Real time at which hover began, or zero when no tooltip is pending.
		/// </summary>
		float m_mouseOverAtTime;
		protected Collider2D m_collider2D;
		protected Detectable m_detectable;

		private bool DoesMouseIntersect
		{
			get
			{
				bool intersect = GameUtilities.DoesMouseIntersect(gameObject, true);
				return intersect;
			}
		}

		/// <summary>
		/// Only a clickable object claims GenericUnderCursor and starts the tooltip timer, and
		/// repeated calls while it is already hovered do nothing. A non-clickable object only
		/// registers as UnusableUnderCursor.
		/// </summary>
		public void NotifyMouseEnter()
		{
			if (IsClickable)
			{
				if (!m_mouseOver)
				{
					m_mouseOver = true;
					m_mouseOverAtTime = Time.realtimeSinceStartup;

					GameCursor.GenericUnderCursor = gameObject;

					DoMouseOver(true);
				}
			}
			else
			{
				GameCursor.UnusableUnderCursor = this;
			}
		}

		public void NotifyMouseExit()
		{
			m_mouseOver = false;

			// Releases the cursor slot and ends the hover display only while this object still
			// owns the slot, so another object that has since claimed it is left alone.
			if (GameCursor.GenericUnderCursor == gameObject)
			{
				m_mouseOverAtTime = 0.0f;
				GameCursor.GenericUnderCursor = null;

				DoMouseOver(false);
			}

			if (m_tooltipActive)
			{
				m_tooltipActive = false;
				OnTooltip(false);
			}

			if (GameCursor.UnusableUnderCursor == this)
			{
				GameCursor.UnusableUnderCursor = null;
			}
		}

		/// <summary>
		/// Guarded by m_mouseOverCollider, so repeated calls do nothing. Without an icon, collider
		/// hover is the full hover; with one, only the first pass runs here and RefreshIcon then
		/// shows the icon.
		/// </summary>
		public void MouseEnterCollider()
		{
			if (!m_mouseOverCollider)
			{
				m_mouseOverCollider = true;

				if (!HasIcon)
				{
					NotifyMouseEnter();
				}
				else
				{
					DoMouseOverFirstPass(true);
				}

				RefreshIcon();
			}
		}

		public void MouseExitCollider()
		{
			if (m_mouseOverCollider)
			{
				m_mouseOverCollider = false;

				if (!HasIcon)
				{
					NotifyMouseExit();
				}
				else
				{
					DoMouseOverFirstPass(false);
				}

				RefreshIcon();
			}

			// The UnusableUnderCursor slot is cleared even when no collider hover was active.
			if (GameCursor.UnusableUnderCursor == this)
			{
				GameCursor.UnusableUnderCursor = null;
			}
		}

		protected void FireUseAudio()
		{
			// Plays the list's used event on this object; does nothing when no list is assigned.
			if (!DataReference.IsNullOrEmpty(UsableAudioEventList))
			{
				GlobalAudioManager.Instance.PlayEvent(UsableAudioEventList.Data.UsedAudioEvent, gameObject);
			}
		}

		public enum UseAnimation
		{
			None = 0,
			High = 70,
			Low = 71,
		}

		public virtual Vector3 GetClosestInteractionPoint(Vector3 worldPos, float arrivalDistance, GameObject interactor)
		{
			return BaseGetClosestInteractionPoint(worldPos, arrivalDistance, interactor);
		}

		/// <summary>
		/// Compares squared 2D distances, which ranks points the same way true distances do.
		/// InteractionObject is the first candidate, and an additional point replaces it only when
		/// strictly closer; null entries are skipped. Example: squared distances 25 and 2 return
		/// the second point, and a tie keeps the earlier one. With no points at all, the object's
		/// own position is returned.
		/// </summary>
		public Vector3 BaseGetClosestInteractionPoint(Vector3 worldPos, float arrivalDistance, GameObject interactor)
		{
			float bestDistance = float.MaxValue;
			Vector3 bestPoint = transform.position;

			if (InteractionObject != null)
			{
				bestDistance = Onyx.Math.Distance2DSquared(InteractionObject.transform.position, worldPos);
				bestPoint = InteractionObject.transform.position;
			}

			foreach (var interactionObject in AdditionalInteractionObjects)
			{
				if (interactionObject != null)
				{
					float dist = Onyx.Math.Distance2DSquared(interactionObject.transform.position, worldPos);
					if (dist < bestDistance)
					{
						bestDistance = dist;
						bestPoint = interactionObject.transform.position;
					}
				}
			}

			// Return the Vector3 of the closest InteractionObject to us.
			return bestPoint;
		}

		// Tooltip hook.
		public virtual void OnTooltip(bool state) { }

		// This is the first mouse stuff to happen; this is when the mouse is known to be touching the collider, but the icon may not be exactly showing yet.
		public virtual void DoMouseOverFirstPass(bool state) { }

		// This signals to display whatever it is this usable does when mouse-overed. Mostly UI stuff. Happens just before actual interactibility(!).
		public virtual void DoMouseOver(bool state) { }

		//--------------------------

		public bool IsVisibleInFog
		{
			get
			{
				FogOfWar fow = FogOfWar.Instance;
				FogOfWarRender fowRender = FogOfWarRender.Instance;
				// True when there is no fog of war, when the fog renderer's object is inactive in
				// the hierarchy, or when this position is fully visible. IsRevealedInFog applies
				// the same tests with PointRevealed, and that is the test that gates use.
				return (fow == null || (fowRender != null && fowRender.gameObject != null && !fowRender.gameObject.activeInHierarchy) || fow.PointFullyVisible(transform.position));
			}
		}

		public virtual bool IsRevealedInFog
		{
			get
			{
				FogOfWar fow = FogOfWar.Instance;
				FogOfWarRender fowRender = FogOfWarRender.Instance;
				return (fow == null || (fowRender != null && fowRender.gameObject != null && !fowRender.gameObject.activeInHierarchy) || fow.PointRevealed(transform.position));
			}
		}

		public virtual bool HasInteractionObject
		{
			get
			{
				if (InteractionObject != null)
				{
					return true;
				}
				foreach (var interactionObject in AdditionalInteractionObjects)
				{
					if (interactionObject != null)
					{
						return true;
					}
				}

				return false;
			}
		}

		//--------------------------
		// Usable icon stuff.
		public bool HasIcon
		{
			get
			{
				return (IconType != ColliderIconType.None);
			}
		}

		[Header("Usable Icon")]
		[Tooltip("The type of icon to show on this collider.")]
		public ColliderIconType IconType = ColliderIconType.None;
		[Range(-4.0f, 4.0f)]
		public float IconXOffset = 0.0f;
		[Range(-4.0f, 4.0f)]
		public float IconYOffset = 0.0f;
		[Range(-4.0f, 4.0f)]
		public float IconZOffset = 0.0f;

		/// <summary>
		/// When set, this object's icon stays shown while the UITriggerManager's SafetyIcon slot is
		/// empty or already holds it.
		/// </summary>
		protected bool m_safetyShow;
		/// <summary>
		/// Icon currently shown for this object, null when hidden.
		/// </summary>
		private UITriggerIcon m_activeIcon;

		protected virtual void OnDrawGizmosSelected()
		{
			// Draw UsableRadius.
			if (UsableRadius > 0.1f)
			{
				Gizmos.color = Color.gray;
				GUIHelper.GizmoDrawCircleOnNavMesh(transform.position, UsableRadius);

				Gizmos.color = Color.white;
				// The label sits on the circle at 45 degrees, where cos and sin of pi/4 are both
				// about 0.707; a radius of 4 places it about 2.83 along each axis before it is
				// projected down to the navmesh.
				GUIHelper.GizmoDrawTextShadowed(GUIHelper.ProjectDownToNav(transform.position + new Vector3(Mathf.Cos(Mathf.PI / 4.0f), 0, Mathf.Sin(Mathf.PI / 4.0f)) * UsableRadius), "Usable Radius", Color.black);
			}

			// Draw ArrivalRadius.
			if (ArrivalRadius > 0.1f)
			{
				Gizmos.color = Color.cyan;
				// Drawn 0.05 outside ArrivalRadius; its label sits on the +x axis at the radius.
				GUIHelper.GizmoDrawCircleOnNavMesh(transform.position, ArrivalRadius + 0.05f);

				Gizmos.color = Color.cyan;
				GUIHelper.GizmoDrawTextShadowed(GUIHelper.ProjectDownToNav(transform.position + new Vector3(ArrivalRadius, 0, 0)), "Arrival Radius", Color.black);
			}

			if (InteractionObject != null)
			{
				DrawInteractionObjectLinkGizmo(InteractionObject);
			}

			if(AdditionalInteractionObjects != null)
			{
				for(int i = 0; i < AdditionalInteractionObjects.Length; ++i)
				{
					GameObject interactionObject = AdditionalInteractionObjects[i];
					if(interactionObject != null)
					{
						DrawInteractionObjectLinkGizmo(interactionObject);
					}
				}
			}
		}

		private void DrawInteractionObjectLinkGizmo(GameObject interactionObject)
		{
			// Draw interaction object link.
			Gizmos.color = Color.green;
			Gizmos.DrawLine(this.gameObject.transform.position, interactionObject.transform.position);
			Gizmos.DrawWireSphere(interactionObject.transform.position, 0.2f);
			GUIHelper.GizmoDrawTextShadowed(interactionObject.transform.position, "Interact Point", Color.black);
		}

		protected virtual void OnHighlightChanged(bool state)
		{
			// Fixes a bug wherein the icon doesn't re-enable when Highlight is released.
			RefreshIcon();
		}

		public void RefreshIcon()
		{
			RefreshIcon(false);
		}

		private void RefreshIcon(bool onDisable)
		{
			//Evaluate if the icon was hijacked by something and everything should be reconsidered.
			if (m_activeIcon && m_activeIcon.Hiding)
			{
				// An icon that is already hiding is treated as lost, so the steps below either
				// request a new one or leave it hidden.
				m_activeIcon = null;
			}

			// A null sprite name means no icon for this type and state, and nothing is shown or
			// hidden.
			string spriteName = GetDisplayIconSpriteName();
			if (spriteName != null)
			{
				UITriggerManager uitm = UITriggerManager.Instance;
				InGameHUD ighud = InGameHUD.Instance;

				// This object takes the safety role when it asks for it and the slot is empty or
				// already holds this object's icon.
				bool thisIsSafetyIcon = m_safetyShow && (uitm.SafetyIcon == null || uitm.SafetyIcon == m_activeIcon);
				// Any one reason makes the icon wanted: active state, either hover flag, safety,
				// or HUD highlight. The next test still vetoes it when the object is unrevealed,
				// undetected, disabled or being disabled, or when the in-game UI is hidden.
				bool shouldBeVisible = IsIconActive() || m_mouseOverCollider || m_mouseOver || thisIsSafetyIcon || (ighud && ighud.HighlightActive);

				if (shouldBeVisible && IsRevealedInFog && isActiveAndEnabled && !onDisable && IsDetected && ighud.GetHudFlagVisible(HUDVisibleFlags.InGameUI))
				{
					// Reuses the shown icon and updates its position, sprite and name, instead of
					// requesting a new icon on each refresh.
					if (m_activeIcon != null)
					{
						m_activeIcon.Set(GetIconWorldPosition(), spriteName, GetIconDisplayName(), this, true);
					}
					else
					{
						m_activeIcon = uitm.Show(GetIconWorldPosition(), spriteName, GetIconDisplayName(), this, true);

						if (thisIsSafetyIcon)
						{
							uitm.SafetyIcon = m_activeIcon;
						}
					}
				}
				else if (m_activeIcon != null)
				{
					// Returns the icon to the manager and clears the reference, so the next
					// refresh starts over.
					uitm.Hide(m_activeIcon);
					m_activeIcon = null;
				}
			}
		}

		private string GetDisplayIconSpriteName()
		{
			// The sprite depends on IsIconActive, so an override of that picks the active sprite
			// as well as forcing visibility.
			return InGameHUD.GetColliderIcon(IconType, IsIconActive());
		}

		protected virtual string GetIconDisplayName()
		{
			return string.Empty;
		}

		protected virtual bool IsIconActive()
		{
			return false;
		}

		public bool IsIconHovered()
		{
			return (m_activeIcon && m_activeIcon.IsHovered);
		}

		/// <summary>
		/// Offsets scale the collider's dimensions: a Collider2D uses its full bounds size, a 3D
		/// Collider its extents, which are half the size. Example: with either collider 2 units
		/// tall and IconYOffset 0.5, the icon moves up 1 for a Collider2D but 0.5 for a 3D
		/// collider. With neither collider, the origin is returned unchanged.
		/// </summary>
		private Vector3 GetIconWorldPosition()
		{
			Vector3 position = GetIconWorldOrigin();
			if (m_collider2D != null)
			{
				Vector3 size = m_collider2D.Bounds.size;
				position.y += size.y * IconYOffset;
				position.z += size.z * IconZOffset;
				position.x += size.x * IconXOffset;
			}
			else
			{
				Collider collider = GetComponent<Collider>();
				if (collider != null)
				{
					Vector3 extents = collider.bounds.extents;
					position.x += extents.x * IconXOffset;
					position.y += extents.y * IconYOffset;
					position.z += extents.z * IconZOffset;
				}
			}

			return position;
		}

		protected virtual Vector3 GetIconWorldOrigin()
		{
			return transform.position;
		}

		protected virtual void OnDrawGizmos()
		{
			// This is copypasta from the Hardpoint stuff, but it gets the job done better.
			if (m_collider2D == null)
			{
				// Gizmos can draw before CacheComponents has run, so the collider is looked up
				// here and its bounds recalculated, letting the yellow sphere preview the icon
				// position.
				m_collider2D = ComponentUtils.GetComponentUnlikely<Collider2D>(this);
			}
			if (m_collider2D)
			{
				m_collider2D.CalculateBounds();
			}

			if (IconType != ColliderIconType.None)
			{
				Gizmos.color = Color.yellow;
				Gizmos.DrawSphere(GetIconWorldPosition(), 0.3f);
			}
		}
	};

	/// <summary>
	/// Usable whose radii come from inspector fields; its binary save puts the base version in
	/// front of the base data.
	/// </summary>
	[System.Serializable]
	public abstract class UsableWithExposedRadius : Usable
	{
		[System.Serializable]
		private class PersistentData
		{
		}

		public const int SaveVersion = 1;
		[System.NonSerialized]
		private int m_loadVersion;

		public override System.Guid GetTypeID()
		{
			return TypeID;
		}

		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		public override void Save(System.IO.BinaryWriter writer)
		{
			// Writes Usable's version, through a non-virtual base call, ahead of the base data so
			// that Load can pass it on. Resulting layout: the int 1, then the OnUsedCount int.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		/// <summary>
		/// The version passed in is this class's own. Version 1 reads the stored Usable version and
		/// hands it to Usable.Load, which registers the object and reads the count; any other value
		/// throws before anything is read.
		/// </summary>
		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case (1):
					LoadVersion1(reader);
					break;
				default:
					throw new System.Exception("Invalid version number " + version + " passed into UsableWithExposedRadius.");
			}
		}

		public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{

		}

		private void LoadVersion1(BinaryReader reader)
		{
			int saveVersion = PersistentUtils.ReadInt(reader);
			base.Load(reader, saveVersion);
		}

		/// <summary>
		/// Hides Usable.TypeID; the GetTypeID override above returns this value for this type.
		/// </summary>
		public static readonly Guid TypeID = new Guid("a94c6973-b084-4ae3-8a82-adf2e13f40ff");

		[Header("Interaction")]
		[Tooltip("If the user is within this radius when the object is clicked, they can use it.")]
		// For the regular usable object, this should not be adjustable; the proper solution is to adjust the Collider size.
		// For trap usables or other things not using the regular collider, it may be important to adjust the UseRadius.
		[UnityEngine.Serialization.FormerlySerializedAs("InteractRadius")]
		public float UseRadius = 5.0f;

		public override float UsableRadius
		{
			get
			{
				return UseRadius;
			}
		}

		[Tooltip("If the user is outside the UsableRadius when the object is clicked, they will path within this distance before using it.")]
		public float ArrivalDistance;

		public override float ArrivalRadius
		{
			get
			{
				return ArrivalDistance;
			}
		}

		public override void CacheComponents()
		{
			base.CacheComponents();
		}
	}
}
