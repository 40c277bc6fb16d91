/*
 * Gives each renderer one stored array of its instance materials, kept in a component on the
 * renderer's own game object and created there on first request. Invalidate drops one renderer's
 * entry without ever adding the component, and CacheComponents prunes entries for destroyed
 * renderers or renderers now on another object.
 */
namespace Onyx
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Caches the instance materials of the renderers on this game object,
	/// so repeated requests return the same material array instead of
	/// creating new material instances each time.
	/// </summary>
	public class MaterialCache : OnyxBehavior
	{
		public override void CacheComponents()
		{
			base.CacheComponents();

			// Keys are copied into the shared static list first, because removing from the
			// dictionary while enumerating its keys would throw.
			s_renderers.AddRange(m_instanceMaterials.Keys);
			foreach (Renderer key in s_renderers)
			{
				if (key == null || key.gameObject != this.gameObject)
				{
					m_instanceMaterials.Remove(key);
				}
			}
			// Emptied so the next call starts from an empty list.
			s_renderers.Clear();
		}

		public static Material[] GetMaterials(Renderer renderer)
		{
			MaterialCache cache = Game.ResourceManager.GetOrAddComponent<MaterialCache>(renderer.gameObject);
			return cache.GetMaterialsHelper(renderer);
		}

		public Material[] GetMaterialsHelper(Renderer renderer)
		{
			Material[] materials;
			if (!m_instanceMaterials.TryGetValue(renderer, out materials))
			{
				// Reading materials creates instance copies; storing them makes later calls return
				// that same array.
				materials = renderer.materials;
				m_instanceMaterials.Add(renderer, materials);
			}
			return materials;
		}

		public static void Invalidate(Renderer renderer)
		{
			if (renderer == null)
			{
				throw new ArgumentNullOrEmptyException("renderer");
			}
			MaterialCache cache = ComponentUtils.GetComponentUnlikely<MaterialCache>(renderer);
			if (cache != null)
			{
				cache.InvalidateHelper(renderer);
			}
		}

		public void InvalidateHelper(Renderer renderer)
		{
			m_instanceMaterials.Remove(renderer);
		}

		private Dictionary<Renderer, Material[]> m_instanceMaterials = new Dictionary<Renderer, Material[]>();
		private static List<Renderer> s_renderers = new List<Renderer>();
	}
}
