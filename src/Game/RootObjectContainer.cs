/*
 * Groups a scene's or the game's top-level objects under container GameObjects of a given
 * ContainerType and keeps static lookups to them. Each container registers itself in Awake, Start
 * and OnEnable, and unregisters in OnDestroy. Registration fills either a single slot per type
 * (cross-scene, game-global, temporary, zone, ship crew, current local scene) or the per-scene
 * dictionaries for local-scene and additive-layer roots. Static getters read those slots, scan
 * loaded objects, or build the cross-scene, game-global and temporary containers on demand. Other
 * code parents objects to a container, walks up from a child to find its nearest container, and
 * asks which MapType that child belongs to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Game.GameData;
using UnityEngine.SceneManagement;

namespace Game
{
	public class RootObjectContainer : MonoBehaviour
	{
		/// <summary>
		/// Kind of root; it decides which static slot or dictionary the container registers in and
		/// whether Awake deactivates it. UI and Misc have no case in RegisterType, so they are
		/// never registered.
		/// </summary>
		public enum ContainerType
		{
			LocalScene,
			CrossScene,
			Temporary,
			GameGlobal,
			Zone,
			UI,
			ShipCrew,
			AdditiveSceneLayer,
			Misc,
		}
		private static RootObjectContainer s_gameGlobalRootObjectContainerInstance = null;
		private static RootObjectContainer s_crossSceneRootObjectContainerInstance = null;
		private static RootObjectContainer s_temporaryRootObjectContainerInstance = null;
		private static RootObjectContainer s_zoneRootObjectContainerInstance = null;
		/// <summary>
		/// Keyed by scene name, compared ignoring case; RegisterType adds only the first container
		/// per name, and UnregisterType removes an entry only for the container that owns it.
		/// </summary>
		private static Dictionary<string, RootObjectContainer> s_localSceneRootDictionary = new Dictionary<string, RootObjectContainer>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Keyed by the master scene name from WorldMap; each list holds the additive-layer
		/// containers of that master scene, and a list that becomes empty is removed.
		/// </summary>
		private static Dictionary<string, List<RootObjectContainer>> s_additiveSceneRootDictionary = new Dictionary<string, List<RootObjectContainer>>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Holds the most recent LocalScene container that registered while active in the
		/// hierarchy; an inactive one only fills the slot while it is empty.
		/// </summary>
		private static RootObjectContainer s_currentLocalSceneRootObjectContainerInstance = null;
		private static RootObjectContainer s_shipCrewRootObjectContainerInstance = null;
		public ContainerType Type;
		/// <summary>
		/// NonSerialized, so it is never saved with the scene and starts false;
		/// ShouldRootStartDisabled reads it only for LocalScene and Zone containers.
		/// </summary>
		[NonSerialized]
		public bool IgnoreAutoDisable;	// set this prior to calling gameObject.SetActive(true)
		// These are scenes that are referenced in the code and need to be relative to the scene registered
		public String SceneName = String.Empty;
		/// <summary>
		/// Starts empty with room for 100 Guids; the property setter swaps in the caller's list by
		/// reference.
		/// </summary>
		private List<Guid> m_destroyedNativeSceneObjects = new List<Guid>(100);
		public List<Guid> DestroyedNativeSceneObjects
		{
			get
			{
				return m_destroyedNativeSceneObjects;
			}
			set
			{
				m_destroyedNativeSceneObjects = value;
			}
		}


		#region Class Static Functions
		/// <summary>
		/// Created once on first read and wrapping s_instances itself, so later adds in Awake and
		/// removals in OnDestroy show through it.
		/// </summary>
		private static ReadOnlyCollection<RootObjectContainer> s_instancesReadOnly;
		private static List<RootObjectContainer> s_instances = new List<RootObjectContainer>();

		public static ReadOnlyCollection<RootObjectContainer> AllRootObjectContainers
		{
			get
			{
				if ( s_instancesReadOnly == null ) {
					s_instancesReadOnly = new ReadOnlyCollection<RootObjectContainer>( s_instances );
				}

				return s_instancesReadOnly;
			}
		}

		/// <summary>
		/// Returns MapType.None when the object has no container or its container is of a type
		/// other than LocalScene, CrossScene or Zone. A local-scene container answers from its own
		/// SceneName, cross-scene objects take the active scene type, and zone objects ask the
		/// ZoneManager.
		/// </summary>
		public static MapType GetCurrentScene( GameObject gameObject )
		{
			RootObjectContainer rootObjectContainer = GetParentRootObjectContainer( gameObject );
			if ( rootObjectContainer == null ) {
				return MapType.None;
			}

			if ( rootObjectContainer.Type == ContainerType.LocalScene ) {
				return rootObjectContainer.GetRootMapType();
			} else if ( rootObjectContainer.Type == ContainerType.CrossScene ) {
				return SceneLoadManager.Instance.GetActiveSceneType();
			} else if ( rootObjectContainer.Type == ContainerType.Zone ) {
				return ZoneManager.Instance.GetZoneObjectCurrentMap( gameObject );
			} else {
				return MapType.None;
			}
		}

		public static RootObjectContainer GetLocalSceneRootObjectContainerForScene( string sceneName )
		{
			RootObjectContainer container = null;
			// Returns null when no container has registered under this name; the lookup ignores
			// case.
			s_localSceneRootDictionary.TryGetValue( sceneName, out container );
			return container;
		}

		public static List<RootObjectContainer> GetAdditiveSceneRootsForScene( string sceneName )
		{
			List<RootObjectContainer> containers = null;
			// The key is the master scene's name, not the additive scene's; the result is the live
			// list stored in the dictionary, or null.
			s_additiveSceneRootDictionary.TryGetValue( sceneName, out containers );
			return containers;
		}

		public static RootObjectContainer GetParentRootObjectContainer( GameObject child )
		{
			if ( child == null ) {
				return null;
			}

			// Passing true includes inactive parents, and Unity returns the child's own component
			// first, then each ancestor going up, so index 0 is the nearest container.
			RootObjectContainer[] containers = child.GetComponentsInParent<RootObjectContainer>( true );
			if ( containers == null || containers.Length == 0 ) {
				return null;
			}

			return containers[ 0 ];
		}

		/// <summary>
		/// Walks from the child up to its nearest container, stopping before the container's own
		/// object, and answers false at the first object whose own active flag is off. For example,
		/// child C under inactive B under container R returns false at B, while C directly under R
		/// returns true whatever R's state. When ignoreZoneRoot is set and a ZoneManager exists,
		/// inactive zone roots are passed over. With no container, the walk runs to the top of the
		/// hierarchy.
		/// </summary>
		public static bool WouldObjectBeActiveWhenRootIsActive( GameObject child, bool ignoreZoneRoot )
		{
#region FogBugz Case: 36068
			RootObjectContainer obj = GetParentRootObjectContainer( child );
			while ( ( obj == null || obj.gameObject != child ) && child != null ) {
				if ( child.activeSelf == false ) {
					if ( ignoreZoneRoot == false || !ZoneManager.Instance || ZoneManager.Instance.IsZoneRoot( child ) == false ) {
						return false;
					}
				}

				child = ( child.transform.parent == null ) ? null : child.transform.parent.gameObject;
			}
#endregion
			return true;
		}

		/// <summary>
		/// Cross-scene, game-global and temporary containers are built on first request;
		/// local-scene and zone lookups may return null, and ship crew only returns an existing
		/// container. Any other type gives null.
		/// </summary>
		public static RootObjectContainer GetRootObjectContainer( ContainerType containerType )
		{
			switch ( containerType ) {

				case ContainerType.GameGlobal:
					return GetGameGlobalRootObjectContainerInstance();

				case ContainerType.LocalScene:
					return GetCurrentLocalSceneRootObjectContainerInstance();

				case ContainerType.CrossScene:
					return GetCrossSceneRootObjectContainerInstance();

				case ContainerType.Zone:
					return GetZoneSceneRootObjectContainerInstance();

				case ContainerType.Temporary:
					return GetTemporaryRootObjectContainerInstance();

				case ContainerType.ShipCrew:
					return GetShipCrewRootObjectContainerInstance();

				default:
					return null;
			}
		}

		/// <summary>
		/// Only LocalScene uses sceneName, looked up in the per-scene dictionary; every other
		/// listed type ignores it and behaves like GetRootObjectContainer, and types without a case
		/// give null.
		/// </summary>
		public static RootObjectContainer GetRootObjectContainerForScene( ContainerType containerType, string sceneName )
		{
			RootObjectContainer rootObjCont = null;

			switch ( containerType ) {
				case ContainerType.GameGlobal:
					rootObjCont = GetGameGlobalRootObjectContainerInstance();
					break;

				case ContainerType.LocalScene:
					s_localSceneRootDictionary.TryGetValue( sceneName.ToLowerInvariant(), out rootObjCont );
					break;

				case ContainerType.CrossScene:
					rootObjCont = GetCrossSceneRootObjectContainerInstance();
					break;

				case ContainerType.Zone:
					rootObjCont = GetZoneSceneRootObjectContainerInstance();
					break;

				case ContainerType.Temporary:
					rootObjCont = GetTemporaryRootObjectContainerInstance();
					break;

				case ContainerType.ShipCrew:
					rootObjCont = GetShipCrewRootObjectContainerInstance();
					break;
			}

			return rootObjCont;
		}

		public static RootObjectContainer GetRootObjectContainerForScene( Scene scene )
		{
			// Only a valid, loaded scene is asked for its root objects; only top-level objects are
			// checked, and the first one carrying the component wins.
			if ( scene.IsValid() == true && scene.isLoaded == true ) {
				GameObject[] rootObjects = scene.GetRootGameObjects();

				foreach ( GameObject rootObj in rootObjects ) {
					RootObjectContainer container = rootObj.GetComponent<RootObjectContainer>();
					if ( container ) {
						return container;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Yields at most one container per loaded scene, in SceneManager's scene order, skipping
		/// scenes without a top-level container.
		/// </summary>
		public static List<RootObjectContainer> GetAllLoadedRootObjectContainers()
		{
			List<RootObjectContainer> containers = new List<RootObjectContainer>();

			//Find all containers of the scenes that are loaded
			for ( int i = 0; i < SceneManager.sceneCount; i++ ) {
				Scene scene = SceneManager.GetSceneAt( i );
				RootObjectContainer container = GetRootObjectContainerForScene( scene );
				if ( container ) {
					containers.Add( container );
				}
			}

			return containers;
		}

		public static RootObjectContainer CreateShipCrewRootObjectContainerInstance()
		{
			// GetShipCrewRootObjectContainerInstance does not build a container, so this must run
			// first for ship crew lookups to return one.
			if ( s_shipCrewRootObjectContainerInstance == null ) {
				// The object is deactivated before the component is added, so Unity holds back
				// Awake and OnEnable while Type still has its default LocalScene; SetType
				// registers the real type before activation.
				GameObject tempGameObject = ResourceManager.CreateEmptyGameObject();
				tempGameObject.SetActive( false );
				tempGameObject.transform.parent = null;
				tempGameObject.name = "Ship Crew Objects";
				tempGameObject.transform.position = Vector3.zero;
				tempGameObject.transform.rotation = Quaternion.identity;
				tempGameObject.transform.localScale = Vector3.one;

				s_shipCrewRootObjectContainerInstance = ResourceManager.AddComponent<RootObjectContainer>( tempGameObject );
				s_shipCrewRootObjectContainerInstance.SetType( ContainerType.ShipCrew );
				tempGameObject.SetActive( true );
			}

			return s_shipCrewRootObjectContainerInstance;
		}

		/// <summary>
		/// Same setup as the other factories, with the object left inactive after SetType.
		/// </summary>
		private static RootObjectContainer GetTemporaryRootObjectContainerInstance()
		{
			if ( s_temporaryRootObjectContainerInstance == null ) {
				GameObject tempGameObject = ResourceManager.CreateEmptyGameObject();
				tempGameObject.SetActive( false );
				tempGameObject.transform.parent = null;
				tempGameObject.name = "Temporary Objects";
				tempGameObject.transform.position = Vector3.zero;
				tempGameObject.transform.rotation = Quaternion.identity;
				tempGameObject.transform.localScale = Vector3.one;

				s_temporaryRootObjectContainerInstance = ResourceManager.AddComponent<RootObjectContainer>( tempGameObject );
				s_temporaryRootObjectContainerInstance.SetType( ContainerType.Temporary );
			}

			return s_temporaryRootObjectContainerInstance;
		}

		/// <summary>
		/// RegisterType also stores any cross-scene container that comes in with a scene, so this
		/// builds one only when none has registered.
		/// </summary>
		private static RootObjectContainer GetCrossSceneRootObjectContainerInstance()
		{
			if ( s_crossSceneRootObjectContainerInstance == null ) {
				GameObject tempGameObject = ResourceManager.CreateEmptyGameObject();
				tempGameObject.SetActive( false );
				tempGameObject.transform.parent = null;
				tempGameObject.name = "Cross Scene Objects";
				tempGameObject.transform.position = Vector3.zero;
				tempGameObject.transform.rotation = Quaternion.identity;
				tempGameObject.transform.localScale = Vector3.one;

				s_crossSceneRootObjectContainerInstance = ResourceManager.AddComponent<RootObjectContainer>( tempGameObject );
				s_crossSceneRootObjectContainerInstance.SetType( ContainerType.CrossScene );
				tempGameObject.SetActive( true );
			}

			return s_crossSceneRootObjectContainerInstance;
		}

		/// <summary>
		/// Same lazy build as the cross-scene container; the new object is handed to GameState
		/// through RegisterType as an untracked persistent object.
		/// </summary>
		private static RootObjectContainer GetGameGlobalRootObjectContainerInstance()
		{
			if ( s_gameGlobalRootObjectContainerInstance == null ) {
				GameObject tempGameObject = ResourceManager.CreateEmptyGameObject();
				tempGameObject.SetActive( false );
				tempGameObject.transform.parent = null;
				tempGameObject.name = "Game Global Objects";
				tempGameObject.transform.position = Vector3.zero;
				tempGameObject.transform.rotation = Quaternion.identity;
				tempGameObject.transform.localScale = Vector3.one;

				s_gameGlobalRootObjectContainerInstance = ResourceManager.AddComponent<RootObjectContainer>( tempGameObject );
				s_gameGlobalRootObjectContainerInstance.SetType( ContainerType.GameGlobal );
				tempGameObject.SetActive( true );
			}

			return s_gameGlobalRootObjectContainerInstance;
		}

		private static RootObjectContainer GetShipCrewRootObjectContainerInstance()
		{
			return s_shipCrewRootObjectContainerInstance;
		}

		/// <summary>
		/// The cached slot wins; otherwise the first LocalScene container from
		/// ResourceManager.FindObjectsOfType is returned without being cached, so each miss repeats
		/// the scan.
		/// </summary>
		private static RootObjectContainer GetCurrentLocalSceneRootObjectContainerInstance()
		{
			if ( s_currentLocalSceneRootObjectContainerInstance != null ) {
				return s_currentLocalSceneRootObjectContainerInstance;
			}

			RootObjectContainer[] containers = ResourceManager.FindObjectsOfType<RootObjectContainer>();
			for ( int i = 0; i < containers.Length; ++i ) {
				if ( containers[ i ].Type == ContainerType.LocalScene ) {
					return containers[ i ];
				}
			}

			return null;
		}

		/// <summary>
		/// Same cache-then-scan pattern as the local-scene lookup, for Zone containers.
		/// </summary>
		private static RootObjectContainer GetZoneSceneRootObjectContainerInstance()
		{
			if ( s_zoneRootObjectContainerInstance != null ) {
				return s_zoneRootObjectContainerInstance;
			}

			RootObjectContainer[] containers = ResourceManager.FindObjectsOfType<RootObjectContainer>();
			for ( int i = 0; i < containers.Length; ++i ) {
				if ( containers[ i ].Type == ContainerType.Zone ) {
					return containers[ i ];
				}
			}

			return null;
		}
		#endregion


		#region Unity Events
		/// <summary>
		/// Deactivation comes before registration, so a LocalScene container switched off here is
		/// inactive in the hierarchy and only takes the current-local-scene slot when it is empty.
		/// </summary>
		void Awake()
		{
			if ( ShouldRootStartDisabled() ) {
				gameObject.SetActive( false );
			}
			s_instances.Add( this );

			RegisterType();
		}

		void Start()
		{
			// Registering again in Start and OnEnable is harmless: singleton slots are just
			// reassigned, and the dictionary and list paths check for an existing entry before
			// adding.
			RegisterType();
		}

		void OnEnable()
		{
			RegisterType();
		}

		void OnDestroy()
		{
			s_instances.Remove( this );

			UnregisterType();
		}
		#endregion

		/// <summary>
		/// Parses SceneName as a MapType name ignoring case; a name that matches no MapType member
		/// makes Enum.Parse throw.
		/// </summary>
		public MapType GetRootMapType()
		{
			if ( string.IsNullOrEmpty( SceneName ) == false ) {
				return ( MapType ) System.Enum.Parse( typeof( MapType ), SceneName, true );
			} else {
				return MapType.None;
			}
		}

		/// <summary>
		/// Setting the flag first means that if activation triggers this component's Awake, a
		/// LocalScene or Zone container stays active instead of switching itself off again.
		/// </summary>
		public void ActivateRootObject()
		{
			IgnoreAutoDisable = true;
			gameObject.SetActive( true );
		}

		public Camera GetMainCameraUnderContainer()
		{
			// Without includeInactive only cameras on active objects are searched; the first one
			// tagged MainCamera is returned, else null.
			Camera[] cameras = GetComponentsInChildren<Camera>();
			for ( int count = 0; count < cameras.Length; ++count ) {
				if ( cameras[ count ].tag == "MainCamera" ) {
					return cameras[ count ];
				}
			}

			return null;
		}

		/// <summary>
		/// Objects moved into the cross-scene container lose their native-scene flag, and objects
		/// moved into the game-global one are also marked global; other container types leave
		/// Persistence untouched.
		/// </summary>
		public void ParentGameObjectToRootContainer( GameObject gameObjectToParent )
		{
			if ( Type == ContainerType.CrossScene ) {
				Persistence persistence = gameObjectToParent.GetComponent<Persistence>();
				if ( persistence ) {
					persistence.IsNativeSceneObject = false;
				}
			} else if ( Type == ContainerType.GameGlobal ) {
				Persistence persistence = gameObjectToParent.GetComponent<Persistence>();
				if ( persistence ) {
					persistence.IsGlobalObject = true;
					persistence.IsNativeSceneObject = false;
				}
			}

			// RectTransforms keep their local layout values (worldPositionStays false); other
			// transforms keep their world position, rotation and scale.
			gameObjectToParent.transform.SetParent( gameObject.transform, !( gameObjectToParent.transform is RectTransform ) );
		}

		/// <summary>
		/// Unregisters right after the destroy call so the static lookups stop returning this
		/// container; if OnDestroy later runs UnregisterType again, its identity checks make the
		/// repeat a no-op.
		/// </summary>
		public void DeletedAllObjectsInContainer()
		{
			ResourceManager.DestroyGameObject( gameObject );

			UnregisterType();
		}

		/// <summary>
		/// In play mode the old type's registration is removed before the new one is added, so a
		/// container never sits in two type slots at once.
		/// </summary>
		public void SetType( ContainerType type )
		{
			if ( Application.isPlaying == true ) {
				UnregisterType();
	
				Type = type;
	
				RegisterType();
			} else { // When the scene is open just change it's type, as the destructor wont be called if we change the type, and it'll think it's a transition.
				Type = type;
			}
		}


		public void RegisterType()
		{
			switch ( Type ) {
				case ContainerType.CrossScene: {
					// Cross-scene roots are handed to GameState as tracked, while game-global,
					// temporary and ship crew roots go in untracked.
					GameState.PersistAcrossSceneLoadsTracked( gameObject );
					s_crossSceneRootObjectContainerInstance = this;
					break;
				}

				case ContainerType.LocalScene: {
					if ( gameObject.activeInHierarchy || s_currentLocalSceneRootObjectContainerInstance == null ) {
						s_currentLocalSceneRootObjectContainerInstance = this;
					}

					// This is the local scene to register with
					if ( string.IsNullOrEmpty( SceneName ) ) {
						// With no SceneName set, the first loaded scene other than MasterUI and
						// Global names this container; if every loaded scene is one of those,
						// SceneName stays empty.
						for ( int i = 0; i < SceneManager.sceneCount; i++ ) {
							Scene scene = SceneManager.GetSceneAt( i );
							// get the master scene
							if ( scene.name != "MasterUI" && scene.name != "Global") {
								SceneName = scene.name;
								break;
							}
						}
					}

					try {
						// The first container for a name keeps the entry; a later one with the
						// same name is not added and cannot replace it until the owner
						// unregisters.
						string mapName = SceneName.ToLowerInvariant();
						if ( s_localSceneRootDictionary.ContainsKey( mapName ) == false ) {
							s_localSceneRootDictionary.Add( mapName, this );
						}
					} catch ( Exception ex ) {
						Debug.LogError( ex );
					}

					// If you change it, change UnregisterType() too!
					break;
				}	

				case ContainerType.AdditiveSceneLayer: {
						try {
							// The layer's own MapType is mapped to its master scene, and the
							// container is listed under that master's name, so
							// GetAdditiveSceneRootsForScene must be asked with the master scene.
							MapGameData masterData = WorldMap.GetMasterSceneForAdditiveScene( GetRootMapType() );
							if ( masterData != null ) {
								List<RootObjectContainer> containers = null;
								if ( s_additiveSceneRootDictionary.TryGetValue( masterData.SceneName, out containers ) == false ) {
									containers = new List<RootObjectContainer>();
									s_additiveSceneRootDictionary.Add( masterData.SceneName, containers );
								}

								if ( containers.Contains( this ) == false ) {
									containers.Add( this );
								}
							} else {
								UIDebug.LogOnScreenWarning( "No Master scene found for additive scene: " + GetRootMapType().ToString(), UIDebug.Department.Design, 10f );
							}
						} catch ( Exception ex ) {
							Debug.LogError( ex );
						}

						// If you change it, change UnregisterType() too!
						break;
					}

				case ContainerType.GameGlobal: {
					GameState.PersistAcrossSceneLoadsUntracked( gameObject );

					s_gameGlobalRootObjectContainerInstance = this;
					break;
				}

				case ContainerType.Zone: {
					s_zoneRootObjectContainerInstance = this;
					break;
				}

				case ContainerType.Temporary: {
					GameState.PersistAcrossSceneLoadsUntracked( gameObject );

					s_temporaryRootObjectContainerInstance = this;
					break;
				}

				case ContainerType.ShipCrew: {
					GameState.PersistAcrossSceneLoadsUntracked( gameObject );

					s_shipCrewRootObjectContainerInstance = this;
					break;
				}

			}
		}

		/// <summary>
		/// Mirrors RegisterType; each singleton slot is cleared only when it still holds this
		/// container, so a newer registration is never wiped. Temporary has no case here, so its
		/// slot is left as it is.
		/// </summary>
		private void UnregisterType()
		{
			switch ( Type ) {
				case ContainerType.CrossScene: {
					if ( s_crossSceneRootObjectContainerInstance == this ) {
						s_crossSceneRootObjectContainerInstance = null;
					}
					break;
				}

				case ContainerType.LocalScene: {
					if ( s_currentLocalSceneRootObjectContainerInstance == this ) {
						s_currentLocalSceneRootObjectContainerInstance = null;
					}

					RootObjectContainer registered = null;
					if ( s_localSceneRootDictionary.TryGetValue( SceneName.ToLowerInvariant(), out registered ) && registered == this ) {
						s_localSceneRootDictionary.Remove( SceneName.ToLowerInvariant() );
					}
					// Clearing SceneName makes the next RegisterType derive a scene name again
					// from the loaded scenes.
					SceneName = string.Empty;
					break;
				}

				case ContainerType.AdditiveSceneLayer: {
						try {
							// The master scene is derived again from SceneName, so SceneName must
							// be unchanged since registering or the list entry is not found.
							MapGameData masterData = WorldMap.GetMasterSceneForAdditiveScene( GetRootMapType() );
							if ( masterData != null ) {
								List<RootObjectContainer> containers = null;
								if ( s_additiveSceneRootDictionary.TryGetValue( masterData.SceneName, out containers ) == true ) {
									containers.Remove( this );
									if ( containers.Count == 0 ) {
										s_additiveSceneRootDictionary.Remove( masterData.SceneName );
									}
								}
							}
						} catch ( Exception ex ) {
							Debug.LogError( ex );
						}

						break;
					}

				case ContainerType.GameGlobal: {
					if ( s_gameGlobalRootObjectContainerInstance == this ) {
						s_gameGlobalRootObjectContainerInstance = null;
					}

					break;
				}
				
				case ContainerType.Zone: {
					if ( s_zoneRootObjectContainerInstance == this ) {
						s_zoneRootObjectContainerInstance = null;
					}
					break;
				}

				case ContainerType.ShipCrew: {
					if ( s_shipCrewRootObjectContainerInstance == this ) {
						s_shipCrewRootObjectContainerInstance = null;
					}
					break;
				}

			}
		}

		/// <summary>
		/// CrossScene, GameGlobal, UI and Misc stay active; LocalScene and Zone switch off unless
		/// IgnoreAutoDisable was set; Temporary, ShipCrew and AdditiveSceneLayer fall to the
		/// default and switch off in Awake.
		/// </summary>
		private bool ShouldRootStartDisabled()
		{
			switch ( Type ) {
				// We never want to disable cross scene or global stuff on start, so we're whitelisting what will disable
				case ContainerType.CrossScene:
				case ContainerType.GameGlobal:
				case ContainerType.UI:
				case ContainerType.Misc:
					return false;

				case ContainerType.LocalScene:
				case ContainerType.Zone:
					return IgnoreAutoDisable == false;

				default:
					return true;
			}
		}
	}
}
