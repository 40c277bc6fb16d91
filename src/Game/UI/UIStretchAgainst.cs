/*
 * Three layout components drive a required UIStretch from other objects whenever Reposition runs.
 * UIStretchAgainst starts from a fixed pixel adjustment, subtracts the scaled sizes of listed
 * neighbours on the chosen axes, and writes the total to the stretch's pixelAdjustment.
 * UIStretchRelSize copies a source object's local scale into relativeSize, and
 * UIStretchRelativeUndoScale sets relativeSize to the inverse of a target's scale. On enable each
 * registers a size dependency with its stretch, and UIStretchAgainst also registers every
 * neighbour against itself, so changes in those objects lead back to Reposition. Disable removes
 * the same links.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.UI {

  [ClassTooltip("Changes the Pixel Adjustment of the attached UIStretch to take away the dimensions of the listed Against Containers.")]
  [RequireComponent(typeof(UIStretch))]
  public class UIStretchAgainst : UILayoutComponent {
    /// <summary>
    /// Neighbours whose sizes are subtracted; FindContainerComponents sorts each one into the
    /// container list or the widget list below.
    /// </summary>
    [SerializeField]
    private GameObject[] m_againstContainers;

    /// <summary>
    /// Starting value before any neighbour is subtracted, so it acts as a fixed offset on top of
    /// the neighbours' sizes.
    /// </summary>
    [SerializeField]
    private Vector2 m_pixelAdjustment = Vector2.zero;

    /// <summary>
    /// Besides choosing which axes are reduced, these two flags also set the stretch style in
    /// OnyxValidate.
    /// </summary>
    [SerializeField]
    private bool m_width = false;
    [SerializeField]
    private bool m_height = false;
    private List<IUIContainer> m_againstContainerComponents = new List<IUIContainer>();
    private List<IUIWidget> m_againstWidgetComponents = new List<IUIWidget>();

    private UIStretch m_stretch;


    protected override void OnyxValidate() {
      base.OnyxValidate();

      bool linked = isActiveAndEnabled;
      if(linked) {
        LinkNeighbours(false);
      }
      FindContainerComponents();
      if(linked) {
        LinkNeighbours(true);
      }

      if(m_stretch == null) {
        m_stretch = GetComponent<UIStretch>();
      }

      // The style is rewritten only when it is one of these four values, so any other style chosen
      // on the stretch is kept as it is.
      if(m_stretch.style == UIStretch.Style.Both || 
        m_stretch.style == UIStretch.Style.Horizontal || 
        m_stretch.style == UIStretch.Style.Vertical || 
        m_stretch.style == UIStretch.Style.None) {

        if(m_width && m_height) {
          m_stretch.style = UIStretch.Style.Both;
        } else if(m_width) {
          m_stretch.style = UIStretch.Style.Horizontal;
        } else if(m_height) {
          m_stretch.style = UIStretch.Style.Vertical;
        } else {
          // With neither flag set the style becomes None, and Reposition then subtracts nothing
          // from either axis.
          m_stretch.style = UIStretch.Style.None;
        }
      }

      SetDirty(0, DependencyTypeFlags.Size, refreshLayout:true);
    }

    protected override void OnyxEnable() {
      if(m_stretch == null) {
        m_stretch = GetComponent<UIStretch>();
      }

      if(m_stretch != null) {
        IUILayoutExtender.RegisterDependent(this, m_stretch, DependencyType.Size);
      }

      // The lists must be rebuilt before registering so that neighbours added in the inspector are
      // linked too.
      FindContainerComponents();
      LinkNeighbours(true);
      
      base.OnyxEnable();
    }

    protected override void OnyxDisable() {
      if(m_stretch == null) {
        m_stretch = GetComponent<UIStretch>();
      }

      if(m_stretch != null) {
        IUILayoutExtender.UnregisterDependent(this, m_stretch, DependencyTypeFlags.Size);
      }

      // Unregisters whatever the last FindContainerComponents call collected, which OnyxEnable or
      // OnyxValidate registered.
      LinkNeighbours(false);

      base.OnyxDisable();
    }


    private void LinkNeighbours(bool register) {
      foreach(IUIContainer otherContainer in m_againstContainerComponents) {
        if(otherContainer != null) {
          if(register) {
            IUILayoutExtender.RegisterDependent(otherContainer, this, DependencyType.Size);
          } else {
            IUILayoutExtender.UnregisterDependent(otherContainer, this, DependencyTypeFlags.Size);
          }
        }
      }

      foreach(IUIWidget otherWidget in m_againstWidgetComponents) {
        if(otherWidget != null) {
          if(register) {
            IUILayoutExtender.RegisterDependent(otherWidget, this, DependencyType.Size);
          } else {
            IUILayoutExtender.UnregisterDependent(otherWidget, this, DependencyTypeFlags.Size);
          }
        }
      }
    }

    private void FindContainerComponents() {
      // A null array leaves the lists from the previous call in place rather than emptying them.
      if(m_againstContainers != null) {
        m_againstContainerComponents.Clear();
        m_againstWidgetComponents.Clear();
        foreach(GameObject againstContainer in m_againstContainers) {
          IUIContainer containerComponent = ComponentUtils.GetComponent<IUIContainer>(againstContainer);
          IUIWidget widgetComponent = ComponentUtils.GetComponent<IUIWidget>(againstContainer); 
          // An object that offers both interfaces is counted only once, as a container, so its
          // size is never subtracted twice.
          if(containerComponent != null) {
            m_againstContainerComponents.Add(containerComponent);
          } else if(widgetComponent != null) {
            m_againstWidgetComponents.Add(widgetComponent);
          }
        }
      }
    }

    public override void Reposition() {
      if(m_stretch == null) {
        m_stretch = GetComponent<UIStretch>();
      }

      // For example, with (10, 0) here, only the width flag set, a container 100 wide at scale 0.5
      // and a widget 20 wide at scale 1, x becomes 10 − 50 − 20 = −60.
      Vector2 adjustment = m_pixelAdjustment;
      foreach(IUIContainer againstContainer in m_againstContainerComponents) {
        if(againstContainer != null) {
          Bounds localBounds = againstContainer.GetBounds();
          if(m_width) {
            adjustment.x -= (localBounds.size.x * againstContainer.transform.localScale.x);
          }
          if(m_height) {
            adjustment.y -= (localBounds.size.y * againstContainer.transform.localScale.y);
          }
        }
      }

      foreach(IUIWidget againstWidget in m_againstWidgetComponents) {
        if(againstWidget != null) {
          Vector2 size = againstWidget.GetRelativeSize();
          if(m_width) {
            adjustment.x -= size.x * againstWidget.transform.localScale.x;
          }
          if(m_height) {
            adjustment.y -= size.y * againstWidget.transform.localScale.y;
          }
        }
      }
      m_stretch.pixelAdjustment = adjustment;
    }
  }

  [RequireComponent(typeof(UIStretch))]
  public class UIStretchRelSize : UILayoutComponent {
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the field's previous name.
    /// </summary>
    [SerializeField, FormerlySerializedAs("Stretch")]
    public UIStretch m_stretch;

    public GameObject Source;

    protected override void OnyxAwake() {
      base.OnyxAwake();
      if(m_stretch == null){
        m_stretch = GetComponent<UIStretch>();
      }
    }

    protected override void OnyxEnable() {
      IUILayoutExtender.RegisterDependent(this, m_stretch, DependencyType.Size);
      base.OnyxEnable();
    }

    protected override void OnyxDisable() {
      IUILayoutExtender.UnregisterDependent(this, m_stretch, DependencyType.Size);
      base.OnyxDisable();
    }

    public override void Reposition() {
      if(Source != null) {
        // Only x and y of the scale reach relativeSize; while Source is null the last value stays.
        m_stretch.relativeSize = Source.transform.localScale;
      }
    }
  }

  [RequireComponent(typeof(UIStretch))]
  public class UIStretchRelativeUndoScale : UILayoutComponent {
    public Transform Target;

    private UIStretch m_stretch;

    public bool X = true;
    public bool Y = true;


    protected override void OnyxAwake() {
      base.OnyxAwake();
      m_stretch = GetComponent<UIStretch>();
    }

    protected override void OnyxEnable() {
      IUILayoutExtender.RegisterDependent(this, m_stretch, DependencyType.Size);
      base.OnyxEnable();
    }

    protected override void OnyxDisable() {
      IUILayoutExtender.UnregisterDependent(this, m_stretch, DependencyType.Size);
      base.OnyxDisable();
    }

    public override void Reposition() {
      // A target scale of (2, 0.5) gives (0.5, 2), cancelling the parent's scale; a disabled axis
      // is left at 1.
      m_stretch.relativeSize = new Vector2(X ? 1 / Target.transform.localScale.x : 1, 
                                                Y ? 1 / Target.transform.localScale.y : 1);
    }
  }
}
