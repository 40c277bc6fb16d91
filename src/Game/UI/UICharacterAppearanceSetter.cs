/*
 * Applies the appearance choice held by the sibling UICharacterAppearanceOption to the character
 * being edited and keeps that option's disabled and toggle look in step. A click sends the type
 * and path to a parent customize manager if one exists, otherwise to an NPC instance's appearance,
 * otherwise to a character-creation object. GetIsSelected uses the same precedence to decide
 * whether this option is the current one. UpdateState runs on enable, start, reload and after
 * every accepted click, first recomputing the gender-based disable and then the toggle state.
 */
using Game.GameData;
using System.IO;
using UnityEngine;
using Onyx;

namespace Game.UI {
	[RequireComponent( typeof( UICharacterAppearanceOption ) )]
	[ClassTooltip ("Sets the parent character's appearance to use the model specified by the attached UICharacterAppearanceOption.")]
	public class UICharacterAppearanceSetter : UIParentCharacterSelectorListener {
		private UICharacterAppearanceOption m_setter;
		/// <summary>
		/// Looked up on first use and cached; the RequireComponent attribute keeps the component
		/// present on the same GameObject.
		/// </summary>
		private UICharacterAppearanceOption Setter {
			get {
				if( m_setter == null ) {
					m_setter = GetComponent<UICharacterAppearanceOption>();
				}
				return m_setter;
			}
		}

		private UICharacterCustomizeManager m_parentCustomizeManager;

		protected override void OnyxAwake() {
			base.OnyxAwake();

			// Found once on awake. When a customize manager exists, clicks and selection checks go
			// only through it and the selectors are ignored.
			m_parentCustomizeManager = GetComponentInParent<UICharacterCustomizeManager>();
		}

		protected override void OnyxEnable() {
			base.OnyxEnable();

			UpdateState();
		}

		protected override void OnyxStart() {
			base.OnyxStart();

			UpdateState();
		}

		private void OnClick() {
			// Clicks on a disabled option, such as facial hair for a female character, do nothing,
			// not even a visual refresh.
			if( !Setter.Disabled ) {
				if( m_parentCustomizeManager != null ) {
					m_parentCustomizeManager.SetVisualData( Setter.Type, Setter.AppearancePath );
				}
				else if( ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null ) {
					NPCAppearance appearance = ParentInstanceSelector.SelectedObject.GetComponent<NPCAppearance>();
					if( appearance != null ) {
						appearance.SetVisualData( Setter.Type, ResourceManager.LoadAsset( Setter.AppearancePath, AssetBundleHint.Items, false, RootObjectContainer.ContainerType.LocalScene ) as CharacterModelVisualData );
						// The model data is set first, and the appearance is then rebuilt by a
						// coroutine running on the NPC's own component.
						appearance.StartCoroutine( appearance.GenerateRoutine() );
					}				
				}
				else if( ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null ) {
					ParentCreationSelector.SelectedObject.SetModel( Setter.Type, Setter.AppearancePath );
				}
				
				UpdateState();
			}
		}

		protected override void ReloadCharacter() {
			base.ReloadCharacter();

			UpdateState();
		}

		private void UpdateState() {
			Gender gender = Gender.Neuter;
			if( ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null ) {
				gender = ParentInstanceSelector.SelectedObject.Gender;
			}
			else if( ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null ) {
				gender = (Gender)ParentCreationSelector.SelectedObject.Gender;
			}
			else if( ParentDataSelector != null && ParentDataSelector.SelectedObject != null ) {
				gender = ParentDataSelector.SelectedObject.Gender;
			}

			// Same rule as the option's own reload: only facial hair is disabled, and only when
			// the resolved gender is Female.
			Setter.Disabled = (gender == Gender.Female && Setter.Type == UICharacterCreationAppearanceSetter.AppearanceType.FacialHair);

			UpdateButtonVisuals();
		}

		private bool GetIsSelected() {
			if( m_parentCustomizeManager != null ) {
				return m_parentCustomizeManager.IsVisualData( Setter.Type, Setter.AppearancePath );
			}
			else if( ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null ) {
				NPCAppearance appearance = ParentInstanceSelector.SelectedObject.GetComponent<NPCAppearance>();
				if( appearance == null ) {
					return false;
				}
				else {
					CharacterModelVisualData data = appearance.GetAppearancePiece( Setter.Type ).modelVisualData;
					if( data == null ) {
						return false;
					}
					else {
						string dataName = data.name;
						// The stored asset name is compared with the path's file name minus
						// extension, ignoring case. For example, a path ending in Head_03.asset
						// matches an asset named head_03.
						return dataName.Equals(Path.GetFileNameWithoutExtension( Setter.AppearancePath ), System.StringComparison.OrdinalIgnoreCase);
					}
				}
			}
			else if( ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null ) {
				return ParentCreationSelector.SelectedObject.IsModel( Setter.Type, Setter.AppearancePath );
			}
			else {
				return false;
			}
		}

		private void UpdateButtonVisuals() {
			bool selected = GetIsSelected();

			UIImageButtonRevised ibr = GetComponent<UIImageButtonRevised>();
			if( ibr ) {
				ibr.SetToggleState( selected );
			}

			UIMultiSpriteImageButton msb = GetComponent<UIMultiSpriteImageButton>();
			if( msb ) {
				msb.SetToggleState( selected );
			}
		}
	}
}
