/*
 * Listens to a populator's child-added event and sets the alpha of one root sprite on each
 * addition, based on the new clone's index.
 */
using System;
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.UI
{
	/// <summary>
	/// Place this on a UIPopulator.
	/// Having a UISprite placed on the root populated object will alternate those sprites every other child.
	/// </summary>
	public class UIPopulatorAlternateElement : OnyxBehavior
	{
		[SerializeField]
		private UIPopulator m_populator;

		[SerializeField]
		private UISprite m_rootAlternatedSprite;

		private float m_originalOpacity;

		#region OnyxBehavior

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_populator.OnChildAdded.Subscribe(HandleChildAdded);
			m_originalOpacity = m_rootAlternatedSprite.alpha;
		}

		#endregion

		private void HandleChildAdded(UIPopulator populator, GameObject clone)
		{
			// Odd clone indices restore the sprite's starting alpha and even ones use 0.01.
			// Example: index 3 gives the original opacity and index 4 gives 0.01.
			float currentOpacity = populator.GetCloneIndex(clone) % 2 == 1 ? m_originalOpacity : 0.01f;
			// Writes alpha only when it differs from the current value.
			if(m_rootAlternatedSprite.alpha != currentOpacity)
			{
				m_rootAlternatedSprite.alpha = currentOpacity;
			}
		}
	}
}
