/*
 * Binds an ability to a tree button. Assigning SelectedObject reloads the button's tooltip content
 * and then fires the change event. A click first pushes the ability into the linked description
 * pane, then toggles it in the UIAbilitySelectionManager singleton: an ability already selected is
 * deselected, and an unselected one is selected only when a UICharacterCreationAbilityTreeNode on
 * the same object is present and enabled. The click handler is hooked in OnyxAwake and unhooked in
 * OnyxDestroy.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.UI
{
	[RequireComponent( typeof(UIMultiSpriteImageButton) )]
	public class UIAbilitySelectionAbilitySetter : OnyxBehavior, ISelectAnObjectMutable<UnlockableAbility>
	{
		#region ISelectAnyObject Implementation
		UITooltipContentElement m_contentElement;
		[SerializeField]
		UIAbilityDescriptionPane m_descriptionPane;

		private UnlockableAbility m_selectedObject = null;
		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		OnyxEvent ISelectAnObject<UnlockableAbility>.OnSelectedObjectChanged { get { return m_onSelectedObjectChanged;} }
		public UnlockableAbility SelectedObject
		{
			get { return m_selectedObject;}
			set
			{
				m_selectedObject = value;

				ReloadAbility();

				m_onSelectedObjectChanged.Trigger();
			}
		}
		#endregion

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			var btn = GetComponent<UIMultiSpriteImageButton>();
			btn.onClick += OnButtonClicked;
		}

		protected override void OnyxDestroy()
		{
			var btn = GetComponent<UIMultiSpriteImageButton>();
			if( btn ) // when the window is closing, multiple destroys are calls to this
			{
				btn.onClick -= OnButtonClicked;
			}

			base.OnyxDestroy();
		}

		private void OnButtonClicked( GameObject sender )
		{
			if( m_descriptionPane )
			{
				// The pane updates even when the click selects nothing, so a disabled node can
				// still be inspected.
				m_descriptionPane.SelectedObject = SelectedObject;
			}
			
			if( IsSelected() )
			{
				DeselectAbility();
			}
			else
			{
				var treeNode = GetComponent<UICharacterCreationAbilityTreeNode>();
				if( treeNode && treeNode.enabled )
				{
					SelectAbility();
				}
			}
		}

		private bool IsSelected()
		{
			return UIAbilitySelectionManager.Instance.IsAbilitySelected( SelectedObject );
		}

		private void SelectAbility()
		{
			UIAbilitySelectionManager.Instance.SelectAbility( SelectedObject );
		}

		private void DeselectAbility()
		{
			UIAbilitySelectionManager.Instance.DeselectAbility( SelectedObject );
		}

		private void ReloadAbility()
		{
			// The tooltip element is looked up once and cached; if the object has none, later
			// loads are skipped.
			if( m_contentElement == null )
			{
				m_contentElement = this.GetComponent<UITooltipContentElement>();
			}

			if( m_contentElement )
			{
				m_contentElement.Load(SelectedObject);
			}
		}
	}
}
