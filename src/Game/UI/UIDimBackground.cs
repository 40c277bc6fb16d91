/*
 * Keeps a static list of enabled dim backgrounds and asks UIWindowManager to recompute background
 * depths whenever one is enabled or disabled. GetZDepth gives the manager each instance's
 * accumulated z below the window manager.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Brings the dim background widget from the window manager up to the specified depth while enabled.
	/// </summary>
	[ClassTooltip("Brings the dim background widget from the window manager up to the specified depth while enabled.")]
	public class UIDimBackground : OnyxBehavior
	{
		/// <summary>
		/// Provides the instances list as read only.
		/// </summary>
		public static ReadOnlyCollection<UIDimBackground> Instances
		{
			get
			{
				// The wrapper is made once. It wraps the list rather than copying it, so it always
				// reflects current instances.
				if (m_instancesReadOnly == null)
				{
					m_instancesReadOnly = new ReadOnlyCollection<UIDimBackground>(m_instances);
				}
				return m_instancesReadOnly;
			}
		}

		/// <summary>
		/// If set, will use a transparent background instead of a dim one.
		/// </summary>
		[Tooltip("If set, will use a transparent background instead of a dim one.")]
		public bool UseNoDim;

		/// <summary>
		/// Every dim background is in this list, pushing their z depth when enabled / disabled.
		/// </summary>
		private static List<UIDimBackground> m_instances = new List<UIDimBackground>();

		private static ReadOnlyCollection<UIDimBackground> m_instancesReadOnly;

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			// Added before the recompute, so this instance is included in it.
			m_instances.Add(this);
			SingletonBehavior<UIWindowManager>.Instance.UpdateBackgroundDepths();
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			// Removed before the recompute, so this instance is left out of it.
			m_instances.Remove(this);
			SingletonBehavior<UIWindowManager>.Instance.UpdateBackgroundDepths();
		}

		/// <summary>
		/// Returns the sum of this objects localPosition.z with its parent's.
		/// </summary>
		public float GetZDepth()
		{
			// localPosition.z
			float z = 0;
			// Transform.parent.localPosition.z
			for (Transform t = transform; (t != null && !t.GetComponent<UIWindowManager>()); t = t.parent)
			{
				z += t.localPosition.z;
			}
			return z;
		}
	}
}
