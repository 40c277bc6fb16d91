/*
 * Tweens a UIPanel's clip size, which clipRange keeps in z and w. Begin starts a tween from the
 * panel's current clip size toward a target, and a duration of zero or less samples the end at
 * once and disables the tweener.
 */
using UnityEngine;

namespace Game.UI
{
	[RequireComponent ( typeof(UIPanel) )]
	public class TweenPanelScale : UITweener
	{
		private UIPanel m_panel;
		/// <summary>
		/// Looks up the required UIPanel on first use and caches it.
		/// </summary>
		public UIPanel Panel
		{ 
			get
			{ 
				if ( m_panel == null )
				{
					m_panel = GetComponent<UIPanel>();
				}
				return m_panel; 
			}
		}
        private static Vector2 m_size = Vector2.zero;
        public Vector2 Size
        {
            get
            {
                m_size.x = Panel.clipRange.z;
                m_size.y = Panel.clipRange.w;
                return m_size;
            }
            private set
            {
                m_clipRange = value;
            }
        }
        private static Vector4 m_clipRange = Vector4.zero;

        public Vector2 from = Vector2.one;
        public Vector2 to = Vector2.one;       

		protected override void OnUpdate (float factor, bool isFinished)
		{
            Vector2 size = from * (1f - factor) + to * factor;
            Size = size;
            // x and y are copied from the panel so the clip centre stays put.
            m_clipRange.x = Panel.clipRange.x;
            m_clipRange.y = Panel.clipRange.y;
            m_clipRange.z = size.x;
            m_clipRange.w = size.y;
            Panel.clipRange = m_clipRange;
		}

		static public TweenPanelScale Begin ( GameObject go, float duration, Vector2 size )
		{
            TweenPanelScale comp = UITweener.Begin<TweenPanelScale>(go, duration);
            comp.from = comp.Size;
			comp.to = size;

            if ( duration <= 0.0f )
            {
                comp.Sample(1.0f, true);
                comp.enabled = false;
            }
			return comp;
		}
	}
}
