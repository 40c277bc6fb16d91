/*
 * Base for layouts that size or place themselves from a container. It resolves a container object
 * to a widget, a panel or a generic container, then registers itself as a dependent of that
 * container under the subclass's DependencyType. When no container resolves, it registers with a
 * size listener on the UI camera instead. Changing the container or the camera unregisters before
 * registering, so the old source stops dirtying this layout. Validate and Awake both repair the
 * container reference, and enable and disable pair registration with unregistration.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[ExecuteInEditMode]
	abstract public class UIContainerLayout : UILayoutComponent
	{
        /// <summary>
        /// Serialized container object, kept in step with layoutContainer by the LayoutContainer
        /// setter.
        /// </summary>
        [SerializeField]
        private GameObject container;

		//Only the generic IUILayoutComponent interface is used to talk to the container,
		//  so widgets, panels and generic containers are all handled the same way.
		private IUILayoutComponent layoutContainer;
        
        /// <summary>
        /// Used only when no container resolves; RegisterDependent then attaches to a
        /// UICameraSizeLayoutListener on this camera's object.
        /// </summary>
        public Camera uiCamera;
        
        /// <summary>
        /// These flags are passed when registering and unregistering with the container, and they
        /// mark this layout dirty when the container changes.
        /// </summary>
        protected abstract DependencyTypeFlags DependencyType { get; }
        
		//Three ways to set:
		//	1. Game object must have one of the three container imps attached
		//	2. Explicitly call one of the three containers' setters
		//	3. Or this can be set via the inspector
		public GameObject ContainerObject
		{
			get { return container; }
			set
			{
				// Detach from the current source before layoutContainer is cleared, since
				// UnregisterDependent finds the source through it.
				UnregisterDependent();
                layoutContainer = null;
                // Lookup order is widget, then panel, then any IUIContainer; the first match goes
                // through LayoutContainer, which stores the object, registers and marks dirty.
                UIWidget widgetContainer = value.GetComponentUnlikely<UIWidget>();
                if (widgetContainer) 
                {
                    LayoutContainer = widgetContainer;
                    return;
                }
                UIPanel panelContainer = value.GetComponentUnlikely<UIPanel>();
                if (panelContainer) 
                {
                    LayoutContainer = panelContainer;
                    return;
                }
                IUIContainer genericContainer = value.GetComponentUnlikely<IUIContainer>();
                if (genericContainer != null) 
                {
                    LayoutContainer = genericContainer;
                    return;
                }

                // No container component was found, so the object is kept but RegisterDependent
                // falls through to the camera listener.
                container = value;
                layoutContainer = null;
                RegisterDependent();
			}
		}
		
		public IUILayoutComponent LayoutContainer
		{
			get { return layoutContainer; }
			set 
			{
				// Setting the same container does nothing, so no re-registration or dirtying
				// happens.
				if (value == layoutContainer) 
				{
					return;
				}
				
				UnregisterDependent();
				layoutContainer = value; 
				container = (value as Component).GetGameObject();
				
				RegisterDependent();
				// Dirty at depth 0 for this layout's own dependency type, so it repositions
				// against the new container.
				IUILayoutExtender.SetDirty(this, 0, this.DependencyType);
			}
		}
		
		public UIWidget WidgetContainer
		{
			get { return layoutContainer as UIWidget; }
			set { LayoutContainer = value; }
		}
		
		public UIPanel PanelContainer
		{
			get { return layoutContainer as UIPanel; }
			set { LayoutContainer = value; }
		}
		
		public IUIContainer GenericContainer
		{
			get { return layoutContainer as IUIContainer; }
			set { LayoutContainer = value; }
		}

        /// <summary>
        /// Runs the same repair as OnyxAwake: fill the container from any typed reference, find a
        /// camera for this object's layer, then re-resolve if needed.
        /// </summary>
        protected override void OnyxValidate()
        {
            BackwardsCompatibilityFindContainer();
            if (uiCamera == null)
            {
                uiCamera = NGUITools.FindCameraForLayer(this.gameObject.layer);
            }

            // Re-resolve through ContainerObject when the cached interface is missing or belongs
            // to a different object than the serialized field.
            if (layoutContainer == null || (layoutContainer.gameObject != container))
            {
                ContainerObject = container;
            }

            base.OnyxValidate();
        }

        protected override void OnyxAwake()
        {
            BackwardsCompatibilityFindContainer();
            if (uiCamera == null)
            {
                uiCamera = NGUITools.FindCameraForLayer(this.gameObject.layer);
            }

            if (layoutContainer == null || (layoutContainer.gameObject != container))
            {
                ContainerObject = container;
            }

            base.OnyxAwake();
        }

        /// <summary>
        /// Only fills container when it is empty, taking the panel reference first and then the
        /// widget.
        /// </summary>
        private void BackwardsCompatibilityFindContainer() 
        {
			if (!container) 
			{
				if (PanelContainer) 
				{
					container = PanelContainer.gameObject;
				}
				else if (WidgetContainer) 
				{
					container = WidgetContainer.gameObject;
				}
			}
		}
		
		protected override void OnyxEnable()
		{
			//Register as a dependent of the container
			RegisterDependent();
			IUILayoutExtender.SetDirty(this, 0, UILayoutData.DependencyAll);
			
			base.OnyxEnable();
		}
		
		protected override void OnyxDisable()
		{
			UnregisterDependent();
			base.OnyxDisable();
		}

		public void UpdateCameraReference(Camera newCamera) 
		{
			UnregisterDependent();
			uiCamera = newCamera;
			RegisterDependent();
		}

		public void RegisterDependent()
		{
			// Registers with exactly one source, in priority order panel, widget, generic
			// container, then camera listener; if none exists, nothing is registered.
			if (PanelContainer)
			{
				IUILayoutExtender.RegisterDependent(PanelContainer, this, DependencyType);
			}
			else if (WidgetContainer)
			{
				IUILayoutExtender.RegisterDependent(WidgetContainer, this, DependencyType);
			}
			else if ( GenericContainer.IsNotNullGeneric() )
			{
				IUILayoutExtender.RegisterDependent(GenericContainer, this, DependencyType);
			}
            else if ( uiCamera != null) 
            {
                //No container found, so follow the size of the UI camera instead
				IUILayoutExtender.RegisterDependent( ResourceManager.GetOrAddComponent<UICameraSizeLayoutListener>(uiCamera.gameObject), this, DependencyType);
            }
		}
		
		/// <summary>
		/// Unlike registration, every possible source is checked, so a registration is removed
		/// whichever kind it was.
		/// </summary>
		public void UnregisterDependent()
		{
			if (PanelContainer)
			{
				IUILayoutExtender.UnregisterDependent(PanelContainer, this, DependencyType);
			}
			if (WidgetContainer)
			{
				IUILayoutExtender.UnregisterDependent(WidgetContainer, this, DependencyType);
			}
			if ( GenericContainer.IsNotNullGeneric() )
			{
				IUILayoutExtender.UnregisterDependent(GenericContainer, this, DependencyType);
			}

            // The camera listener is only looked up here, so unregistering never adds a component.
            UICameraSizeLayoutListener uicCamLayoutListener = ComponentUtils.GetComponent<UICameraSizeLayoutListener>(uiCamera);
            if (uicCamLayoutListener != null)
            {
                IUILayoutExtender.UnregisterDependent( uicCamLayoutListener, this, DependencyType);
            }
		}
	}
}
