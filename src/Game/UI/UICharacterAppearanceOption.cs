/*
 * Represents one selectable appearance choice in a character customization list. Assigning
 * AppearancePath loads the model data to show its thumbnail and, for head options, builds a
 * numbered label. Disabled pushes a locked look onto whichever button components share the
 * GameObject. When the parent character reloads, the option reads the gender from the first parent
 * selector that has a selection and disables facial hair choices for female characters.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI {
	public class UICharacterAppearanceOption : UIParentCharacterSelectorListener {
		public UICharacterCreationAppearanceSetter.AppearanceType Type { get; set; }

		[SerializeField]
		private UITexture m_thumbnail;

		[SerializeField]
		private TMPro.TextMeshPro m_label;

		private string m_appearancePath = string.Empty;
		public string AppearancePath {
			get { return m_appearancePath; }
			set {
				m_appearancePath = value;
				// A null or empty path only replaces the stored value and leaves the thumbnail and
				// label as they were.
				if( !string.IsNullOrEmpty( m_appearancePath ) ) {
					if( m_thumbnail != null ) {
						var modelData = ResourceManager.LoadAsset( m_appearancePath, AssetBundleHint.Items, false, RootObjectContainer.ContainerType.LocalScene ) as CharacterModelVisualData;
						// A path that loads nothing, or loads an asset that is not
						// CharacterModelVisualData, clears the thumbnail.
						m_thumbnail.mainTexture = modelData == null ? null : modelData.CharacterCreationThumbnail;
					}

					if( Type == UICharacterCreationAppearanceSetter.AppearanceType.Head && m_label != null ) {
						// hack to reuse the "Navigation" string as a generic "put this string with the first arg being a spot in a list and the second being a tint color ID"
						m_label.text = GuiStringTable.Format( 2430, new object[] { GuiStringTable.GetText( 342 ), transform.GetSiblingIndex() } );
					}
				}
			}
		}

		private bool m_disabledFlag;

		public bool Disabled {
			get { return m_disabledFlag; }
			set {
				m_disabledFlag = value;

				UIImageButtonRevised ibr = GetComponent<UIImageButtonRevised>();
				if( ibr ) {
					ibr.OverrideDisabled = m_disabledFlag;
				}
				UIMultiSpriteImageButton msb = GetComponent<UIMultiSpriteImageButton>();
				if( msb ) {
					msb.SetAppearEnabled( !m_disabledFlag );
				}
			}
		}

		protected override void ReloadCharacter() {
			base.ReloadCharacter();

			// Selectors are tried in the order instance, creation, data. With none selected the
			// gender stays Neuter, so nothing is disabled.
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

			this.Disabled = (gender == Gender.Female && Type == UICharacterCreationAppearanceSetter.AppearanceType.FacialHair);
		}
	}
}
