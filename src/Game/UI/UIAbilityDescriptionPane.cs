/*
 * Shows one unlockable ability: its name, flavor text, stat block and an active or passive icon.
 * Setting SelectedObject fills the labels first and then fires the change event, so listeners see
 * a pane that is already updated. The stat block is built for the Character held by the
 * UIAbilitySelectionManager singleton. OnyxDisable hides the divider and both icon frames, and
 * only the next assignment turns them back on.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.UI
{
	public class UIAbilityDescriptionPane : OnyxBehavior, ISelectAnObjectMutable<UnlockableAbility>
	{
		public GameObject ActiveAbilityIcon;
		public UIImageButtonRevised ActiveAbilitySprite;
		public GameObject PassiveAbilityIcon;
		public UIImageButtonRevised PassiveAbilitySprite;
		public GameObject SubheaderDivider;
		public TMPro.TextMeshPro NameLabel;
		public TMPro.TextMeshPro EffectLabel;
		public TMPro.TextMeshPro DescriptionLabel;

		#region ISelectAObject Implementation
		private UnlockableAbility m_selectedObject = null;
		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public UnlockableAbility SelectedObject
		{
			get { return m_selectedObject; }
			set
			{
				// Callers must assign a non-null ability, since PopulateDescriptionPane reads it
				// with no check.
				m_selectedObject = value;
				PopulateDescriptionPane( m_selectedObject );
				m_onSelectedObjectChanged.Trigger();	
			}
		}

		OnyxEvent ISelectAnObject<UnlockableAbility>.OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }
		#endregion

		// HACK For some reason NGUI codepath doesn't hide these...
		protected override void OnyxDisable()
		{
			SubheaderDivider.SetActive( false );
			ActiveAbilityIcon.SetActive( false );
			PassiveAbilityIcon.SetActive( false );

			base.OnyxDisable();
		}
		
		private void PopulateDescriptionPane( UnlockableAbility ability )
		{
			NameLabel.text = ability.GetName();
			DescriptionLabel.text = ability.GetFlavorTextObfuscated();

			// Hacking to get the proper stats template...
			var player = UIAbilitySelectionManager.Instance.Character;
			// Without a character the effect label is cleared rather than keeping the last
			// ability's stats.
			EffectLabel.text = player == null ? string.Empty : ability.GetStatBlock( player );

			SubheaderDivider.SetActive( true );

			// Only GenericAbilityGameData abilities update the icon; for others the icon frames
			// keep their previous state.
			var genAbility = ability.AddAbility as GenericAbilityGameData;
			if( genAbility != null )
			{
				var abilitySprite = genAbility.IsPassive ? PassiveAbilitySprite : ActiveAbilitySprite;
				abilitySprite.UpdateImage();

                InGameHUD.SetWidgetIcon(null, abilitySprite.GetComponent<UISprite>(), ability);

				abilitySprite.UpdateImage();

				ActiveAbilityIcon.SetActive( !genAbility.IsPassive );
				PassiveAbilityIcon.SetActive(  genAbility.IsPassive );
			}
		}
	}
}
