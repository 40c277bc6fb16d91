/*
 * Builds a ship's visuals: GenerateRoutine loads the model named by ModelVisualData and parents it
 * here. It then adds upgrade props and material swaps, sail and hull tints, player triumphs, a
 * nameplate and a movement effect, yielding between steps so a caller can spread the work over
 * frames. An InitData overload should run first, because upgrade scoring and the effect read
 * ShipData. Props and swapped materials are kept per upgrade slot, so a later upgrade change can
 * undo just that slot before applying the new item.
 */
using UnityEngine;
using Onyx;
using System.Collections;
using System.Collections.Generic;
using Game.GameData;


namespace Game
{
	/// <summary>
	/// Required component to all ship visuals displayed in the game.
	/// </summary>
	public class ShipAppearance : OnyxBehavior
	{
		/// <summary>
		/// Null after the ShipGameData overload of InitData; GenerateRoutine then shows slot
		/// defaults and builds no triumphs or nameplate, and no upgrade or color events are heard.
		/// </summary>
		public ShipConfiguration ShipConfig
		{
			get;
			private set; 
		}
		
		public ShipGameData ShipData
		{
			get;
			private set;
		}
				        
		[Tooltip("")]
		public ShipModelVisualData ModelVisualData;
		
		/// <summary>
		/// Full reads VisualData and per-movement-type effects and can get triumphs and a
		/// nameplate; Token reads WorldMapVisualData and the world map effect, and tags model and
		/// effect with UIShipModelListener.
		/// </summary>
		public enum LodType
		{
			Full,
			Token,
		}
		
		[Tooltip("")]
		public LodType LOD;

		/// <summary>
		/// Indicates the ship model has changed.
		/// </summary>
		public readonly OnyxEvent OnShipModelChanged = new OnyxEvent();

		/// <summary>
		/// Props created per upgrade slot, kept so ClearVisualData and OnyxDestroy can destroy
		/// them; emptied lists stay in the dictionary for reuse.
		/// </summary>
		Dictionary<ShipUpgradeSlotKey, List<GameObject>> m_attachedProps = new Dictionary<ShipUpgradeSlotKey, List<GameObject>>();
		/// <summary>
		/// Per-slot material swaps, read by ClearVisualData to put originals back and destroy the
		/// replacements.
		/// </summary>
		Dictionary<ShipUpgradeSlotKey, List<SwappedMaterial>> m_swappedMaterials = new Dictionary<ShipUpgradeSlotKey, List<SwappedMaterial>>();
			
		GameObject m_model;
		GameObject m_movementEffect;

		/// <summary>
		/// Last loaded model path, compared in GenerateRoutine to decide whether OnShipModelChanged
		/// fires; it starts null, so the first generate with a model name fires the event.
		/// </summary>
		string m_modelName;
		bool m_isBlocking;
		ShipMovementType m_movementType;
		
