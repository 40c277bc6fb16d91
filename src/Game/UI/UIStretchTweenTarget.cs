/*
 * Sets the start or end value of a position or scale tween on the same object from the size of its
 * container, and can restart the tween. Reposition reads the container's bounds, multiplies width
 * and height by Ratio, adds Padding, and writes the result to whichever tweens are present. It
 * reports no outgoing dependency, so no other component is marked dirty through it. The tween
 * references are fetched on awake and fetched again on validate, so editor changes are picked up.
 */
using UnityEngine;

namespace Game.UI {

  [ExecuteInEditMode]
	public class UIStretchTweenTarget : UIContainerLayout {
    public enum Target {
      From,
      To
    }

    public Target TargetProperty;
    public bool DisableX;
    public bool DisableY;

    public bool PlayAutomatically;

    private TweenPosition m_tweenPosition;
    private TweenScale m_tweenScale;

    public Vector3 Ratio = Vector3.one;

    public Vector3 Padding = Vector3.zero;

    protected override DependencyTypeFlags DependencyType {
      get { return UILayoutData.DependencySizeAndPosition; }
    }

    public override DependencyTypeFlags GetOutgoingFlags(DependencyTypeFlags incomingTypes) {
      return DependencyTypeFlags.None;
    }

    protected override void OnyxAwake() {
      base.OnyxAwake();
      m_tweenPosition = GetComponent<TweenPosition>();
      m_tweenScale = GetComponent<TweenScale>();
    }
    protected override void OnyxValidate() {
      base.OnyxValidate();

      m_tweenPosition = GetComponent<TweenPosition>();
      m_tweenScale = GetComponent<TweenScale>();

      SetDirty(0, UILayoutData.DependencyAll, refreshLayout:true);
    }
    		
		public override void Reposition(){
      // Without a container the rect stays empty, so enabled axes come out as Padding alone.
      Rect localBounds = new Rect();

      if(Onyx.UnityObjectUtilities.IsNotNullGeneric(GenericContainer)){
        Bounds temp = GenericContainer.GetBounds();
        localBounds = new Rect(temp.center - temp.extents, temp.size);
      }

      Vector3 old = Vector3.zero;
      switch(TargetProperty){
        case Target.From:
          // The scale tween is read in preference to the position tween; its value supplies z and
          // any disabled axis.
          old = (m_tweenScale ? m_tweenScale.from : m_tweenPosition.from);
          break;
        case Target.To:
          old = (m_tweenScale ? m_tweenScale.to : m_tweenPosition.to);
          break;
      }

      // For example, a width of 200 with Ratio.x 0.5 and Padding.x 10 gives x = 110; Padding is
      // added to disabled axes and z as well.
      Vector3 maxVec = new Vector3(DisableX ? old.x : localBounds.width * this.Ratio.x, 
                                   DisableY ? old.y : localBounds.height * this.Ratio.y, 
                                   old.z) + Padding;

      switch(TargetProperty){
        case Target.From:
          if(m_tweenScale){ m_tweenScale.from = maxVec; }
          if(m_tweenPosition){ m_tweenPosition.from = maxVec; }
          break;
        case Target.To:
          if(m_tweenScale){ m_tweenScale.to = maxVec; }
          if(m_tweenPosition){ m_tweenPosition.to = maxVec; }
          break;
      }

      if(PlayAutomatically){
        if(m_tweenScale){
          // Starting from the current transform replaces the start value, including one just
          // computed when TargetProperty is From.
          m_tweenScale.from = m_tweenScale.transform.localScale;
          m_tweenScale.ResetToStart();
          m_tweenScale.Play(true);
        }
        if(m_tweenPosition){
          m_tweenPosition.from = m_tweenPosition.transform.localPosition;
          m_tweenPosition.ResetToStart();
          m_tweenPosition.Play(true);
        }
      }
		}
	}
}
