/*
 * Spawns effects by name, either from an animation event, which passes its string parameter, or
 * from direct calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
	public class VFXSpawner : MonoBehaviour
	{
		[Serializable]
		public class VFX
		{
			public string name;
			public GameObject visualEffect;
			public GameObject attachPoint;
			public bool attach;
		}
		
		public List<VFX> VFXList = new List<VFX>();
		
		public void AnimEventVFX(AnimationEvent animEvent)
		{
			SpawnVFX(animEvent.stringParameter);
		}

		public void SpawnVFX(string name)
		{
			// Every entry whose name matches, ignoring case, is launched, so duplicate names spawn
			// several effects, and no match spawns nothing.
			for(int i = 0; i < VFXList.Count; i++)
			{
				if(VFXList[i].name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					// An entry without an attach point spawns at this object.
					GameObject pointObject = (VFXList[i].attachPoint != null) ? VFXList[i].attachPoint : gameObject;
					
					// Attached entries pass the transform itself; the others pass only its current
					// world position.
					if(VFXList[i].attach)
					{
						GameUtilities.LaunchEffect(VFXList[i].visualEffect, 1.0f, pointObject.transform, null, false);
					}
					else
					{
						GameUtilities.LaunchEffect(VFXList[i].visualEffect, 1.0f, pointObject.transform.position, null, false);
					}
				}
			}
		}
	}
}
