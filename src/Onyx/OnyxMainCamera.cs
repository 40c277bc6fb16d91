using UnityEngine;

namespace Onyx 
{
	/// <summary>
	/// Keep track of the main camera so we don't have to use Camera.main which has some serious performance concerns.
	/// </summary>
	public class OnyxMainCamera : SingletonBehavior<OnyxMainCamera>
	{
		#region Public accessors
		private static Camera m_mainCamera;
		public static Camera MainCamera 
		{
			get
			{
				if(m_mainCamera)
					return m_mainCamera;
				
				if(SingletonBehavior<OnyxMainCamera>.Instance != null)
					m_mainCamera = SingletonBehavior<OnyxMainCamera>.Instance.GetComponent<Camera>();
				
				return m_mainCamera;
			}
		}
        #endregion


        protected override void OnyxAwake()
        {
            m_mainCamera = null;
            base.OnyxAwake();
        }

        protected override void OnyxEnable( )
		{
            m_mainCamera = null;
            base.OnyxEnable();
		}

        protected override void OnyxDisable() 
		{
            m_mainCamera = null;
            base.OnyxDisable();
		}
    }
}
