/*
 * A random seed that stays the same for an object from run to run: made from its position
 * (rounded to centimetres), so loot and other random picks of a placed object repeat.
 */
using UnityEngine;

namespace Game
{
	public static class TransformUtils
	{
		public static int GetGenericRandomSeed(this Transform transform)
		{
			Vector3 p = transform.position;
			unchecked
			{
				return (Mathf.RoundToInt(p.x * 100f) * 73856093) ^ (Mathf.RoundToInt(p.y * 100f) * 19349663) ^ (Mathf.RoundToInt(p.z * 100f) * 83492791);
			}
		}
	}
}
