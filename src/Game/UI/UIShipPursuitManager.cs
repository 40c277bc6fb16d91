/*
 * HUD window with two variations, in pursuit and being pursued, each opened by its own toggle. On
 * show it activates the matching content object, sets the title from the string table, clears the
 * tooltip and resets the last selected action to None.
 */
using System;
using JetBrains.Annotations;
using TMPro;

namespace Game.UI
{
	[Serializable]
	[UsedImplicitly]
	public class UIShipPursuitManager : UISingletonHudWindow<UIShipPursuitManager>
	{
		private const int InPursuitVariation = 1;
		private const int BeingPursuedVariation = 2;

		[UnityEngine.SerializeField] private TextMeshPro m_titleLabel;
		[UnityEngine.SerializeField] private TextMeshPro m_toolTipLabel;
		[UnityEngine.SerializeField] private UnityEngine.GameObject InPursuitContent;
		[UnityEngine.SerializeField] private UnityEngine.GameObject BeingPursuedContent;

		public UIShipPursuitButton.PursuitButtonType LastSelectedAction;

		public void ToggleInPursuitWindow()
		{
			ToggleAlt(InPursuitVariation);
		}

		public void ToggleBeingPursuedWindow()
		{
			ToggleAlt(BeingPursuedVariation);
		}

		protected override void Show()
		{
			InPursuitContent.SetActive(WindowVariation == InPursuitVariation);
			BeingPursuedContent.SetActive(WindowVariation == BeingPursuedVariation);
			this.m_titleLabel.text = GetWindowTitle();
			this.m_toolTipLabel.text = String.Empty;
			LastSelectedAction = UIShipPursuitButton.PursuitButtonType.None;
		}

		private string GetWindowTitle()
		{
			switch (WindowVariation)
			{
				case BeingPursuedVariation:
					return GuiStringTable.GetText( 5271 );
				case InPursuitVariation:
					return GuiStringTable.GetText( 5270 );
				default:
					break;
			}

			// Any variation other than the two known ones falls back to the in-pursuit title.
			return GuiStringTable.GetText( 5270 );
		}
	}
}
