/*
 * Drives the ability tree panel for one character class. It exposes the chosen class and, looked
 * up on the character, that class's subclass as two selectable values, each with its own change
 * event. Each time it is enabled it rebuilds the power-level background rows through the row
 * populator.
 */
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.UI
{
	public class UICharacterCreationAbilityTree : UIParentCharacterSelectorListener, ISelectAnObjectMutable< CharacterClassGameData >, ISelectAnObject< CharacterSubClassGameData >
	{
		[SerializeField] UICharacterCreationAbilityTreeRowPopulator m_rowPopulator;
	
		public CharacterClassGameData SelectedObject
		{
			get { return m_selectedObject; }
			set
			{
				if( m_selectedObject != value )
				{
					m_selectedObject = value;
					// Both events fire because the subclass is derived from the selected class, so
					// listeners of either value must refresh.
					m_onSelectedClassObjectChanged.Trigger();
					m_onSelectedSubclassObjectChanged.Trigger();
				}
			}
		}
		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedClassObjectChanged; } }

		CharacterSubClassGameData ISelectAnObject< CharacterSubClassGameData >.SelectedObject
		{
			get
			{
				IHasCharacterClasses classHolder = CharacterObject as IHasCharacterClasses;
				if( classHolder != null )
				{
					return classHolder.GetSubClass( SelectedObject );
				}
				
				return CharacterSubClassGameData.Empty;
			}
		}
		OnyxEvent ISelectAnObject< CharacterSubClassGameData >.OnSelectedObjectChanged { get { return m_onSelectedSubclassObjectChanged; } }

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			UpdateRows();
		}

		protected void UpdateRows()
		{
			// Outside level-up the current level stays at 10, above every row built, so every row
			// draws as reached and none as new.
			int maxPowerLevel = 10;
			bool hasTenthLevelLock = false;
			bool isMulticlassed = false;
			IHasCharacterClasses classHolder = CharacterObject as IHasCharacterClasses;
			if( ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null )
			{
				classHolder = ParentCreationSelector.SelectedObject;
			}

			if( classHolder != null
				&& ( UISingletonHudWindow< UIAbilitySelectionManager >.Instance.CurrentDisplayType == UIAbilitySelectionManager.DisplayType.LevelUp ) )
			{
				maxPowerLevel = classHolder.GetClassPowerLevel( SelectedObject );
				hasTenthLevelLock = classHolder.DoesPowerLevelIncreasesAtCurrentLevel();
				isMulticlassed = classHolder.IsMulticlassed();
			}

			// Old rows are cleared first so that repeated enables do not stack extra rows.
			m_rowPopulator.ClearClones();
			// Rows 0 to 9 are built, and the class power level becomes the current level: a
			// level-up at power level 3 marks row 3 as new, rows 1 and 2 as reached and rows 4 to
			// 9 as unreached.
			m_rowPopulator.Set( 9, maxPowerLevel, hasTenthLevelLock, isMulticlassed );
		}

		CharacterClassGameData m_selectedObject;
		OnyxEvent m_onSelectedClassObjectChanged = new OnyxEvent();
		OnyxEvent m_onSelectedSubclassObjectChanged = new OnyxEvent();
	}
}
