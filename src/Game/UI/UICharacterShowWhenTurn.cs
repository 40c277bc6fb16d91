/*
 * Each frame, sets its widget's alpha to 1 while tactical combat runs and the parent-selected
 * character's AIController holds the turn, and to 0 otherwise.
 */
using UnityEngine;
using Onyx;
using Game.UI;

namespace Game.UI
{
	public class UICharacterShowWhenTurn : UIParentCharacterSelectorListener
	{
		private UIWidget _Widget;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			_Widget = GetComponent< UIWidget >();

		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			if ( TacticalModeManager.IsInTacticalCombat() && ( CharacterObject != null ) )
			{
				AIController actor = ComponentUtils.GetComponent< AIController >( CharacterObject as Component );

				// Without an AIController the alpha keeps whatever value it last had.
				if( actor != null )
				{
					_Widget.alpha = ( ( SingletonBehavior< TacticalModeManager >.Instance.WhoseTurn == actor ) ? 1.0f : 0.0f );
				}
			}
			else
			{
				_Widget.alpha = 0.0f;
			}
		}
	}
} //end namespace Game.UI
