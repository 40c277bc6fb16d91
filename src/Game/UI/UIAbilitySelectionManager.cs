/*
 * Drives the ability tree window as a singleton HUD window. Callers open it through one of the
 * Show...Window methods, which reset the step index, copy in abilities already chosen in each
 * AbilitySelectionState and pick a class tree to display. Next and Previous move through the
 * states and hide the window with Next or Previous once they run past either end. Ability buttons
 * call SelectAbility and DeselectAbility, which keep m_selectedAbilities and the current state's
 * SelectedAbilities in step and refresh the points label and Next button. Hide reports the list
 * and Result through OnAbilitySelectionsComplete.
 */
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.UI
{
	public class UIAbilitySelectionManager : UISingletonHudWindow< UIAbilitySelectionManager >, ISelectAnObject<CharacterCreationCharacter>
	{
		public enum DisplayType
		{
			Preview,	//default chairacter preview sheet, likely to get swapped out 
			LevelUp,	//level up ability selection
			Grimoire
		}
		
		//result of the selection screen, determines what to do when the ability tree menu hides
		public enum AbilitySelectionResult
		{
			Submitted,		//player has accepted their build when the window closes.  Most systems keep their build in progress even after hiding, only when this occurs do they "finalize" themselves
			Canceled,		//window is just closing or doesn't require other action
			Next,			//player has advanced to the next selection window
			Previous,		//player has gone back to the previous ability selection window
			Exit			//FORCED EXIT WITHOUT SAVING PROGRESS
		}
		
		public enum ButtonLayout
		{
			Close,				//singular close button
			PreviousNextExit,	//previous, next and exit buttons
			AcceptCancel		//both submit(accept) and cnacel buttons
		}
		
		public UICharacterCreationAbilityTree			AbilityTree;
		
		[SerializeField]
		UIMultiSpriteImageButton						m_previousButton;
		[SerializeField]
		UIMultiSpriteImageButton						m_nextButton;
		[SerializeField]
		UIIsButton										m_exitButton;
		
		[SerializeField]
		GameObject										m_pointsAvaliable;			//gameobject that holds stuff to display available points
		[SerializeField]
		TMPro.TextMeshPro								m_pointsAvaliableLabel;		//works hand in hand with above object, displaying how many the player has left to dish out
		[SerializeField]
		TMPro.TextMeshPro								m_avaliableTextLabel;		//label next to the above

		int												m_currentSelectionState;	//usually just -1 or +1, but can be more (clicking on next advances to the next state that requires action).  Can be negative if starting at level 0
		ButtonLayout									m_buttonLayout;				//displayed buttons change
		
		/// <summary>
		/// Reset to Canceled in every Show, so closing by any path that does not set it reports
		/// Canceled.
		/// </summary>
		public AbilitySelectionResult					Result;						//used by people that open Abiltiy Window, choose a result depending on what the player did
		
		public GameObject Character
		{
			get; 
			private set;
		}
		
		public List<UICharacterCreationManager.AbilitySelectionState> AbilitySelectionStates
		{
			get;
			private set;
		}
		
		public UICharacterCreationManager.AbilitySelectionState CurrentSelectionState
		{
			get
			{
				// Null when no states were supplied, as in previews, or when the index is outside
				// the list; callers treat null as no active selection step.
				return AbilitySelectionStates == null || !AbilitySelectionStates.IsInBounds( m_currentSelectionState ) ? null : AbilitySelectionStates[m_currentSelectionState];
			}
		}
		
		/// <summary>
		/// Reads the character's own AbilitySelectionStates, not the list handed to ShowWindow; the
		/// SelectedObject getter never returns null, so only the count decides.
		/// </summary>
		public bool						HasAbilitySelectionStates	{ get { return SelectedObject != null && SelectedObject.AbilitySelectionStates.Count > 0; } }
		public DisplayType				CurrentDisplayType			{ get { return m_displayType; } }
		
		protected DisplayType			m_displayType = DisplayType.LevelUp;
		/// <summary>
		/// Flat list of every ability chosen across all states, seeded in ShowWindow and updated
		/// alongside each state's SelectedAbilities; it is the list reported on Hide.
		/// </summary>
		List<UnlockableAbility>			m_selectedAbilities = new List<UnlockableAbility>();

		/// <summary>
		/// Class whose tree a preview should open on; Empty means the first class the character
		/// has.
		/// </summary>
		CharacterClassGameData m_selectedClassOnOpen = CharacterClassGameData.Empty;

		#region ISelectAnObject Implementation
		
		private CharacterCreationCharacter m_selectedObject = null;
		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public CharacterCreationCharacter SelectedObject 
		{ 
			get 
			{ 
				// Lazily creates an empty character so the Show...Window overloads can call
				// GetFrom on it without a null check.
				if( m_selectedObject == null )
				{
					m_selectedObject = new CharacterCreationCharacter();
				}
				return m_selectedObject; 
			}

			set	
			{
				// Reassigning the same character, or assigning null, neither refreshes the class
				// tree nor fires the event.
				if( m_selectedObject != value )
				{
					m_selectedObject = value;

					if( m_selectedObject != null )
					{
						RefreshClassSelection();
						OnSelectedObjectChanged.Trigger();
					}
				}
			}
		}

		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

		#endregion

		public readonly OnyxEvent<UnlockableAbility> OnAbilitySelected = new OnyxEvent<UnlockableAbility>();
		public readonly OnyxEvent<UnlockableAbility> OnAbilityDeselected = new OnyxEvent<UnlockableAbility>();
		
		/// <summary>
		/// Fired from Hide with the flat selection list and Result, so the opener can act on what
		/// the player did.
		/// </summary>
		public OnyxEvent< List< UnlockableAbility >, AbilitySelectionResult > OnAbilitySelectionsComplete = new OnyxEvent< List< UnlockableAbility >, AbilitySelectionResult >();
		
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			
			m_nextButton	.onClick += OnNextClicked;
			m_previousButton.onClick += OnPreviousClicked;
			
			// The exit button is hooked through NGUI's UIEventListener while next and previous use
			// their own onClick, and OnyxDestroy removes each the same way.
			UIEventListener.Get( m_exitButton )	.onClick += OnExitClicked;

		}

		protected override void OnyxDestroy()
		{
			m_nextButton	.onClick -= OnNextClicked;
			m_previousButton.onClick -= OnPreviousClicked;
			
			
			UIEventListener.Get( m_exitButton )	.onClick -= OnExitClicked;
			base.OnyxDestroy();
		}
		
		private void OnExitClicked( GameObject gameObj )
		{
			// Only the level-up layout asks for confirmation; every other layout closes at once
			// with Canceled.
			if( m_buttonLayout == ButtonLayout.PreviousNextExit )
			{
				string title	= GuiStringTable.GetText( 1559 ); // "Quit Character Creation"
				string text		= GuiStringTable.Format( UICharacterCreationManager.Instance.ActiveCharacter.Gender, 1560, UICharacterCreationManager.Instance.ActiveCharacter.Name, UICharacterCreationManager.Instance.EndingLevel ); // "{0} has leveled up to level {1}!  If you wish to cancel your choices for this level, press quit below."
				var messageBox = UIWindowManager.ShowMessageBox( UIMessageBox.ButtonStyle.Yes_NoCancel, title, text );
				// The window stays open until the dialog ends; OnExitConfirm unhooks itself so a
				// later dialog does not call it again.
				messageBox.OnDialogEnd += OnExitConfirm;
			}
			else
			{
				Result = AbilitySelectionResult.Canceled;
				HideWindow( false );
			}
		}
		
		private void OnExitConfirm( UIMessageBox.Result result, UIMessageBox owner )
		{
			owner.OnDialogEnd -= OnExitConfirm;
			// Any answer other than Affirmative leaves the window open and Result unchanged.
			if( result == UIMessageBox.Result.Affirmative )
			{
				//we don't want to save our progress, just exit, so mark result as exit and close window normally
				Result = AbilitySelectionResult.Exit;
				HideWindow( false );
			}
		}
		
		private void OnCancelClicked( GameObject gameObj )
		{
			Result = AbilitySelectionResult.Canceled;
			HideWindow( false );
		}
		
		private void OnSubmitClicked( GameObject gameObj ) 
		{ 
			Result = AbilitySelectionResult.Submitted;
			HideWindow( false );
		} 
		
		private void OnNextClicked( GameObject gameObj )
		{
			// Advances at least once, then keeps going past proficiency states. Example: with
			// states [Ability, Proficiency, Ability] and index 0, one click lands on 2; a click
			// from 2 reaches 3, past the end.
			do
			{
				m_currentSelectionState ++;
			}
			while( m_currentSelectionState < AbilitySelectionStates.Count && CurrentSelectionState.Category == ProgressionCategoryFlag.Proficiency );	//don't do anything with a weapon proficiency here...
			
			if( m_currentSelectionState < AbilitySelectionStates.Count )
			{
				RefreshClassSelection();
				RefreshNextPrevious();
			}
			else
			{
				// Running past the end clamps the index back onto the last state before hiding
				// with Next.
				m_currentSelectionState = AbilitySelectionStates.Count - 1;
				Result = AbilitySelectionResult.Next;
				HideWindow( false );
			}
		}
		
		private void OnPreviousClicked( GameObject gameObj )
		{
			// Unlike Next, this steps back exactly one state without skipping proficiency steps.
			m_currentSelectionState --;
			if( m_currentSelectionState >= 0 )
			{
				RefreshClassSelection();
				RefreshNextPrevious();
			}
			else
			{
				// Stepping before the first state clamps the index to 0 and hides with Previous.
				m_currentSelectionState = 0;
				Result = AbilitySelectionResult.Previous;
				HideWindow( false );
			}
		}
		
		public void ShowAbilityTreeWindow( GameObject charaObj )
		{
			// Filling the existing character through GetFrom bypasses the SelectedObject setter,
			// so its refresh and event do not fire here; ShowWindow refreshes the class tree
			// instead.
			SelectedObject.GetFrom( charaObj );
			m_selectedClassOnOpen = CharacterClassGameData.Empty;
			ShowWindow( ButtonLayout.Close, null, DisplayType.Preview );
		}

		public void ShowPreviewAbilityTreeWindow( GameObject charaObj, ButtonLayout buttonLayout, CharacterClassGameData selectedClass  )
		{
			SelectedObject.GetFrom( charaObj );
			m_selectedClassOnOpen = selectedClass;
			ShowWindow( buttonLayout, null, DisplayType.Preview );
		}

		public void ShowPreviewAbilityTreeWindow( CharacterCreationCharacter character, ButtonLayout buttonLayout, CharacterClassGameData selectedClass )
		{
			// A different character runs RefreshClassSelection from the setter before
			// m_selectedClassOnOpen is updated; ShowWindow refreshes again with the new class.
			SelectedObject = character;
			m_selectedClassOnOpen = selectedClass;
			ShowWindow( buttonLayout, null, DisplayType.Preview );
		}
		
		public void ShowLevelUpSelectionWindow( CharacterCreationCharacter character, List<UICharacterCreationManager.AbilitySelectionState> selectionStates )
		{
			SelectedObject = character;
			m_selectedClassOnOpen = CharacterClassGameData.Empty;
			// Level-up keeps the default DisplayType.LevelUp, which shows the points counter.
			ShowWindow( ButtonLayout.PreviousNextExit, selectionStates );
		}
		
		private void ShowWindow( ButtonLayout buttonLayout, List<UICharacterCreationManager.AbilitySelectionState> selectionStates, DisplayType displayType = DisplayType.LevelUp )
		{
			// Previews pass null, which leaves CurrentSelectionState null and makes
			// IsAbilitySelected fall back to m_selectedAbilities.
			AbilitySelectionStates		= selectionStates;
			m_currentSelectionState		= 0;
			
			// Clearing before the copy below keeps picks from an earlier opening out of this one.
			m_selectedAbilities.Clear();
			
			Character					= null;
			m_buttonLayout				= buttonLayout;
			m_displayType				= displayType;
			
			if( selectionStates != null )
			{
				// Seeds the flat list with picks already stored in the states. Example: states
				// holding 1 and 2 selected abilities give a list of 3.
				foreach( var selectionState in selectionStates )
				{
					for( int i = 0; i < selectionState.SelectedAbilities.Count; i ++ )
					{
						m_selectedAbilities.Add( selectionState.SelectedAbilities[i] );
					}
				}
			}
			
			// The tree is chosen before the window shows; RefreshNextPrevious runs afterwards
			// because Show only sets button visibility, not the Next button's enabled state.
			RefreshClassSelection();
			ShowWindow();
			RefreshNextPrevious();
		}
		
		protected override void Show()
		{
			base.Show();
			
			Result = AbilitySelectionResult.Canceled;
			
			m_exitButton		.gameObject.SetActive( true );
			// Next and Previous are visible only in the level-up layout; exit is always visible
			// and its handler decides between confirming and closing.
			m_previousButton	.gameObject.SetActive( m_buttonLayout == ButtonLayout.PreviousNextExit );
			m_nextButton		.gameObject.SetActive( m_buttonLayout == ButtonLayout.PreviousNextExit );
		}
		
		protected override bool Hide( bool forced )
		{
			// The list passed is the one the next ShowWindow clears, so a subscriber that stores
			// it should copy it.
			OnAbilitySelectionsComplete.Trigger( m_selectedAbilities, Result );
			
			// States and class are dropped only after the event, so handlers can still read
			// CurrentSelectionState while it runs.
			AbilitySelectionStates = null;
			Character = null;
			m_selectedClassOnOpen = CharacterClassGameData.Empty;
			
			return base.Hide( forced );
		}

		
		void RefreshClassSelection()
		{
			// A step that names a class forces that class's tree. Otherwise the first class in
			// lookup order that the character has is shown, or, when m_selectedClassOnOpen is set,
			// that class if the character has it. If nothing matches, the tree keeps its previous
			// selection.
			if( CurrentSelectionState != null && !CurrentSelectionState.CharacterClass.IsNullOrEmpty() )
			{
				AbilityTree.SelectedObject = CurrentSelectionState.CharacterClass;
			}
			else if( SelectedObject != null )
			{
				var classList = CustomGameDataLookup.GetAllClasses();
				foreach( CharacterClassGameData characterClass in classList )
				{
					if( !characterClass.IsNullOrEmpty() && SelectedObject.HasClass( characterClass ) )
					{
						if( m_selectedClassOnOpen == characterClass || m_selectedClassOnOpen.IsNullOrEmpty() )
						{
						    AbilityTree.SelectedObject = characterClass;
						    break;
						}
						
					}
				}
			}
			
			RefreshLabels();
		}
		
		void RefreshNextPrevious()
		{
			// Next is enabled only when the current step is no longer outstanding; with no step,
			// as in previews, it stays disabled.
			m_nextButton.SetEnabled( IsSelectionComplete() );
			RefreshLabels();
		}
		
		bool IsSelectionComplete()
		{
			return CurrentSelectionState != null && !CurrentSelectionState.IsOutstanding;
		}
		
		int PointsAvaliableForCurrentSelection()
		{
			if( CurrentSelectionState != null )
			{
				// Example: a step worth 2 points with 1 ability chosen leaves 1.
				return CurrentSelectionState.Points - CurrentSelectionState.SelectedAbilities.Count;
			}
			
			return 0;
		}
		
		void RefreshLabels()
		{
			// Passing true includes inactive class buttons, so all of them are enabled or disabled
			// together.
			var nodes = GetComponentsInChildren<UIClassButton>( true );
			
			if( m_displayType == DisplayType.Preview )
			{
				//hide unnecessary components for preview type
				m_avaliableTextLabel        .gameObject.SetActive ( false );
				m_pointsAvaliable           .SetActive            ( false );
				
				for( int i = 0; i < nodes.Length; i ++ )
				{
					nodes[i].SetEnable( true );
				}
			}
			else
			{
				m_pointsAvaliable.SetActive( true );

				bool isMulticlass = false;
				bool isPowerLevel = false;
				var selectedClass = SelectedObject;
				if( selectedClass == null ) return;

				isMulticlass = selectedClass.IsMulticlassed();
				isPowerLevel = selectedClass.DoesPowerLevelIncreasesAtCurrentLevel();
				
				var isSelectionComplete = IsSelectionComplete();
				
				// Once the step is no longer outstanding the label reads 0 regardless of the point
				// arithmetic.
				m_pointsAvaliableLabel.text = isSelectionComplete ? "0" : PointsAvaliableForCurrentSelection().ToString() ;
				m_avaliableTextLabel.gameObject.SetActive( true );

				for( int i = 0; i < nodes.Length; i ++ )
				{
					// Class buttons are disabled only when the character is both multiclassed and
					// gaining power level at this level; every other case enables them.
					nodes[i].SetEnable( isMulticlass != true || isPowerLevel != true );	
				}	

				// Not multiclass or power level leveling
				if( !isMulticlass )
				{
					if( isPowerLevel )
					{
						m_avaliableTextLabel.text    = GuiStringTable.GetText( 4515 );//"total abilities to select at this level"
					}
					else
					{
						m_avaliableTextLabel.text	= GuiStringTable.GetText( 4085 );;//"abilities available to select at this level"
					}
				}
				else
				{
					if( isPowerLevel )
					{
						m_avaliableTextLabel.text	= GuiStringTable.GetText( 4090 ); //"class powers available to select at this level"
					}
					else
					{
						m_avaliableTextLabel.text	= GuiStringTable.GetText( 4086 );//"class abilities available to select at this level"
					}
				}
			}
		}

		/// <summary>
		/// With states, selection is read from each state's list; the flat list is used only when
		/// there are no states, as in previews.
		/// </summary>
		public bool IsAbilitySelected( UnlockableAbility ability )
		{
			if( AbilitySelectionStates != null )
			{
				foreach( var state in AbilitySelectionStates )
				{
					if( state.SelectedAbilities.Contains( ability ) )
					{
						return true;	//this ability is selected
					}
				}
			
				return false;
			}

			return m_selectedAbilities.Contains( ability );
		}
		

		/// <summary>
		/// Matches on the ability data ID rather than the unlockable instance; without states it
		/// always returns false.
		/// </summary>
		public bool IsAbilitySelected( GenericAbilityGameData ability )
		{
			if( AbilitySelectionStates != null )
			{
				foreach( var state in AbilitySelectionStates )
				{
					foreach( var selectedAbility in state.SelectedAbilities )
					{
						if( selectedAbility.AddAbility.ID == ability.ID )
						{
							return true;   //this ability is selected
						}
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Looks at every step except the current one and compares AddAbilityID, so a match means
		/// the ability was taken in another step.
		/// </summary>
		public bool IsAbilitySelectedInOtherTree( UnlockableAbility ability )
		{
			if( AbilitySelectionStates != null )
			{
				foreach( var state in AbilitySelectionStates )
				{
					if( CurrentSelectionState != state )
					{
						foreach( var selectedAbility in state.SelectedAbilities )
						{
							if( selectedAbility.AddAbilityID == ability.AddAbilityID )
							{
								return true;	//this ability is selected
							}
						}
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// False when there is no current step, so previews never treat an ability as valid.
		/// </summary>
		public bool IsAbilityValid( UnlockableAbility ability )
		{
			var currSelection = CurrentSelectionState;
			
			return currSelection != null && currSelection.IsAbilityValid( ability, SelectedObject );
		}
		
		public UnlockableAbility.RequirementsFailed GetAbilityRequirementsFailed( UnlockableAbility ability )
		{
			var currSelection = CurrentSelectionState;
			
			if( currSelection == null )
			{
				// Without a step the result is InvalidSelectionState and no requirement is
				// checked.
				return UnlockableAbility.RequirementsFailed.InvalidSelectionState;
			}
			
			return currSelection.GetAbilityRequirementsFailed( ability, SelectedObject );
		}
		
		public bool DoesAbilityPassLevelRequirements( UnlockableAbility ability )
		{
			// SelectedObject is never null here because its getter creates a character on demand.
			return SelectedObject != null && ability.LevelRequirementsMet( SelectedObject.CoreData );	
		}
		
		public bool SelectAbility( UnlockableAbility ability )
		{
			var currSelection = CurrentSelectionState;
			
			if( currSelection != null )
			{
				// Duplicates are refused by checking the flat list, which covers every state, not
				// just the current one.
				if( m_selectedAbilities.Contains( ability ) )
				{
					return false;	//already contains the ability, do nothing to avoid invalid ability selections
				}
				
				// A one-point step acts like a radio choice: earlier picks in this step are
				// deselected before the new one is added, so its list never holds more than one.
				if( currSelection.Points == 1 )
				{
					//remove any previous abilities in this selection state
					for( int i = currSelection.SelectedAbilities.Count - 1; i >= 0; i -- )
					{
						DeselectAbility( currSelection.SelectedAbilities[i] );
					}
					
					//select this one, similar to below, but we want to remove any previous selections so we don't get confused with symetrical choices
					m_selectedAbilities.Add( ability );
					
					if( currSelection != null )
						currSelection.SelectedAbilities.Add( ability );
					
					OnAbilitySelected.Trigger( ability );
				}
				else
				{
					//assume currSelection.Points > 1, since == 1 is handled above
					if( currSelection.IsOutstanding )
					{
						m_selectedAbilities.Add( ability );
						
						if( currSelection != null )
							currSelection.SelectedAbilities.Add( ability );
						
						OnAbilitySelected.Trigger( ability );
					}
				}
				
				RefreshNextPrevious();
				
				// True means a current step existed, not that the ability was added.
				return true;
			}
			
			return false;
		}
		
		public bool DeselectAbility( UnlockableAbility ability )
		{
			var currSelection = CurrentSelectionState;
			if( currSelection != null )
			{
				// In multi-pick steps the first pick cannot be removed while the second one names
				// it as its required ability. Example: picks [A, B] where B requires A;
				// deselecting A returns false and changes nothing, deselecting B succeeds.
				if( currSelection.Points > 1 && currSelection.SelectedAbilities.Count > 1 )
				{

					if( currSelection.SelectedAbilities[0] == ability && currSelection.SelectedAbilities[1].Prerequisites.RequiresAbility.ID == ability.AddAbilityID )
					{
						return false; //exit early before deselecting if trying to deselect ability that is required by another ability it has
					}
				}

				//remove ability
				currSelection.SelectedAbilities.Remove ( ability );
			}

			// The deselected event fires only when the flat list actually held the ability;
			// otherwise only the refresh below runs.
			bool exitValue = m_selectedAbilities.Remove( ability );
			
			if( exitValue )
			{
				OnAbilityDeselected.Trigger( ability );
			}
			
			RefreshNextPrevious();
			
			return exitValue;
		}
		
	}
}