		/// <summary>
		/// Triumph models built for a Full-LOD player ship; their active state follows
		/// ShipManager's DisplayTriumphs flag.
		/// </summary>
		List<GameObject> m_attachedTriumphs = new List<GameObject>();
		
		
		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			
			// Applying the current flag right after subscribing catches changes made while this
			// component was disabled.
			ShipManager.OnDisplayTriumphsChanged.Subscribe(OnDisplayTriumphsChanged);
			RefreshTriumphVisibility();
		}
		
		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			
			OnyxEventUtility.UnsubscribeSafe(ShipManager.OnDisplayTriumphsChanged, OnDisplayTriumphsChanged);
		}
		
		protected override void OnyxDestroy()
		{
			foreach (KeyValuePair<ShipUpgradeSlotKey, List<GameObject>> slotProps in m_attachedProps)
			{
				foreach (GameObject prop in slotProps.Value)
				{
					ResourceManager.DestroyGameObject(prop);
				}
				slotProps.Value.Clear();
			}

			ResourceManager.DestroyGameObject(m_model);
			ResourceManager.DestroyGameObject(m_movementEffect);
			
			if (ShipConfig != null)
			{
				// Only the configuration overload of InitData sets ShipConfig, and that is where
				// these two subscriptions are made.
				OnyxEventUtility.UnsubscribeSafe(ShipConfig.OnUpgradeChanged, OnUpgradeChanged);
				OnyxEventUtility.UnsubscribeSafe(ShipConfig.OnColorChanged, OnColorChanged);
			}
			
			base.OnyxDestroy();
		}
		
		void ApplyUpgrade(ShipUpgradeItem upgradeItem, ShipUpgradeSlotKey slot)
		{
			// A null item passes null data on, which still clears the slot before anything else
			// happens.
			ApplyUpgrade(upgradeItem == null ? null : upgradeItem.ShipUpgradeData, slot);
		}
		
		void ApplyUpgrade(ShipUpgradeGameData upgradeData, ShipUpgradeSlotKey slot)
		{
			// Clearing first means an empty upgrade, an empty visual set or no match leaves the
			// slot bare instead of showing the previous item.
			ClearVisualData(slot);
			if (DataObject.IsNullOrEmpty(upgradeData))
			{
				return;
			}
			
			// World map tokens use the separate WorldMapVisualData set.
			ShipUpgradeVisualData[] visualDatas = LOD == LodType.Full ? upgradeData.VisualData : upgradeData.WorldMapVisualData;
			if (visualDatas.Length == 0)
			{
				return;
			}
			
			// Find best visual data to use.
			ShipUpgradeVisualData visualData = null;
			// Starting below zero lets the first entry win even with a score of 0, and the strict
			// comparison keeps the earlier entry on ties. Example: A (any ship, any slot) scores
			// 3, B (this ship type, any slot) 5, C (any ship, this slot) 4, so B is used.
			int bestScore = -1;
			for (int i = 0; i < visualDatas.Length; ++i)
			{
				ShipUpgradeVisualData curVisual = visualDatas[i];
				
				// ShipType: any =2, matching ship type = 4.
				int score = 0;
				if (curVisual.ShipType == ShipType.None)
				{
					score += 2;
				}
				else if (curVisual.ShipType == ShipData.ShipType)
				{
					score += 4;
				}
				
				// SlotType: any slot = 1, same slot = 2
				if (curVisual.SlotType == ShipUpgradeSlotType.None)
				{
					score += 1;
				}
				else if (curVisual.SlotType == slot.Type && curVisual.SlotIndex == slot.Index)
				{
					score += 2;
				}
				
				if (score > bestScore)
				{
					// Better match, continue.
					bestScore = score;
					visualData = curVisual;
				}
			}
			if (visualData != null)
			{
				ApplyVisualData(slot, upgradeData, visualData);
			}
		}
		
		void ClearVisualData(ShipUpgradeSlotKey slot)
		{
			// Destroy any previous props for this slot.
			List<GameObject> propsInSlot;
			if (m_attachedProps.TryGetValue(slot, out propsInSlot))
			{
				foreach (GameObject prop in propsInSlot)
				{
					ResourceManager.DestroyGameObject(prop);
				}
				propsInSlot.Clear();
			}
			
			// Clear any previous materials for this slot.
			List<SwappedMaterial> swappedMaterials;
			if (m_swappedMaterials.TryGetValue(slot, out swappedMaterials))
			{
				// Material names from the renderers and the replacement are stripped of clone and
				// instance suffixes on both sides, so a swapped material is recognised by its base
				// name.
				Renderer[] renderers = m_model.GetComponentsInChildren<Renderer>();
				foreach (SwappedMaterial swappedMaterial in swappedMaterials)
				{
					string swappedMatName = GameUtilities.RemoveCloneAndInstance(swappedMaterial.Replacement.name);
					
					foreach (Renderer renderer in renderers)
					{
						Material[] materials = renderer.materials;
						bool hasChanged = false;
						for (int k = 0; k < materials.Length; ++k)
						{
							string curMatName = GameUtilities.RemoveCloneAndInstance(materials[k].name);
							if (StringUtility.EqualOrdinal(curMatName, swappedMatName))
							{
								materials[k] = swappedMaterial.Original;
								hasChanged = true;
							}
						}
						if (hasChanged)
						{
							// The array from renderer.materials is a copy, so it has to be
							// assigned back for the restored originals to show; the cache is then
							// told this renderer changed.
							renderer.materials = materials;
							MaterialCache.Invalidate(renderer);
						}
					}

					// Each replacement is destroyed once swapped back, whether or not any renderer
					// still held it.
					ResourceManager.DestroyMaterial(swappedMaterial.Replacement);
				}
				swappedMaterials.Clear();
			}
		}
		
		void ApplyVisualData(ShipUpgradeSlotKey slot, ShipUpgradeGameData upgradeData, ShipUpgradeVisualData visualData)
		{
			// Setup props.
			for (int i = 0; i < visualData.Props.Length; ++i)
			{
				ShipUpgradePropData prop = visualData.Props[i];
				// Entries without a prop path or attach point are skipped silently; a missing
				// attach point or asset is logged and skipped, so one bad prop doesn't stop the
				// others.
				if (string.IsNullOrEmpty(prop.Prop) || string.IsNullOrEmpty(prop.AttachPoint))
				{
					continue;
				}
					
				Transform attachPointTransform = GameUtilities.FindChild(transform, prop.AttachPoint);
				if (attachPointTransform == null)
				{
					Debug.LogError("Failed to find attach point '" + prop.AttachPoint + "' for prop on '" + upgradeData.DebugName + "'.", this);
					continue;
				}
				
				GameObject propObject = ResourceManager.LoadAsset(prop.Prop, AssetBundleHint.Ships, true, RootObjectContainer.ContainerType.LocalScene) as GameObject;
				if (propObject == null)
				{
					Debug.LogError("Failed to load asset '" + prop.Prop + "' for prop on '" + upgradeData.DebugName + "'.", this);
					continue;
				}
				// Resetting the local transform seats the prop exactly on its attach point.
				propObject.transform.parent = attachPointTransform;
				propObject.transform.localPosition = Vector3.zero;
				propObject.transform.localRotation = Quaternion.identity;
				propObject.transform.localScale = Vector3.one;
				
				// Keep a list in case we swap the slot item out.
				List<GameObject> propsInSlot;
				if (!m_attachedProps.TryGetValue(slot, out propsInSlot))
				{
					propsInSlot = new List<GameObject>();
					m_attachedProps[slot] = propsInSlot;
				}
				propsInSlot.Add(propObject);
			}
		
			// Setup materials.
			if (visualData.Materials.Length > 0)
			{
				List<SwappedMaterial> swappedMats;
				// The slot's list is created on first use and handed to the model data; it is the
				// same list ClearVisualData walks to revert this slot.
				if (!m_swappedMaterials.TryGetValue(slot, out swappedMats))
				{
					swappedMats = new List<SwappedMaterial>();
					m_swappedMaterials[slot] = swappedMats;
				}
				
				ModelVisualData.SetCustomMaterialForType(m_model, swappedMats, upgradeData.UpgradeType, visualData.Materials);
			}
			
			// Reapplying tints colors any materials just swapped onto the model.
			ApplyTints();
		}
		
		void ApplyTints()
		{
			if (m_model == null)
			{
				return;
			}
			Renderer[] renderers = m_model.GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in renderers)
			{
				// Only renderers whose submesh override is marked Sails or Hull are tinted. Sails
				// take SailsMajor and SailsMinor, the hull takes Hull, and white is used when
				// there is no configuration.
				ShipModelVisualData.SubMeshSettings subMeshSettings = ModelVisualData.GetSubMeshSettingsOverrideForSubMesh(renderer);
				if (subMeshSettings != null && subMeshSettings.UpgradeType == ShipUpgradeType.Sails)
				{
					foreach (Material material in renderer.materials)
					{
						if (material.HasProperty("_TintColor"))
						{
							material.SetColor("_TintColor", ShipConfig != null ? ShipConfig.GetColor(ShipColorType.SailsMajor) : Color.white);
						}
						if (material.HasProperty("_TintColor2"))
						{
							material.SetColor("_TintColor2", ShipConfig != null ? ShipConfig.GetColor(ShipColorType.SailsMinor) : Color.white);
						}
					}
				}
				else if (subMeshSettings != null && subMeshSettings.UpgradeType == ShipUpgradeType.Hull)
				{
					foreach (Material material in renderer.materials)
					{
						if (material.HasProperty("_TintColor"))
						{
							material.SetColor("_TintColor", ShipConfig != null ? ShipConfig.GetColor(ShipColorType.Hull) : Color.white);
						}
					}
				}
			}
		}

		/// <summary>
		/// Initializes the ship.
		/// </summary>
		public void InitData(ShipGameData shipData)
		{
			// Clearing ShipConfig makes GenerateRoutine fall back to the slot defaults in
			// shipData.
			ShipConfig = null;
			ShipData = shipData;
			m_isBlocking = false;
			m_movementType = ShipMovementType.Sailing;
		}

		/// <summary>
		/// Initializes the ship.
		/// </summary>
		public void InitData(ShipConfiguration shipConfig, bool isBlocking, ShipMovementType movementType)
		{
			ShipConfig = shipConfig;
			ShipData = shipConfig.ShipData;
			m_isBlocking = isBlocking;
			m_movementType = movementType;
			
			// These subscriptions update the built model in place when the configuration changes;
			// OnyxDestroy removes them.
			ShipConfig.OnUpgradeChanged.Subscribe(OnUpgradeChanged);
			ShipConfig.OnColorChanged.Subscribe(OnColorChanged);
		}
		
		void OnUpgradeChanged(ShipUpgradeSlotKey slot)
		{
			// The slot's current item is looked up and reapplied, which first clears the slot's
			// old props and materials.
			ApplyUpgrade(ShipConfig.GetUpgradeInSlot(slot), slot);
		}
		
		void OnColorChanged(ShipColorType colorType, Color color)
		{
			ApplyTints();
		}
		
		public void Generate()
		{
			// Draining the enumerator runs every step in this one call; the yields pause nothing
			// here.
			IEnumerator routine = GenerateRoutine();
			while (routine.MoveNext())
			{}
		}

		/// <summary>
		/// Generates a ship model.  Need this because some behaviors might call Generate before
		/// OnyxAwake has dispatched (eg. if he first schedule behavior that's evaluated happens
		/// to use the map env ship).
		/// </summary>
		public IEnumerator GenerateRoutine()
		{			
			// Without visual data nothing is loaded here, but the movement effect at the end is
			// still attempted.
			if (ModelVisualData != null)
			{
				string modelName = ModelVisualData.GetModel();
				
				// If the model path when from nothing to "something" or "something" to "something else"
				// then trigger the on changed event, since that "shouldn't" happen without a ship light being opened
				if (!modelName.Equals(m_modelName))
				{
					OnShipModelChanged.Trigger();
				}
				
				m_modelName = modelName;
				m_model = ResourceManager.LoadAsset(modelName, AssetBundleHint.Ships, true, RootObjectContainer.ContainerType.LocalScene) as GameObject;
				yield return null;
			}
			
			if(m_model)
			{
				// DontSave keeps the generated model out of saved scenes and assets.
				m_model.hideFlags = HideFlags.DontSave;
				m_model.transform.parent = gameObject.transform;
				m_model.transform.localPosition = Vector3.zero;
				m_model.transform.localRotation = Quaternion.identity;
				m_model.transform.localScale = Vector3.one;
				
				if (LOD == LodType.Token)
				{
					ResourceManager.GetOrAddComponent<UIShipModelListener>(m_model.gameObject);
				}
				// Only a model sitting on the default layer is moved, so models authored on
				// another layer keep it.
				if (m_model.layer == LayerUtility.DefaultLayerIndex)
				{
					LayerUtility.SetLayerRecursiveIfDefault(m_model, LayerMask.NameToLayer("Dynamics"));
				}
				ModelVisualData.SetOverrideMaterialsForMesh(m_model);
				yield return null;
				
				ModelVisualData.SetOverrideTexturesForMaterials(m_model);
				yield return null;
				
				UpdateMeshVisibility();
				
				// Show upgrades.
				if (ShipConfig != null)
				{
					// Each active upgrade goes to the slot the configuration reports for it, one
					// item per step.
					foreach (ShipUpgradeItem upgradeItem in ShipConfig.GetActiveUpgrades())
					{
						ApplyUpgrade(upgradeItem, ShipConfig.GetSlotForUpgrade(upgradeItem));
						yield return null;
					}
				}
				else
				{
					// Just use the defaults.
					foreach (ShipUpgradeSlotDefinition defn in ShipData.Slots)
					{
						// Items go to slot indexes matching their position in the list; empty
						// entries are skipped but still use up their index, so with DefaultItems
						// [empty, X], X lands at index 1.
						for (int i = 0; i < defn.DefaultItems.Count; ++i)
						{
							if (DataObject.IsNullOrEmpty(defn.DefaultItems[i]))
							{
								continue;
							}
							
							ApplyUpgrade(defn.DefaultItems[i], new ShipUpgradeSlotKey(defn.UpgradeType, i));
						}
					}
				}
				
				// Create triumphs.
				if (ShipConfig != null && ShipConfig.IsPlayerShip && LOD == LodType.Full)
				{
					// Joints are numbered from 1, and every path through the loop advances the
					// counter, failures included, so the third triumph always targets
					// Triumph_Jnt_3.
					int i = 1;
					foreach (ShipTriumphGameData triumph in SingletonBehavior<ShipManager>.Instance.Triumphs)
					{
						string jointName = "Triumph_Jnt_" + IntUtils.ToStringInvariant(i);
						Transform jointTransform = GameUtilities.FindChild(transform, jointName);
						if (jointTransform == null)
						{
							Debug.LogError("Ship '" + ShipConfig.ShipData.DebugName + "' needed triumph joint '" + jointName + "' but couldn't find it.", this);
							++i;
							continue;
						}
						
						if (string.IsNullOrEmpty(triumph.Prefab))
						{
							Debug.LogError("Triumph '" + triumph.GetDebugName() + "' has no Prefab.");
							++i;
							continue;
						}
						GameObject triumphModel = ResourceManager.LoadAsset(triumph.Prefab, AssetBundleHint.Ships, true, RootObjectContainer.ContainerType.LocalScene) as GameObject;
						if (triumphModel == null)
						{
							++i;
							continue;
						}
						triumphModel.layer = LayerUtility.DynamicsLayerIndex;
					
						triumphModel.transform.parent = jointTransform;
						triumphModel.transform.localPosition = Vector3.zero;
						triumphModel.transform.localRotation = Quaternion.identity;
						triumphModel.transform.localScale = Vector3.one;
						
						m_attachedTriumphs.Add(triumphModel);
						++i;
					}
					
					// Applies the current display flag to the triumphs just created.
					RefreshTriumphVisibility();
				}	
				
				// Create nameplate.
				if (ShipConfig != null && LOD == LodType.Full && Application.isPlaying)
				{
					// The nameplate is built only in play mode for Full-LOD ships that have a
					// configuration, and it is parented to this object rather than to the model.
					Transform parent = gameObject.transform;
					
					if (!string.IsNullOrEmpty(ShipData.NameplateFBX))
					{
						GameObject namePlate = ResourceManager.LoadAsset(ShipData.NameplateFBX, AssetBundleHint.Ships, true, RootObjectContainer.ContainerType.LocalScene) as GameObject;
						if (namePlate)
						{
							// The name mesh gets its configuration before placement, and its
							// visibility is refreshed once the transform is set.
							ShipNameMesh shipName = ResourceManager.GetOrAddComponent<ShipNameMesh>(namePlate);
							shipName.SetShipConfiguration(ShipConfig, ShipData, ShipConfig.IsPlayerShip);
							
							namePlate.transform.parent = parent;
							namePlate.transform.localPosition = Vector3.zero;
							namePlate.transform.localRotation = Quaternion.identity;
							namePlate.transform.localScale = Vector3.one;
				
							shipName.RefreshNameVisibility();
						}
					}
				}
				
				// Tints run last so they reach every material set up above, on both the
				// configuration and the defaults path.
				ApplyTints();
			}
			else if (ModelVisualData != null)
			{
				//This is a bit of a special case and probably not be, but I'm using it to see bad enemy data.  Although
				//we don't send back that a model isn't loaded, we should be able to display it in the Unity window.
				UIDebug.LogOnScreenWarning("Unable to load ship model '" + ModelVisualData.GetModel() + "'.", this, UIDebug.Department.Design, 10);
			}
			
			// The effect is created whether or not a model loaded.
			CreateMovementEffect();
		}
		
		void OnDisplayTriumphsChanged(bool state)
		{
			RefreshTriumphVisibility();
		}
		
		void RefreshTriumphVisibility()
		{
			// Every triumph follows the one global display flag.
			foreach (GameObject triumph in m_attachedTriumphs)
			{
				triumph.SetActive(SingletonBehavior<ShipManager>.Instance.DisplayTriumphs);
			}
		}
		
		void UpdateMeshVisibility()
		{	
			if (ModelVisualData == null || m_model == null)
			{
				return;
			}
			// Shows or hides parts of the model from the blocking flag and movement type given to
			// InitData.
			ModelVisualData.ToggleMeshVisibility(m_model, m_isBlocking, m_movementType);
		} 
		
		void CreateMovementEffect()
		{
			if (DataObject.IsNullOrEmpty(ShipData))
			{
				return;
			}
			string effectPath;
			if (LOD == LodType.Token)
			{
				effectPath = ShipData.WorldMapMovementEffect;
			}
			else
			{
				// The effects list is indexed by the movement type's enum value, so it needs an
				// entry for each type used; a null entry gives no effect.
				ShipMovementEffect movementEffectData = ShipData.MovementEffects[(int)m_movementType];
				effectPath = (movementEffectData == null ? string.Empty : movementEffectData.VisualEffect);
			}
			if (!string.IsNullOrEmpty(effectPath))
			{
				var movementEffectPrefab = ResourceManager.GetEffectsPrefab(effectPath, ShipData);
				
				// The effect is parented to this object, not to the model.
				m_movementEffect = GameUtilities.LaunchEffect(movementEffectPrefab, 1.0f, gameObject.transform);
				if (LOD == LodType.Token)
				{
					ResourceManager.GetOrAddComponent<UIShipModelListener>(m_movementEffect);
				}
			}
		}
		
		public void ShowMovementEffect(bool state)
		{
			// An effect that is missing is rebuilt when shown, if the data names one; hiding with
			// no effect does nothing.
			if (state && m_movementEffect == null)
			{
				// m_movementEffect were destroyed previously, but now needs to show.  Recreate.
				CreateMovementEffect();
			}
			else if (m_movementEffect != null)
			{
				m_movementEffect.gameObject.SetActive(state);
			}
		}
	}
}
