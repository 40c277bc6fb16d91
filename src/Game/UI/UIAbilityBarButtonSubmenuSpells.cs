/*
 * Shows per-class counters on a spell submenu button, refreshing them on every selection change
 * and every update. Each spellcasting class of the selection fills the next counter slot with its
 * colour and nugget background. When the target index is positive, the slot also shows that
 * class's remaining casts or accrued resource. Unused slots are hidden.
 */
using Onyx;

namespace Game.UI
{
	public class UIAbilityBarButtonSubmenuSpells : UIAbilityBarSubmenuButton
	{
		public UnityEngine.GameObject[] Counters;
		public UIWidget[] Backgrounds;
		public TMPro.TextMeshPro[] Labels;
		protected override void NotifySelectionChanged( CharacterStats selection )
		{
			base.NotifySelectionChanged( selection );
			RefreshLabels();
		}
		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			RefreshLabels();
		}
		private void RefreshLabels()
		{
			var index = 0;
			if( ParentSelector.SelectedObject != null )
			{
				foreach( var classGameData in ParentSelector.SelectedObject.GetClasses() )
				{
					if( DataObject.IsNullOrEmpty( classGameData ) || !classGameData.IsSpellcaster )
						continue;

					Counters[ index ].SetActive( true );

					Labels[ index ].color = classGameData.LightColor.Color();
					if( m_targetIndex > 0 )
					{
						OnyxInt casts;
						if( classGameData.HasAccruedResource )
							casts = ParentSelector.SelectedObject.GetAccruedResource( classGameData);
						else
							casts = ParentSelector.SelectedObject.GetSpellCastsRemaining( classGameData, m_targetIndex );
								
						Labels[ index ].text =  casts.ToStringObfuscate();
					}

					classGameData.GetTabNuggetIcon().CopyDataToSprite( (UISprite)Backgrounds[ index ] );
					index++;
					// Stops when the counters run out, so any further spellcasting classes get no
					// slot.
					if( index >= Counters.Length )
						break;
				}
			}

			// Hides the leftover slots, including all of them when nothing is selected.
			for( ; index < Counters.Length; index++ )
			{
				Counters[ index ].SetActive( false );
			}
		}
	}
}
