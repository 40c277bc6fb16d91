/*
 * Keeps one shared window per type T: Instance searches the scene once, then the local-scene root
 * container with inactive children, and awakening windows register themselves; both paths raise
 * OnInstanceFound.
 */
using UnityEngine;
using Game;
using Game.UI;
using Onyx;

namespace Game.UI
{
	public class UISingletonHudWindow<T>: UIHudWindow where T: UISingletonHudWindow<T>
	{
		/// <summary>
		/// Set even when the search fails, so later reads return null without searching until a
		/// window awakes.
		/// </summary>
		static bool s_lookedForInstance = false;
		protected static T s_instance;
		public static T Instance
		{
			get
			{
				if (s_instance == null && s_lookedForInstance == false)
				{
					s_instance = ResourceManager.FindObjectOfType<T>();
					if (!s_instance)
					{
						RootObjectContainer rootObjectContainer = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene);
						if (rootObjectContainer)
							s_instance = rootObjectContainer.GetComponentInChildren(typeof(T), true) as T;
					}

					if (s_instance)
						OnInstanceFound.Trigger(s_instance);
				}

				s_lookedForInstance = true;
				return s_instance;
			}
		}
		public static bool SingletonWindowActive()
		{
			return Instance != null && Instance.WindowActive();
		}
		
		
		protected override void OnyxAwake()
		{			
			base.OnyxAwake();
			MarkAsInstance();
		}
		
		public void MarkAsInstance()
		{
			// The last window to awake replaces any earlier instance.
			s_instance = (T)this;
			
			if (s_instance)
				OnInstanceFound.Trigger(s_instance);
		}
			
		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			
			// Only the registered window clears the slot, so destroying a replaced duplicate keeps
			// the current one.
			if (s_instance == this)
			{	s_instance = null;
				s_lookedForInstance = false;
			}
		}

		public static readonly OnyxEvent<T> OnInstanceFound = new OnyxEvent<T>();
	}
}
