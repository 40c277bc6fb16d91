/*
 * Keeps one off-screen pointer per followed object, in the style asked for (party member, world
 * map player, ship): AddPointer starts following it, RemovePointer stops.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Keeps at most one pointer per target object, stored in a dictionary. AddPointer reuses the
	/// target's pointer, or creates one under the manager when none is stored or the stored one was
	/// destroyed, then sets its style and visuals. RemovePointer drops the entry and destroys the
	/// pointer's object. Both static calls do nothing without a manager instance or a target.
	/// </summary>
	public class UIOffscreenObjectManager : SingletonBehavior<UIOffscreenObjectManager>
	{
		public enum Style
		{
			Default,
			WorldMapPlayer,
			WorldMapShip
		}

		[Tooltip("One pointer prefab per Style, in the enum's order.")]
		public UIOffscreenObjectPointer[] PointerPrefabs = new UIOffscreenObjectPointer[0];

		private readonly Dictionary<GameObject, UIOffscreenObjectPointer> m_pointers = new Dictionary<GameObject, UIOffscreenObjectPointer>();

		public static UIOffscreenObjectPointer AddPointer(Style style, GameObject target, GameObject visualsFrom = null)
		{
			UIOffscreenObjectManager manager = Instance;
			if (manager == null || target == null)
				return null;
			UIOffscreenObjectPointer pointer;
			if (!manager.m_pointers.TryGetValue(target, out pointer) || pointer == null)
			{
				int i = (int)style;
				// A style past the array's end gets a bare pointer on a new GameObject instead of
				// a clone. For example, WorldMapShip (2) with only two prefabs does this.
				UIOffscreenObjectPointer prefab = i < manager.PointerPrefabs.Length ? manager.PointerPrefabs[i] : null;
				pointer = prefab ? Instantiate(prefab, manager.transform) : new GameObject("OffscreenPointer").AddComponent<UIOffscreenObjectPointer>();
				pointer.transform.SetParent(manager.transform, false);
				manager.m_pointers[target] = pointer;
			}
			pointer.Set(style, target, visualsFrom);
			return pointer;
		}

		public static void RemovePointer(GameObject target)
		{
			UIOffscreenObjectManager manager = Instance;
			UIOffscreenObjectPointer pointer;
			if (manager == null || target == null || !manager.m_pointers.TryGetValue(target, out pointer))
				return;
			manager.m_pointers.Remove(target);
			if (pointer)
				Destroy(pointer.gameObject);
		}
	}
}
