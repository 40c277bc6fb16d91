using System;
using System.Collections.Generic;
using UnityEngine;

using Game;

namespace Onyx
{
	/// <summary>
	/// A game object pool useful for things like spawning explosions at runtime. Takes in template
	///	prefabs and a capacity on init. If it cannot satisfy an allocation, will allocate double
	///	the amount, and log a warning.
	/// </summary>
	public class GameObjectPool : IMemoryPool
	{
		private Transform m_parentTransform;
		private GameObject m_template;
		private List<GameObject> m_pool;
		private int m_allocatedObjectCount;
		private int m_highWaterMark;

		public void Initialize(int capacity, Transform parentTransform, GameObject template)
		{
			m_template = template;
			m_parentTransform = parentTransform;
			FillPool(capacity);
		}

		private void FillPool(int capacity)
		{
			if (m_pool == null)
			{
				m_pool = new List<GameObject>(capacity);
			}

			if (m_template == null)
			{
				return;
			}

			for (int i = 0; i < capacity; ++i)
			{
				// Use ResourceManager's method to handle instantiation. This allows the instantiated
				// object to be destroyed when scenes other than the local scene are unloaded.
				GameObject localTemplate = Game.ResourceManager.InstantiateObject<GameObject>(
					m_template, Vector3.zero, Quaternion.identity,
					RootObjectContainer.ContainerType.LocalScene);
				localTemplate.transform.SetParent(m_parentTransform, true);
				localTemplate.SetActive(false);
				m_pool.Add(localTemplate);
			}
		}

		/// <summary>
		/// This method is for IMemoryPool.
		/// 
		/// Note: This DOES NOT RESET ANYTHING ELSE in the pooled object. The user needs to reset
		///	position, rotation, or other state themselves.
		/// </summary>
		public object AllocateObject()
		{
			return Allocate(Vector3.zero, Quaternion.identity);
		}

		public GameObject Allocate(Vector3 position, Quaternion rotation)
		{
			if (m_template == null)
			{
				Debug.LogWarning("No template provided for GameObject pool");
				return null;
			}

			m_allocatedObjectCount++;
			if (m_allocatedObjectCount > m_highWaterMark)
			{
				m_highWaterMark = m_allocatedObjectCount;
			}

			if (m_pool.Count == 0)
			{
				Debug.LogWarning("Game Object pool for template " + m_template.name + " wasn't " +
				               "given a large enough capacity, doubling allocations.");
				FillPool(m_allocatedObjectCount);
			}

			GameObject result = m_pool[m_pool.Count - 1];
			m_pool.RemoveAt(m_pool.Count - 1);

			result.transform.position = position;
			result.transform.rotation = rotation;
			result.SetActive(true);

			return result;
		}

		/// <summary>
		/// This method is for IMemoryPool.
		/// </summary>
		public void FreeObject(object obj)
		{
			Free(obj as GameObject);
		}

		public void Free(GameObject obj)
		{
			if (obj != null)
			{
				obj.SetActive(false);
				m_allocatedObjectCount--;
				m_pool.Add(obj);
			}
		}

		public int TotalAllocatedObjects
		{
			get { return m_allocatedObjectCount; }
		}
	}
}
