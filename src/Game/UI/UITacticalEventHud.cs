using UnityEngine;
using Onyx;
using System;

namespace Game.UI
{
	/// <summary>
	/// This script handles the behaviors of the tactical event panel.
	/// </summary>
	public class UITacticalEventHud : OnyxBehavior
	{
		[SerializeField] private UIResolutionScaler m_matchScale;	// The ResolutionScaler component on our parent object
		[SerializeField] private UIWidget m_background;				// the panel background to scale everything with
		[SerializeField] private Collider m_bottomHandle;
		[SerializeField] private UIDraggablePanel m_scrollPanel;
		[SerializeField] private Vector2 m_minSize = new Vector2(400,250);		// Minimum size of the background
		[SerializeField] private Vector2 m_maxSize = new Vector2(400,800);		// Maximum size of the background
		private Vector2 m_defaultSize;							// The size of the background at startup

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			m_defaultSize = m_background.transform.localScale;

			// subscribe to resizing inputs
			UIEventListener.Get(m_bottomHandle.gameObject).onDrag += OnHandleBottom;

			// load from disk if available
			SetSize(new Vector2(PlayerPrefs.GetFloat("TacticalHudSizeX", m_defaultSize.x),
								PlayerPrefs.GetFloat("TacticalHudSizeY", m_defaultSize.y)));

			TacticalModeManager.OnTurnStart.Subscribe(OnTurnStart);
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			TacticalModeManager.OnTurnStart.UnsubscribeSafe(OnTurnStart);
		}

		private void OnTurnStart(AIController obj)
		{
			if (m_scrollPanel != null)
			{
				m_scrollPanel.ResetPosition();
			}
		}

		private void OnHandleBottom(GameObject go, Vector2 delta)
		{
			delta.x = 0;
			delta.y = -delta.y;
			AdjustBackground(delta);
		}

		/// <summary>
		/// Changes the size of the background panel by subtracting x and adding y
		/// </summary>
		private void AdjustBackground(Vector2 delta)
		{
			float pixelAdjust = InGameUIManager.Root.pixelSizeAdjustment;
			float scaleX = m_matchScale.GetScaleX() / pixelAdjust;
			float scaleY = m_matchScale.GetScaleY() / pixelAdjust;
			if (scaleX == 0)
			{
				delta.x = 0;
			}
			else
			{
				delta.x = delta.x / scaleX;
			}
			if ( scaleY == 0)
			{
				delta.y = 0;
			}
			else
			{
				delta.y = delta.y / scaleY;
			}
			float resultingSizeX = m_background.transform.localScale.x - delta.x;
			float resultingSizeY = m_background.transform.localScale.y + delta.y;
			SetSize(new Vector2(resultingSizeX, resultingSizeY));
		}

		private void SetSize(Vector2 size)
		{
			size.x = Mathf.Clamp(size.x, m_minSize.x, m_maxSize.x);
			size.y = Mathf.Clamp(size.y, m_minSize.y, m_maxSize.y);

			m_background.transform.localScale = new Vector3(size.x, size.y, m_background.transform.localScale.z);

			// persist
			PlayerPrefs.SetFloat("TacticalHudSizeX", m_background.transform.localScale.x);
			PlayerPrefs.SetFloat("TacticalHudSizeY", m_background.transform.localScale.y);
		}
	}
} //end namespace Game.UI
