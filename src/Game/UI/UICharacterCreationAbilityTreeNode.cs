/*
 * One node of the ability tree holds the unlockable ability placed there and keeps the node's
 * markers, button, tooltip and connecting lines in step with the character. The character comes
 * from the instance selector for an existing character or the creation selector during creation,
 * and the selection rules come from the ability selection manager singleton.
 * OnAbilitySelectionChanged decides whether the node is enabled. UpdateSelectionState then
 * recomputes ownership and walks up the tree, writing ownership and line state into ancestor nodes
 * as well as this one.
 */
using System.Linq;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationAbilityTreeNode : UIParentCharacterSelectorListener, ISelectAnObjectMutable< UnlockableAbility >
	{
		[Tooltip( "GameObject to show only when this ability is selected." )]
		[SerializeField] GameObject m_selected;
	
		[Tooltip( "GameObject to show only when we already have this ability." )]
		[SerializeField] GameObject m_alreadyHave;

		[Tooltip( "GameObject to show only when this ability is found in your grimoire" )]
		[SerializeField] GameObject m_inGrimoire;

		[Tooltip( "GameObject to show only when this ability can be affected by spell shaping" )]
		[SerializeField] GameObject m_spellShaping;

		[Tooltip( "GameObject to show only when we already have this ability, and it is a parent" )]
		[SerializeField] GameObject m_lineDispatcherActive;

		[Tooltip( "GameObject to show only when we don't have this ability, and it is a parent" )]
		[SerializeField] GameObject m_lineDispatcherDeactive;
			
		[Tooltip( "GameObject to show only when we already have this ability, and it has a parent" )]
		[SerializeField] GameObject m_lineRecieverActive;

		[Tooltip( "GameObject to show only when we don't have this ability, and it has a parent" )]
		[SerializeField] GameObject m_lineRecieverDeactive;

		[SerializeField] UISprite TacticalAbilitySprite;
		[SerializeField] UIPanel TacticalAbilityPanel;
		
		public override void CacheComponents()
		{
			base.CacheComponents();
			m_button = GetComponent< UIMultiSpriteImageButton >();
			m_setter = GetComponent< UIAbilitySelectionAbilitySetter >();
			m_node = GetComponent< UITreeNode >();
		}

		public UnlockableAbility SelectedObject
		{
			get { return m_selectedObject; }
			set
			{
				if( m_selectedObject != value )
				{
					m_selectedObject = value;
					// The setter component receives the ability before listeners are told of the
					// change.
					m_setter.SelectedObject = m_selectedObject;
					OnSelectedObjectChanged.Trigger();

					m_trigger = GetComponentInChildren< UITooltipContentTrigger >();
					CharacterStats character = null;
					CharacterCreationCharacter characterCreation = null;
					// When both selectors exist the creation character wins, since it is assigned
					// last.
					if( ParentInstanceSelector != null )
					{
						character = ParentInstanceSelector.SelectedObject;
					}
					if( ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null )
					{
						characterCreation = ParentCreationSelector.SelectedObject;
						character = ParentCreationSelector.SelectedObject.Character;
					}
					
					if( m_trigger != null )
					{
						m_trigger.SetTooltipContent( new UICharacterCreationAbilityTooltip( m_selectedObject, this, character, characterCreation ) );
					}
					
					// A runtime ability is allocated only for non-passive generic abilities when a
					// character is known, and only UpdateTacticalIcon reads it.
					var genericAbility = m_selectedObject != null ? m_selectedObject.AddAbility as GenericAbilityGameData : null;
					m_ability = null;
					if ( (!GameDataObject.IsNullOrEmpty(genericAbility) )
						 && (!genericAbility.IsPassive)
						 && (character != null ) )
					{
						m_ability = AbilityManager.AllocateAbility( genericAbility, character.gameObject, false );
					}

					UpdateSelectionState();
					UpdateTacticalIcon();

					m_button.UpdateAllImages();

					// The GameObject is renamed after the ability, with fixed names for a missing
					// ability or a missing AddAbility, so nodes can be told apart in the scene
					// hierarchy.
					if (m_selectedObject == null)
						name = "NullUnlockableAbility";
					else if (m_selectedObject.AddAbility == null)
						name = "NullAddAbility";
					else
						name = m_selectedObject.AddAbility.DebugName;
				}
			}
		}

		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

		override protected void OnyxEnable()
		{
			base.OnyxEnable();
			
			if( m_button )
			{
				m_button.SetEnabled( true );
			}
			//update any ability icons
			UpdateSelectionState();
		}

		override protected void OnyxDisable()
		{
			base.OnyxDisable();

			if( m_button )
			{
				m_button.SetEnabled( false );
			}
			// Receiver lines are hidden here and are set again whenever a walk up the tree passes
			// this node as the child.
			m_lineRecieverActive.SetActive( false );
			m_lineRecieverDeactive.SetActive( false );
			
			UpdateSelectionState();
		}

		public void ResetAbilityData()
		{
			m_lineRecieverActive.SetActive( false );
			m_lineRecieverDeactive.SetActive( false );
			// This clears the ownership flag, including a flag set by a descendant's walk, before
			// the components are cached again.
			m_alreadyHasAbility = false;

			CacheComponents();
		}

		public bool AlreadyHasAbility { get { return m_alreadyHasAbility; } private set { m_alreadyHasAbility = value; } }

		public void OnAbilitySelectionChanged( UnlockableAbility ability )
		{
			// A node is valid when the manager accepts its ability or its parent is selected with
			// points to spare, and no mutually exclusive sibling is selected.
			bool valid = ( UISingletonHudWindow< UIAbilitySelectionManager >.Instance.IsAbilityValid( SelectedObject ) || CheckParentSelection() ) && CheckSiblingSelection();
			// When validity changes, setting enabled runs the enable or disable handlers, which
			// already refresh the state; otherwise the refresh happens here, so it runs once
			// either way.
			if( valid != enabled )
			{
				enabled = valid;
			}
			else
			{
				UpdateSelectionState();
			}
		}

		public void UpdateSelectionState()
		{
			// With no ability, every marker is hidden, the button is disabled and the walk up the
			// tree is skipped.
			if( SelectedObject == null )
			{
				m_selected.SetActive( false );
				m_button.SetToggleState( false );
				m_alreadyHave.SetActive( false );
				if ( m_inGrimoire != null )
				{
					m_inGrimoire.SetActive( false );
				}
				if( m_spellShaping != null )
				{
					m_spellShaping.SetActive( false );
				}
				m_button.SetEnabled( false );
				
				return;
			}
		
			// For an existing character the ability counts as owned if the character or its animal
			// companion has it, or if it is in the companion manager's ability list.
			if( ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null )
			{
				CharacterStats ownerCharacter = ParentInstanceSelector.SelectedObject;

				AlreadyHasAbility = BaseProgressionTableGameData.CharacterHasAbility( SelectedObject.AddAbility, ownerCharacter );

				var grimoire = Grimoire.Find( ownerCharacter.gameObject );
				if ( grimoire != null )
				{
					m_abilityFoundInGrimoire = grimoire.HasSpell( SelectedObject.AddAbility as GenericAbilityGameData );
				}

				{
					var animalCompanionInstance = GameUtilities.FindAnimalCompanion( ownerCharacter.gameObject );
					if( animalCompanionInstance != null )
					{
						var cs = animalCompanionInstance.GetComponent< CharacterStats >();
						if( cs )
						{
							AlreadyHasAbility |= BaseProgressionTableGameData.CharacterHasAbility( SelectedObject.AddAbility, cs );
						}
					}
				}

				var animalcompanion = ownerCharacter.GetComponent< AnimalCompanionManager >();
				if ( animalcompanion != null && SelectedObject.AddAbility is GenericAbilityGameData )
				{
					AlreadyHasAbility |= animalcompanion.Abilities.Contains( SelectedObject.AddAbility as GenericAbilityGameData );
				}
			}
			else if( ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null )
			{
				//for creation
				AlreadyHasAbility = ParentCreationSelector.SelectedObject.CoreData.KnownUnlockables.Contains( SelectedObject.AddAbility );

				//check grimoire
				var grimoire = ParentCreationSelector.SelectedObject.EquippedGrimoire;
				if ( grimoire != null )
				{
					m_abilityFoundInGrimoire = grimoire.HasSpell( SelectedObject.AddAbility as GenericAbilityGameData );
				}
			}
			
	        // Auto-granted abilities and abilities selected in another tree also count as owned.
	        // These checks only add to the flag set above and never clear it.
	        if ( ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null )
	        {
		        AlreadyHasAbility |= ParentCreationSelector.SelectedObject.HasAutoGrantedAbility( SelectedObject );
	        }

			AlreadyHasAbility |= UISingletonHudWindow< UIAbilitySelectionManager >.Instance.IsAbilitySelectedInOtherTree( SelectedObject );
			

			var isAbilitySelected = UISingletonHudWindow<UIAbilitySelectionManager>.Instance.IsAbilitySelected( SelectedObject );
			m_selected.SetActive( isAbilitySelected );
			m_button.SetToggleState( isAbilitySelected );

			if ( m_inGrimoire != null )
			{
				// The grimoire marker shows only for an ability that is in the grimoire and is
				// neither selected nor owned.
				m_inGrimoire.SetActive( !isAbilitySelected && !AlreadyHasAbility && m_abilityFoundInGrimoire );
			}

			if( m_spellShaping != null )
			{
				// Shaping needs a shape-adjustable generic ability and a character able to shape:
				// the creation flag during creation, or the spell-shaping status effect on an
				// existing character. With neither selector, the ability check alone decides.
				var shaping = SelectedObject.AddAbility is GenericAbilityGameData && (SelectedObject.AddAbility as GenericAbilityGameData).CanShapeAdjust;
				if(ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
				{
					shaping = shaping && ParentCreationSelector.SelectedObject.CanSpellShape;
				}
				else if( ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null )
				{
					shaping = shaping && ParentInstanceSelector.SelectedObject.StatusEffectManager.HasStatusEffectByType( StatusEffectType.SpellShaping );
				}
				m_spellShaping.SetActive( shaping );
			}

			m_alreadyHave.SetActive( AlreadyHasAbility );
			m_button.SetAppearEnabled( IsAppearEnabled() );
			// The button takes clicks only when the ability is not owned and the node is enabled,
			// even if it looks enabled in the grimoire view.
			m_button.SetEnabled( !AlreadyHasAbility && enabled );

			if ( m_trigger && m_trigger.Tooltippable is UICharacterCreationAbilityTooltip && m_abilityFoundInGrimoire )
			{
				( (UICharacterCreationAbilityTooltip) m_trigger.Tooltippable ).FromGrimoire = true;
			}

			//Apply the fact the node is acquired to all parents up the tree
			var parentIter = m_node.Parent;
			// The walk starts with this node as the child. With A the parent of B, B the parent of
			// C, and C selected, B is marked owned and B's dispatcher and C's receiver lines turn
			// active. B then counts as owned, so A is marked too, and every ancestor of a selected
			// or owned node ends up reading as owned.
			var childIter = m_node;
			while( parentIter != null )
			{
				var parent = parentIter.GetComponent< UICharacterCreationAbilityTreeNode >();
				var child = childIter.GetComponent< UICharacterCreationAbilityTreeNode >();
				var selectedChild = UISingletonHudWindow<UIAbilitySelectionManager>.Instance.IsAbilitySelected( child.SelectedObject );
			
				if( parent != null )
				{
					if( child.AlreadyHasAbility || selectedChild )
					{
						// The parent's field and markers are written directly here, not through
						// the parent's own refresh.
						parent.m_alreadyHasAbility = true;
						parent.m_alreadyHave.SetActive( true );
						parent.m_button.SetAppearEnabled( true );
						var tooltipTrigger = parent.m_trigger;
						if ( tooltipTrigger && tooltipTrigger.Tooltippable is UICharacterCreationAbilityTooltip )
						{
							( (UICharacterCreationAbilityTooltip) tooltipTrigger.Tooltippable ).Upgraded = true;
						}
					}

					// The parent's outgoing line is active when the parent is owned or this child
					// is selected; otherwise its inactive variant shows.
					parent.m_lineDispatcherActive.SetActive( parent.AlreadyHasAbility ? true : selectedChild );
					parent.m_lineDispatcherDeactive.SetActive( !parent.AlreadyHasAbility && !selectedChild );
				}

				child.m_lineRecieverActive.SetActive( child.AlreadyHasAbility ? true : selectedChild );
				child.m_lineRecieverDeactive.SetActive( !child.AlreadyHasAbility && !selectedChild );

				childIter = parentIter;
				parentIter = parentIter.Parent;
			}
		}

		public bool IsAppearEnabled()
		{
			// In the grimoire view a node looks available when its ability is in the grimoire or
			// owned; in other views it must be enabled and not owned.
			if( UISingletonHudWindow< UIAbilitySelectionManager >.Instance.CurrentDisplayType == UIAbilitySelectionManager.DisplayType.Grimoire )
			{
				return m_abilityFoundInGrimoire || AlreadyHasAbility;
			}
			else
			{
				return enabled && !AlreadyHasAbility;
			}
		}

		public bool CheckParentSelection()
		{
			// Level requirements are checked first and override the parent rule below.
			if( !UISingletonHudWindow< UIAbilitySelectionManager >.Instance.DoesAbilityPassLevelRequirements( SelectedObject ) )
			{
				return false;
			}

			//if we have a state
			//and we have more than one point left
			//and it isn't about unlocking an ability
			if( UISingletonHudWindow< UIAbilitySelectionManager >.Instance.CurrentSelectionState != null
				&& UISingletonHudWindow< UIAbilitySelectionManager >.Instance.CurrentSelectionState.Points > 1 )
			{
				// With 2 points left and the parent node's ability selected, this returns true
				// even when the manager rejects the node itself; with 1 point it never does.
				var parent = m_node.Parent;
				if( parent != null )
				{
					var uiParent = parent.GetComponent< UICharacterCreationAbilityTreeNode >();
					if( uiParent != null && UISingletonHudWindow< UIAbilitySelectionManager >.Instance.IsAbilitySelected( uiParent.SelectedObject ) )
					{
						return true;
					}
				}
			}
			
			return false;
		}

		public bool CheckSiblingSelection()
		{
			//if we have a state
			//and we have more than one point left
			//and it isn't about unlocking an ability
			if( UISingletonHudWindow< UIAbilitySelectionManager >.Instance.CurrentSelectionState != null
				&& UISingletonHudWindow< UIAbilitySelectionManager >.Instance.CurrentSelectionState.Points > 1 )
			{
				var parent = m_node.Parent;
				if( parent != null )
				{
					// Siblings are the child nodes at the far ends of the parent's active lines.
					foreach( var lineObject in parent.Lines.ActiveChildren )
					{
						UITreeLine uiLine = lineObject.GetComponent< UITreeLine >();
						var child = uiLine.Child.GetComponent< UICharacterCreationAbilityTreeNode >();
						// A selected sibling blocks this node only when that sibling's
						// prerequisites mark it as a mutually exclusive upgrade; with 1 point or
						// fewer, siblings never block.
						if( child && child != this 
							&& UISingletonHudWindow< UIAbilitySelectionManager >.Instance.IsAbilitySelected( child.SelectedObject )
							&& child.SelectedObject.Prerequisites.IsMutuallyExclusiveUpgrade )
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		UITreeNode m_node;
		UITooltipContentTrigger m_trigger;
		GenericAbility m_ability;

		UnlockableAbility m_selectedObject;
		UIMultiSpriteImageButton m_button;
		UIAbilitySelectionAbilitySetter m_setter;
		bool m_alreadyHasAbility;
		bool m_abilityFoundInGrimoire;

		OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		void UpdateTacticalIcon()
		{
			// Section Off Tactical Ability Icon
			if( TacticalModeManager.IsTacticalModeEnabled && TacticalAbilitySprite != null && SelectedObject != null )
			{
				// The character comes only from the instance selector, so during creation it stays
				// null when the action type is asked for.
				GameObject character = null;
				TacticalActionType tacticalActionType = TacticalActionType.None;

				if( ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null )
				{
					character = ParentInstanceSelector.SelectedObject.gameObject;
				}

				if(m_ability != null)
				{
					// With no allocated ability the type stays None and the panel is hidden; an
					// allocated ability is Free unless its attack reports another type.
					tacticalActionType = TacticalActionType.Free; //Everything is free by default

					if(m_ability.Attack != null)
					{
						var adata = m_ability.Attack.AttackData;
						tacticalActionType = adata.GetActionType(m_ability.Attack, character);
					}
				}

				//Turn off panel if unneeded
				TacticalAbilityPanel.gameObject.SetActive(tacticalActionType != TacticalActionType.None);

				//Choose Sprite
				TacticalAbilitySprite.spriteName = UIAbilityBarButton.GetTacticalSpriteName(tacticalActionType);
			}
			else if( TacticalAbilityPanel != null )
			{
				TacticalAbilityPanel.gameObject.SetActive(false);
			}
		}

		protected override void ReloadCharacter()
		{
			base.ReloadCharacter();
			// The node refreshes after a character reload so its markers match the reloaded
			// character.
			UpdateSelectionState();
		}
	}
}
