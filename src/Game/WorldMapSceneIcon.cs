/*
 * A world map icon that the ship can arrive at to open a city map, change level or dock at a
 * landing. Every instance joins a static list on awake and leaves it on destroy, and the list is
 * exposed through a lazily built read-only view. While enabled, the icon listens for language and
 * map visibility changes to refresh its label, and it refreshes its difficulty icon on every
 * update. Discovery and identification step the linked location's visibility from Hidden to
 * Unidentified to Unlocked, and the shown name depends on that state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Game.GameData;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	[ClassTooltip("A World Map icon that transitions the player into another scene.")]
	[ExecuteInEditMode]
	public class WorldMapSceneIcon : WorldMapUsable, IDisplayName
	{
		[Tooltip("Flag to identify this as an uncharted location.")]
		public bool Uncharted;

		/// <summary>Enabled and active, with every parent active except the root object of the scene.</summary>
		public bool IsActiveAndEnabledExceptRoot
		{
			get
			{
				if (!enabled || !gameObject.activeSelf)
					return false;
				// The loop stops at the topmost ancestor without checking it, so for Root > A >
				// icon only A's activeSelf is tested and an inactive Root is ignored.
				for (Transform t = transform.parent; t != null && t.parent != null; t = t.parent)
					if (!t.gameObject.activeSelf)
						return false;
				return true;
			}
		}
		[Tooltip("The start point to use in the Transition To Scene.")]
		public StartPointID TransitionToSceneStartPoint;
		[Tooltip("A scene that is associated with this icon.")]
		public WorldMapLocationGameDataReference Location = new WorldMapLocationGameDataReference();
		[Tooltip("If set, arriving at this icon shows the specified city map.")]
		public CityGameDataReference City = new CityGameDataReference();
		[Tooltip("If set, overrides the displayed name of this icon.")]
		public DatabaseString OverrideDisplayName = new DatabaseString();
		[Tooltip("If set, the player will transition to the Linked Scene when arriving at this icon.")]
		public bool TransitionToScene = true;
		[Tooltip("Controls whether the relative difficulty icons will be shown for this scene.")]
		public bool ShowDifficultyIcon = true;
		[SerializeField]
		GameObject m_difficultyParent;
		[SerializeField]
		UISprite m_difficultySprite;

		static List<WorldMapSceneIcon> s_instances = new List<WorldMapSceneIcon>();
		static ReadOnlyCollection<WorldMapSceneIcon> s_instancesReadOnly = null;

		public static ReadOnlyCollection<WorldMapSceneIcon> Instances
		{
			get
			{
				if (s_instancesReadOnly == null)
				{
					// The wrapper views the live list rather than a copy, so later adds and
					// removes show through it.
					s_instancesReadOnly = new ReadOnlyCollection<WorldMapSceneIcon>(s_instances);
				}

				return s_instancesReadOnly;
			}
		}

		protected override bool StopAudioOnUnload
		{
			get
			{
				return false;
			}
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			s_instances.Add(this);
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();

			if (WorldMapController.Instance != null)
			{
				WorldMapController.Instance.UpdateMapVisibility(this);
			}			StringTableManager.OnLanguageChanged += OnLanguageChanged;

            // These subscriptions are undone in OnyxDisable, so a disabled icon stops reacting to
            // language and visibility changes.
            WorldMap.OnMapVisibilityChanged.Subscribe(OnMapVisibilityChanged);
			UpdateLabel();
			UpdateDifficultyIcons();
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			StringTableManager.OnLanguageChanged -= OnLanguageChanged;

            OnyxEventUtility.UnsubscribeSafe(WorldMap.OnMapVisibilityChanged, OnMapVisibilityChanged);
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

			if (s_instances != null)
			{
				s_instances.Remove(this);
			}
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			UpdateDifficultyIcons();
		}

		public override bool IsIdentifiedOnMap
		{
			get
			{
				// With no Location set, only the base check applies; otherwise the location's
				// stored visibility must also count as identified. IsVisibleOnMap below follows
				// the same pattern.
				return base.IsIdentifiedOnMap && (DataReference.IsNullOrEmpty(Location) || WorldMap.IsIdentifiedType(WorldMap.Instance.GetVisibility(Location.Data)));
			}
		}

		public override bool IsVisibleOnMap
		{
			get
			{
				return base.IsVisibleOnMap && (DataReference.IsNullOrEmpty(Location) || WorldMap.IsVisibleType(WorldMap.Instance.GetVisibility(Location.Data)));
			}
		}

		void OnLanguageChanged(Language language)
		{
			UpdateLabel();
		}

		void OnMapVisibilityChanged(WorldMapLocationGameData location, MapVisibilityType visibility)
		{
			// Only changes to this icon's own location refresh the label, since the name depends
			// on whether that location is identified.
			if (location == Location.Data)
			{
				UpdateLabel();
			}
		}

		void UpdateLabel()
		{
			if (m_label != null)
			{
				m_label.text = GetName(Gender.Neuter);
			}
		}

		void UpdateDifficultyIcons()
		{
			// Refresh the difficulty icon.
			MapGameData mapGameData = Location.Data as MapGameData;
			// Null when the location is not a MapGameData, when icons are turned off, or when no
			// difficulty info exists; the parent is then hidden.
			LevelDifficultyIcons newDifficultyIcon = (mapGameData != null && ShowDifficultyIcon) ? mapGameData.GetDifficultyInfo() : null;

			if (m_difficultyParent != null)
			{
				m_difficultyParent.SetActive(newDifficultyIcon != null);
			}

			// This runs every frame, so the sprite is only renamed and resized when the name
			// actually differs.
			if (newDifficultyIcon != null &&
				m_difficultySprite.spriteName != newDifficultyIcon.IconName)
			{
				m_difficultySprite.spriteName = newDifficultyIcon.IconName;
				m_difficultySprite.MakePixelPerfect();
			}
		}

		public override bool Arrive(WorldMapInteractionPoint interactionPoint)
		{
			if (!base.Arrive(interactionPoint))
			{
				return false;
			}

			// An interaction point's own start point takes precedence over the icon's
			// TransitionToSceneStartPoint.
			if (interactionPoint)
			{
				GameState.PlayerCharacter.SetStartPoint(interactionPoint.TransitionToSceneStartPoint, this);
			}
			else
			{
				GameState.PlayerCharacter.SetStartPoint(TransitionToSceneStartPoint, this);
			}

			// Arriving at a city map icon overrides the transition to scene.
			if (!DataReference.IsNullOrEmpty(City))
			{
				PerformArrival();
			}
			else if (TransitionToScene)
			{
				PerformArrival();
			}
			else
			{
				// With no city and TransitionToScene off, the ship only docks at the landing and
				// no scene change happens.
				ShipCrewManager.Instance.SetDockedState(ShipDockedState.AtLanding);
			}

			return true;
		}

		void OnPartyManagerHidden(UIHudWindow window)
		{
			if (window != null)
			{
				window.OnWindowHidden -= OnPartyManagerHidden;
			}

			UIPartyManager partyManager = window as UIPartyManager;
			// A cancelled party manager aborts the arrival; any other result, or a window that is
			// not a party manager, goes ahead.
			if (partyManager != null && partyManager.Result == UIMessageBox.Result.Cancel)
			{
				return;
			}

			PerformArrival();
		}

		void PerformArrival()
		{
			// The docked location is recorded before the city map opens or the level changes. If
			// Location is not a MapGameData, the scene branch does nothing further.
			ShipCrewManager.Instance.SetDockedLocation(Location.Data);

			if (!DataReference.IsNullOrEmpty(City))
			{
				UICityMapManager.ShowMapForCity(City.Data);
			}
			else if (TransitionToScene)
			{
				MapGameData mapGameData = Location.Data as MapGameData;
				if (mapGameData != null)
				{
					GameState.ChangeLevelAfterFade(mapGameData, AudioFadeMode.Fx);
				}
			}
		}

		protected override bool DiscoverFromMapImpl()
		{
			// The base result is ignored; the return value reports only whether this call moved
			// the location from Hidden to Unidentified.
			base.DiscoverFromMapImpl();

			// Make the fog visible when actually arriving at the site of the discovery.
			if (!DataReference.IsNullOrEmpty(Location))
			{
				WorldMap.Instance.SetFogVisited(Location.Data);

				MapVisibilityType visibility = WorldMap.Instance.GetVisibility(Location.Data);
				if (visibility != MapVisibilityType.DeveloperOnly && WorldMap.Instance.GetVisibility(Location.Data) == MapVisibilityType.Hidden)
				{
					WorldMap.Instance.SetVisibility(Location.Data, MapVisibilityType.Unidentified);
					return true;
				}
			}

			return false;
		}

		protected override bool IdentifyFromMapImpl()
		{
			base.IdentifyFromMapImpl();

			// Discovering first lets a Hidden location become Unidentified and then Unlocked in a
			// single call.
			DiscoverFromMapImpl();
			if (!DataReference.IsNullOrEmpty(Location))
			{
				MapVisibilityType visibility = WorldMap.Instance.GetVisibility(Location.Data);
				if (WorldMap.IsVisibleType(visibility) && visibility == MapVisibilityType.Unidentified)
				{
					WorldMap.Instance.SetVisibility(Location.Data, MapVisibilityType.Unlocked);

					// Counting happens only on the step from Unidentified to Unlocked, so
					// identifying an already Unlocked location again adds nothing.
					if (Uncharted)
					{
						WorldMapGlobal.Instance.UnchartedLocationsDiscovered++;
					}

					return true;
				}
			}

			return false;
		}

        public override string GetName(Gender gender)
        {
            // Priority: a placeholder string while unidentified, then the override name, then the
            // location's display name, then the base name.
            if (!IsIdentifiedOnMap)
            {
                return StringTableManager.GetText(StringTableType.Maps, 157, gender);
            }
            else if (OverrideDisplayName.IsValidString)
            {
                return OverrideDisplayName.GetText(gender);
            }
            else if (!DataReference.IsNullOrEmpty(Location))
            {
                return Location.GetDisplayName(gender);
            }

            return base.GetName(gender);
        }
	}
}
