/*
 * A pool of reusable objects: Allocate hands out a free one (making a new one when none is left)
 * and Free takes it back. The caller resets an object before freeing it.
 */
using System.Collections.Generic;

namespace Onyx
{
	public class ObjectPool<T> : IMemoryPool where T : class, new()
	{
		private Stack<T> m_free;

		public ObjectPool(int capacity)
		{
			m_free = new Stack<T>(capacity);
			for (int i = 0; i < capacity; ++i)
			{
				m_free.Push(new T());
			}
		}

		public T Allocate()
		{
			return m_free.Count > 0 ? m_free.Pop() : new T();
		}

		public void Free(T obj)
		{
			if (obj != null)
			{
				m_free.Push(obj);
			}
		}

		object IMemoryPool.AllocateObject()
		{
			return Allocate();
		}

		void IMemoryPool.FreeObject(object obj)
		{
			Free(obj as T);
		}
	}
}
