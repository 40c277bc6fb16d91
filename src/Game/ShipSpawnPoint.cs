/*
 * Describes one ship placement in a scene: where the ship goes, which ship it is, how it anchors
 * and whether it blocks visuals. The ship comes from the active player ship, the current random
 * encounter, or a fixed override reference, depending on SpawnType. SpawnShipRoutine loads the
 * ship prefab, places it so that an optional anchor child lands on the spawn point, and optionally
 * drives the ship's visual generation. A spawned flag keeps later calls from spawning again until
 * Reset is called.
 */
using Game.GameData;
using Onyx;
using System.Collections;
using UnityEngine;

namespace Game
{
    [System.Serializable]
	public class ShipSpawnPoint 
	{
		public Transform			SpawnPoint;
		public Transform			SpawnParentOverride;
		public ShipSpawnType		SpawnType;
		public ShipGameDataReference OverrideSpawn;
		[Tooltip("If the ship spawning at this point would block visuals, it can be tagged as blocking and "
		+ "will automatically hide any meshes tagged to hide when blocking.")]
		public bool					IsBlocking;
		public ShipSpawnAnchorType	AnchorType;
		public ShipMovementType		SailingType;
		public GameObject			SpawnedShip;
		
		private bool				m_spawned	= false;

		/// <summary>
		/// Returns only the data, with no configuration, for callers that need to know the ship
		/// before spawning it; an unhandled SpawnType throws.
		/// </summary>
		public ShipGameData GetShipDataToSpawn()
		{
			switch (SpawnType)
			{
				case ShipSpawnType.Player:
					return ShipManager.Instance.ActiveShipType;

				case ShipSpawnType.Encounter:
					return RandomEncounterManager.Instance.GetEncounterShip();

				case ShipSpawnType.Override:
				case ShipSpawnType.Always:
					return OverrideSpawn.Data;

				default:
					throw new System.NotImplementedException();
			}
		}

		public ShipConfiguration GetShipToSpawn()
		{
			switch( SpawnType )
			{
				case ShipSpawnType.Player:
					return ShipManager.Instance.GetActivePlayerShip();

				case ShipSpawnType.Encounter:
				{
					ShipGameData encounterShipData = RandomEncounterManager.Instance.GetEncounterShip();
					if ( !encounterShipData.IsNullOrEmpty() )
					{
						// Encounter ships get a fresh configuration built from their data, unlike
						// the player case, which returns the existing active configuration.
						return new ShipConfiguration( encounterShipData, null );
					}
					UIDebug.LogOnScreenWarning("Random encounter '" + RandomEncounterManager.Instance.ActiveEncounter.DebugName + "' does not have a ship to spawn.", UIDebug.Department.Design, 10.0f);
					return null;
				}
				case ShipSpawnType.Override:
				case ShipSpawnType.Always:
					return new ShipConfiguration( OverrideSpawn.Data, null );

				default:
					throw new System.NotImplementedException();
			}
		}

		#region Spawn Functions
		public void Reset()
		{
			m_spawned = false;
		}

		/// <summary>
		/// Drives the routine to completion in a single call and discards its yields, so visual
		/// generation finishes before the ship is returned.
		/// </summary>
		public GameObject SpawnShip(bool generateVisuals = true)
		{
			IEnumerator enumerator = SpawnShipRoutine(generateVisuals);
			while (enumerator.MoveNext()) 
			{
			}
			return SpawnedShip;
		}

		public IEnumerator SpawnShipRoutine(bool generateVisuals = true)
		{
			// The flag is set only after a prefab loads successfully, so a point whose spawn
			// failed is tried again on the next call.
			if( m_spawned )
			{
				yield break;
			}

			ShipConfiguration spawnShipConfig = GetShipToSpawn();

			if( spawnShipConfig != null && !string.IsNullOrEmpty( spawnShipConfig.ShipData.ShipPrefab ) )
			{
				SpawnedShip	= ResourceManager.LoadAsset( spawnShipConfig.ShipData.ShipPrefab, AssetBundleHint.Ships ) as GameObject;

				if( SpawnedShip != null )
				{
					m_spawned	= true;

					// Rotation is applied before the anchor offset is measured, so the offset
					// reflects the ship's final orientation.
					SpawnedShip.transform.rotation = SpawnPoint.rotation;

					Vector3 offset = Vector3.zero;
					if (AnchorType != ShipSpawnAnchorType.None)
					{
						ShipSpawnAnchor[] anchors = SpawnedShip.GetComponentsInChildren<ShipSpawnAnchor>();
						
						for (int i = 0; i < anchors.Length; i++)
						{
							if (anchors[i].AnchorType == AnchorType)
							{
								// Example: with the ship at (0,0,0) and its matching anchor at
								// (0,0,5), the offset is (0,0,-5). A spawn point at (10,0,0) then
								// places the ship at (10,0,-5), which puts the anchor on the spawn
								// point. The first matching anchor wins, and with no match the
								// offset stays zero.
								offset = SpawnedShip.transform.position - anchors[i].transform.position;
								break;
							}
						}
					}
					SpawnedShip.transform.position = SpawnPoint.transform.position + offset;

					// set override parent if necessary
					if (SpawnParentOverride != null)
					{
						MatchTransform matchTransform = SpawnedShip.GetComponent<MatchTransform>();
						if (matchTransform == null)
						{
							matchTransform = SpawnedShip.AddComponent<MatchTransform>();
						}
						matchTransform.DesiredTransform = SpawnParentOverride;
						// The same anchor offset is passed on so that following the override
						// transform keeps the anchor aligned.
						matchTransform.SetOffset(offset);
					}

					ShipAppearance ship = SpawnedShip.GetComponent<ShipAppearance>();
					if( ship != null )
					{
						if (generateVisuals)
						{
							// InitData must run before GenerateRoutine, and each yield of the
							// generation is forwarded to whoever drives this routine.
							ship.InitData( spawnShipConfig, IsBlocking, SailingType );
							IEnumerator generateRoutine = ship.GenerateRoutine();
							while( generateRoutine.MoveNext() )
							{
								yield return generateRoutine.Current;
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
