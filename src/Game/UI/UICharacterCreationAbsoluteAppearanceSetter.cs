/*
 * Applies one appearance option to the character being created as an absolute model choice and
 * reports it as a body part change. It also shows whether the option is the current model and
 * disables facial hair options for female characters.
 */
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof( UICharacterAppearanceOption ))]
	public class UICharacterCreationAbsoluteAppearanceSetter : UICharacterCreationToggleSetter
	{
		public override void Set()
		{
			if( !Setter.Disabled )
			{
				m_character.SetModel( Setter.Type, Setter.AppearancePath );
				Owner.SignalValueChanged( CharacterCreationValueType.BodyPart );
			}
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			UpdateButtonVisuals();
		}

		private UICharacterAppearanceOption m_setter;
		private UICharacterAppearanceOption Setter { get { if( m_setter == null ) { m_setter = GetComponent< UICharacterAppearanceOption >(); } return m_setter; } }

		protected override bool GetIsSelected()
		{
			return m_character.IsModel( Setter.Type, Setter.AppearancePath );
		}

		public override void SignalValueChanged( CharacterCreationValueType type )
		{
			// The type is a bit flag set, so any change that includes gender re-evaluates the
			// disabled state, and disabled options skip the base refresh.
			if( (type & CharacterCreationValueType.Gender) != 0 )
			{
				Setter.Disabled = (Game.GameData.Gender)m_character.Gender == Game.GameData.Gender.Female && Setter.Type == UICharacterCreationAppearanceSetter.AppearanceType.FacialHair;
			}
			
			if( !Setter.Disabled )
			{
				base.SignalValueChanged( type );
			}
		}
	}
}
