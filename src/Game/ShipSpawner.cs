/*
 * Spawns every ship listed on this object before the object activates. Before spawning, it builds
 * a tag by concatenating a native-assets suffix for each spawn point that has a transform and ship
 * data. On sea maps it loads an additive scene named from the current scene and that tag, waits
 * one frame, and then spawns the points in list order. Each spawned ship is parented under the
 * spawner, and the additive scene is unloaded when the spawner is destroyed.
 */
using System.Collections.Generic;
using System.Collections;
using Onyx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
	public class ShipSpawner : OnyxBehavior
	{
		public List<ShipSpawnPoint> ShipSpawns = new List<ShipSpawnPoint>();
		private string m_nativeAssetsSceneName = string.Empty;

		protected override IEnumerator PreactivateRoutine()
		{
			string navTag = string.Empty;
			for ( int i = 0; i < ShipSpawns.Count; ++i)
			{
				if (ShipSpawns[i].SpawnPoint == null)
				{
					// Points without a transform add nothing to the tag.
					continue;
				}

				GameData.ShipGameData data = ShipSpawns[i].GetShipDataToSpawn();
				if (!data.IsNullOrEmpty())
				{
					navTag += SceneUtility.GetShipNativeAssetsAppend(ShipSpawns[i].SpawnPoint.gameObject, data);
				}
			}
			
			Scene scene = gameObject.scene;
			GameData.MapGameData objectMap = WorldMap.GetMapDataBySceneName(scene.name);
			if (objectMap.IsSeaMap)
			{
				// The name is stored so that OnyxDestroy unloads exactly the scene loaded here; it
				// stays empty on non-sea maps, so nothing is unloaded there.
				m_nativeAssetsSceneName = SceneUtility.GetNativeAssetsSceneName(scene.name, navTag);
				SceneManager.LoadScene(m_nativeAssetsSceneName, LoadSceneMode.Additive);
				// Waits one frame after the additive load before the ships are spawned.
				yield return null;
			}

			IEnumerator routine = SpawnShipsRoutine();
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}
		}

		protected override void OnyxDestroy()
		{
			if ( !string.IsNullOrEmpty(m_nativeAssetsSceneName) )
			{
				SceneManager.UnloadSceneAsync(m_nativeAssetsSceneName);
			}
			base.OnyxDestroy();
		}

		#region Spawn Functions
		public IEnumerator SpawnShipsRoutine()
		{
			for (int i = 0; i < ShipSpawns.Count; ++i)
			{
				IEnumerator spawnEnumerator = ShipSpawns[i].SpawnShipRoutine();
				while (spawnEnumerator.MoveNext())
				{
					yield return spawnEnumerator.Current;
				}
				
				// A point that fails to spawn, or was already spawned, keeps whatever SpawnedShip
				// it held; only a non-null ship is parented here.
				if( ShipSpawns[i].SpawnedShip )
				{
					ShipSpawns[i].SpawnedShip.transform.parent = gameObject.transform;
				}
			}
		}
		#endregion
	}
}
