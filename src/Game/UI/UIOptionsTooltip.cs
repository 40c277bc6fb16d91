/*
 * Each tooltip label adds itself to a shared static list on Awake and removes itself on destroy.
 * The static Show and Hide methods write the same text to every listed tooltip at once. Disabling
 * any one tooltip clears the text on all of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
	public class UIOptionsTooltip : MonoBehaviour
	{
		public TMPro.TextMeshPro Label;

		private UIDraggablePanel m_DraggableParent;

		private static List<UIOptionsTooltip> s_Instances;

		private void OnDisable()
		{
			Show(string.Empty);
		}

		private void Awake()
		{
			m_DraggableParent = GetComponentInParent<UIDraggablePanel>();
			if (s_Instances == null)
			{
				s_Instances = new List<UIOptionsTooltip>();
			}
			if (Label == null)
			{
				Label = GetComponent<TMPro.TextMeshPro>();
			}
			if ((bool)Label)
			{
				Label.text = string.Empty;
			}
			s_Instances.Add(this);
		}

		private void OnDestroy()
		{
			if (s_Instances != null)
			{
				s_Instances.Remove(this);
			}
			ComponentUtils.NullOutObjectReferences(this);
		}

		public static void Show(string message)
		{
			if (s_Instances == null)
			{
				return;
			}
			foreach (UIOptionsTooltip item in s_Instances)
			{
				// Labels that already hold the message are skipped, so their draggable parent is
				// not reset.
				if (message != item.Label.text)
				{
					if (item.m_DraggableParent != null)
					{
						// The enclosing draggable panel is reset both before and after the text
						// changes.
						item.m_DraggableParent.ResetPosition();
					}
					item.Label.text = message;
					if (item.m_DraggableParent != null)
					{
						item.m_DraggableParent.ResetPosition();
					}
				}
			}
		}

		public static void Hide()
		{
			if (s_Instances == null)
			{
				return;
			}
			foreach (UIOptionsTooltip item in s_Instances)
			{
				if (item.m_DraggableParent != null)
				{
					item.m_DraggableParent.ResetPosition();
				}
				item.Label.text = string.Empty;
				if (item.m_DraggableParent != null)
				{
					item.m_DraggableParent.ResetPosition();
				}
			}
		}
	}
}
