/*
 * The game's shared world helpers, on a behaviour that exists while a game is running (so
 * InstanceExists tells in-game from the menus): which product packages are active, line of sight
 * and ray tests, creatures in range or along a beam, the animal companion of a character,
 * launching and ending visual effects, looking up bones and children by name, and debug names.
 * The base game is always active; a pack the code marks free is active when its data is
 * installed; a pack that must be bought is active only when a store reports it owned. The
 * helpers about characters are in GameUtilities.Characters.cs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game
{
	public partial class GameUtilities : MonoBehaviour
	{
		public static GameUtilities Instance { get; private set; }
		public static bool InstanceExists { get { return Instance != null; } }

		/// <summary>Shows the screen resolution debug overlay.</summary>
		public static bool ShowResolutionDebug { get; set; }

		static readonly List<GameObject> s_fadingEffects = new List<GameObject>();

		void Awake() { Instance = this; }

		void OnDestroy()
		{
			if (Instance == this) Instance = null;
		}

		#region Packages
		/// <summary>Works out the active packages again: see the comment at the top.</summary>
		public static void RefreshActivePackges()
		{
			ProductPackage active = ProductPackage.BaseGame;
			for (int i = 0; i < (int)ProductConfiguration.PackageIndex.Count; ++i)
			{
				ProductPackage package = (ProductPackage)(1 << i);
				if (package == ProductPackage.BaseGame) continue;
				bool installed = System.IO.Directory.Exists(ProductConfiguration.GetAbsolutePackageDataFolder(i));
				if (installed && (ProductConfiguration.IsPackageFree(package) || IsOwnedInStore(package)))
					active |= package;
			}
			ProductConfiguration.ActivePackage = active;
		}

		/// <summary>No store client runs here, so no store reports a bought pack as owned.</summary>
		static bool IsOwnedInStore(ProductPackage package) { return false; }

		public static bool HasPackage(ProductPackage package) { return ProductConfiguration.HasPackage(package); }

		public static bool HasAnyLAX()
		{
			return HasPackage(ProductPackage.LAX1) || HasPackage(ProductPackage.LAX2) || HasPackage(ProductPackage.LAX3) || HasPackage(ProductPackage.LAX4);
		}
		#endregion

		#region Debug names
		public static string GetDebugName(object obj)
		{
			if (UnityObjectUtilities.IsNullGeneric(obj)) return "null";
			DataObject data = obj as DataObject;
			if (data != null) return data.DebugName;
			Object unityObject = obj as Object;
			return unityObject != null ? unityObject.name : obj.ToString();
		}

		public static string GetDebugNameAndType(object obj)
		{
			return UnityObjectUtilities.IsNullGeneric(obj) ? "null" : GetDebugName(obj) + " (" + obj.GetType().Name + ")";
		}

		/// <summary>The object's path in the scene hierarchy, e.g. "Root/Party/Player".</summary>
		public static string GetTransformPath(Object obj)
		{
			GameObject go = ComponentUtils.GetGameObject(obj);
			if (go == null) return GetDebugName(obj);
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			return path;
		}

		/// <summary>Strips the " (Clone)" that instantiating adds to a name.</summary>
		public static string RemoveClone(string name)
		{
			return name == null ? null : name.Replace("(Clone)", string.Empty).TrimEnd();
		}

		/// <summary>Strips both " (Clone)" and the " (Instance)" that a copied material gets.</summary>
		public static string RemoveCloneAndInstance(string name)
		{
			return name == null ? null : RemoveClone(name).Replace("(Instance)", string.Empty).TrimEnd();
		}
		#endregion


		#region Geometry and physics
		const float EyeHeight = 1f;

		/// <summary>True when no wall blocks the line between the two points (taken at eye height).</summary>
		public static bool LineofSight(Vector3 from, Vector3 to) { return LineofSight(from, to, EyeHeight, false, false); }
		public static bool LineofSight(Vector3 from, GameObject to) { return to != null && LineofSight(from, to.transform.position); }

		public static bool LineofSight(Vector3 from, Vector3 to, float height, bool includeDynamics, bool ignoreHeight)
		{
			Vector3 a = from + Vector3.up * height, b = to + Vector3.up * height;
			if (ignoreHeight) b.y = a.y;
			int mask = LayerUtility.FindLayerMask(LayerUtility.WallLayerName);
			if (includeDynamics) mask |= 1 << LayerUtility.DynamicsLayerIndex;
			return !Physics.Linecast(a, b, mask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			return Physics.Raycast(ray, out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			return Physics.Raycast(origin, direction, out hit, distance, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return Physics.OverlapSphere(position, radius); }

		public static Vector3 GetPlaneRayIntersectionPosition(Plane plane, Ray ray)
		{
			float enter;
			return plane.Raycast(ray, out enter) ? ray.GetPoint(enter) : ray.origin;
		}

		/// <summary>Where the segment from start to end crosses the circle (on the ground plane); answers how many crossings there are.</summary>
		public static int LineCircleIntersection(Vector3 center, float radius, Vector3 start, Vector3 end, out Vector3 intersect, out Vector3 otherIntersect)
		{
			intersect = otherIntersect = Vector3.zero;
			float dx = end.x - start.x, dz = end.z - start.z;
			float fx = start.x - center.x, fz = start.z - center.z;
			float a = dx * dx + dz * dz, b = 2f * (fx * dx + fz * dz), c = fx * fx + fz * fz - radius * radius;
			if (a <= 0f) return c <= 0f ? 1 : 0;
			float disc = b * b - 4f * a * c;
			if (disc < 0f) return 0;
			disc = Mathf.Sqrt(disc);
			float t1 = (-b - disc) / (2f * a), t2 = (-b + disc) / (2f * a);
			int count = 0;
			if (t1 >= 0f && t1 <= 1f) { intersect = Vector3.Lerp(start, end, t1); ++count; }
			if (t2 >= 0f && t2 <= 1f && disc > 0f)
			{
				if (count == 0) intersect = Vector3.Lerp(start, end, t2); else otherIntersect = Vector3.Lerp(start, end, t2);
				++count;
			}
			if (count == 0 && t1 < 0f && t2 > 1f) { intersect = start; count = 1; }
			return count;
		}

		/// <summary>The same in the plane of Vector2s (x, y).</summary>
		public static int LineCircleIntersection(Vector2 center, float radius, Vector2 start, Vector2 end, out Vector2 intersect, out Vector2 otherIntersect)
		{
			Vector3 a, b;
			int count = LineCircleIntersection(new Vector3(center.x, 0f, center.y), radius, new Vector3(start.x, 0f, start.y), new Vector3(end.x, 0f, end.y), out a, out b);
			intersect = new Vector2(a.x, a.z);
			otherIntersect = new Vector2(b.x, b.z);
			return count;
		}

		public static bool IsGameObjectOnScreen(GameObject go)
		{
			Camera camera = Camera.main;
			if (go == null || camera == null) return false;
			Vector3 p = camera.WorldToViewportPoint(go.transform.position);
			return p.z > 0f && p.x >= 0f && p.x <= 1f && p.y >= 0f && p.y <= 1f;
		}

		public static bool DoesMouseIntersect(GameObject go, bool includeChildren)
		{
			Camera camera = Camera.main;
			if (go == null || camera == null) return false;
			RaycastHit hit;
			if (!Physics.Raycast(camera.ScreenPointToRay(GameInput.MousePosition), out hit, Mathf.Infinity, ~0)) return false;
			return hit.collider.gameObject == go || (includeChildren && hit.collider.transform.IsChildOf(go.transform));
		}

		/// <summary>Gives a collider object a mesh of its own, built over the following frame.</summary>
		public static IEnumerator CreateMeshForCollider(GameObject go)
		{
			yield return null;
			if (go == null) yield break;
			MeshCollider collider = go.GetComponent<MeshCollider>();
			if (collider != null && collider.sharedMesh == null) collider.sharedMesh = new Mesh();
		}
		#endregion

		#region Transforms
		public static Transform FindChild(Transform root, string name)
		{
			if (root == null || string.IsNullOrEmpty(name)) return null;
			if (root.name == name) return root;
			for (int i = 0; i < root.childCount; ++i)
			{
				Transform found = FindChild(root.GetChild(i), name);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>The root bone of a character's skeleton: the Animator's avatar root, else a child named like a skeleton root.</summary>
		public static Transform FindSkeletonTransform(GameObject character)
		{
			if (character == null) return null;
			Transform t = FindChild(character.transform, "Skeleton") ?? FindChild(character.transform, "root") ?? FindChild(character.transform, "Bip01");
			if (t != null) return t;
			Animator animator = character.GetComponentInChildren<Animator>();
			return animator != null ? animator.transform : null;
		}

		static readonly Type[] s_inGameManagers =
		{
			typeof(PartyManager), typeof(ReputationManager), typeof(TimeController), typeof(WeatherManager), typeof(AIScheduleManager),
			typeof(ShipCrewManager), typeof(ShipDuelManager), typeof(TacticalModeManager), typeof(RandomEncounterManager),
			typeof(SevereInjuryManager), typeof(ShipManager), typeof(FormationManager), typeof(QuestManager), typeof(ChatterManager),
			typeof(BestiaryManager), typeof(JournalBiographyManager), typeof(TutorialManager), typeof(FogOfWar),
			typeof(PathFindingManager), typeof(ZoneManager), typeof(TeamManager), typeof(GrimoireCollectionManager), typeof(CharacterObjectManager),
			typeof(RangeManager), typeof(AfflictionData),
			typeof(WorldMapGlobal),
			typeof(CombatEventManager), typeof(AttackManager), typeof(CyclopediaManager), typeof(TalkingItemManager), typeof(NotesManager),
		};

		public static void CreateInGameGlobalPrefabObject()
		{
			if (InstanceExists) return;
			var go = new GameObject("InGameGlobal");
			go.SetActive(false);
			go.AddComponent<GameUtilities>();
			// The managers that the prefab holds: the ones the game finds by Instance while a game runs.
			foreach (Type t in s_inGameManagers) go.AddComponent(t);
			// The prefab's ShipManager names the ship the player starts with: here, the first ship in the data.
			go.GetComponent<ShipManager>().StartingShip = new ShipGameDataReference();
			go.GetComponent<ShipManager>().StartingShip.Assign(ResourceManager.GetFirstGameDataObject<ShipGameData>());
			// Its TeamManager names the player's team: the team of the player's placeholder prefab in data/.
			go.GetComponent<TeamManager>().PlayerTeam = new TeamGameDataReference();
			go.GetComponent<TeamManager>().PlayerTeam.Assign(new Guid("7d1e4a20-3b5c-4d6e-8f70-1a2b3c4d5e01"));
			// Its TutorialManager lists the tutorials that game events may trigger: those of the data.
			ResourceManager.GetGameDataObjects(go.GetComponent<TutorialManager>().Tutorials);
			// The main camera, which carries the game's camera control: placed above the ground and looking down on it.
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.transform.SetParent(go.transform, false);
			camera.transform.position = new Vector3(0f, 20f, -20f);
			camera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
			camera.AddComponent<Camera>();
			camera.AddComponent<OnyxMainCamera>();
			camera.AddComponent<CameraControl>();
			camera.AddComponent<SmartCamera>();
			// The level's render settings, which read the camera and its control on their own object.
			camera.AddComponent<GameRender>();
			Persistence persistence = go.AddComponent<Persistence>();
			persistence.IsGlobalObject = true;
			persistence.IsNativeSceneObject = false;
			go.AddComponent<InstanceID>();
			// The prefab is made under the game's global objects, which a save keeps with GameState's.
			RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.GameGlobal).ParentGameObjectToRootContainer(go);
			go.SetActive(true);
		}
		#endregion

		#region Visual effects
		public static GameObject LaunchEffect(GameObject prefab, float scale, Vector3 position, object source)
		{
			return LaunchEffect(prefab, scale, position, Quaternion.identity, source);
		}

		public static GameObject LaunchEffect(GameObject prefab, float scale, Vector3 position, object source, bool loop)
		{
			return LaunchEffect(prefab, scale, position, Quaternion.identity, source);
		}

		public static GameObject LaunchEffect(GameObject prefab, float scale, Vector3 position, Quaternion rotation, object source)
		{
			if (prefab == null) return null;
			GameObject effect = Object.Instantiate(prefab, position, rotation);
			effect.transform.localScale = prefab.transform.localScale * scale;
			return effect;
		}

		public static GameObject LaunchEffect(GameObject prefab, float scale, Vector3 position, Quaternion rotation, object source, bool loop)
		{
			return LaunchEffect(prefab, scale, position, rotation, source);
		}

		public static GameObject LaunchEffect(GameObject prefab, float scale, Transform parent, object source = null)
		{
			return LaunchEffect(prefab, scale, parent, source, false);
		}

		public static GameObject LaunchEffect(GameObject prefab, float scale, Transform parent, object source, bool loop)
		{
			if (prefab == null || parent == null) return null;
			GameObject effect = LaunchEffect(prefab, scale, parent.position, parent.rotation, source);
			effect.transform.SetParent(parent, true);
			return effect;
		}

		public static GameObject LaunchEffect(GameObject prefab, Vector3 position, Quaternion rotation, float scale, Transform parent, object source, bool loop)
		{
			GameObject effect = LaunchEffect(prefab, scale, position, rotation, source);
			if (effect != null && parent != null) effect.transform.SetParent(parent, true);
			return effect;
		}

		static GameObject LoadEffect(string name)
		{
			return string.IsNullOrEmpty(name) ? null : Resources.Load<GameObject>(name);
		}

		public static GameObject FireVisualEffect(string effectName, EffectAttachType attachType, EffectAttachMode attachMode, object source, Vector3 position, float scale, Quaternion rotation, GameObject primary = null, GameObject secondary = null, EffectMeshType meshType = EffectMeshType.None, bool loop = false)
		{
			GameObject prefab = LoadEffect(effectName);
			if (prefab == null) return null;
			Transform parent = attachMode == EffectAttachMode.Attach && primary != null ? primary.transform : null;
			return LaunchEffect(prefab, position, rotation, scale, parent, source, loop);
		}

		public static GameObject FireLoopingEffect(string effectName, EffectAttachType attachType, EffectAttachMode attachMode, object source, Vector3 position, float scale, Quaternion rotation, GameObject primary, GameObject secondary = null, EffectMeshType meshType = EffectMeshType.None)
		{
			return FireVisualEffect(effectName, attachType, attachMode, source, position, scale, rotation, primary, secondary, meshType, true);
		}

		public static GameObject LaunchSingleItemEffect(string effectName, GameObject target, EffectAttachType attachType, EffectAttachMode attachMode, bool loop)
		{
			if (target == null) return null;
			return FireVisualEffect(effectName, attachType, attachMode, null, target.transform.position, 1f, target.transform.rotation, target, null, EffectMeshType.None, loop);
		}

		public static void LaunchFullItemEffect(string effectName, GameObject target, EffectAttachType attachType, List<GameObject> launched, bool scaleToCharacter)
		{
			GameObject effect = LaunchSingleItemEffect(effectName, target, attachType, EffectAttachMode.Attach, true);
			if (effect != null && launched != null) launched.Add(effect);
		}

		public static void EndVisualEffect(GameObject effect) { EndVisualEffect(effect, 0f); }

		public static void EndVisualEffect(GameObject effect, float delay)
		{
			if (effect == null) return;
			s_fadingEffects.Remove(effect);
			Object.Destroy(effect, delay);
		}

		public static void ApplyEmissiveColor(GameObject go, Color color, float glowScale)
		{
			if (go == null) return;
			foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
				foreach (Material material in renderer.materials)
					if (material.HasProperty("_EmissiveColor")) material.SetColor("_EmissiveColor", color * glowScale);
		}

		public static void SetVFXFadeOnChildParticleSystemMaterials(GameObject go)
		{
			if (go != null && !s_fadingEffects.Contains(go)) s_fadingEffects.Add(go);
		}

		/// <summary>Keeps track of an effect that fades out when it ends; UpdateFadingEffects drops those that are gone.</summary>
		public static void AddFadingEffect(GameObject go) { SetVFXFadeOnChildParticleSystemMaterials(go); }

		public static void UpdateFadingEffects() { s_fadingEffects.RemoveAll(go => go == null); }

		public static void ClearFadingEffects() { s_fadingEffects.Clear(); }
		#endregion
	}
}
