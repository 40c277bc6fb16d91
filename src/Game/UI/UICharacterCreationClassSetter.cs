/*
 * A toggle that offers one class for one class slot of the character being created; m_classIndex
 * picks the slot, and slot 0 is read as the primary class by the hybrid-title and subclass code.
 * Picking the toggle replaces the slot's class, raises that class's level, assigns a default
 * subclass, signals the owner, fires OnClassSet and shows the class description. Assigning a class
 * through SelectedObject fires a change event and reformats the label; for a later slot of a
 * multiclass character, the label shows the hybrid title formed with slot 0's class. The explicit
 * IMonoBehaviour members pass straight through to the Unity component.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using System;
    using System.Collections.ObjectModel;

    public class UICharacterCreationClassSetter : UICharacterCreationToggleSetter, ISelectAnObjectMutable<CharacterClassGameData>, ISelectAnObject<CharacterClassGameData>, IMonoBehaviour
    {
        [UnityEngine.SerializeField]
        private DatabaseStringLabel m_label;
        /// <summary>
        /// This is the slot index into ClassSelections. An index past the end of the array means
        /// the setter is never selected and SetIfUndefined does nothing.
        /// </summary>
        [UnityEngine.SerializeField]
        private int m_classIndex;
        private CharacterClassGameData m_class;
        private UIMultiSpriteImageButton m_button;
        /// <summary>
        /// The first event fires when the offered class changes; OnClassSet fires with this setter
        /// after a pick.
        /// </summary>
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
        private OnyxEvent<UICharacterCreationClassSetter> m_onClassSet = new OnyxEvent<UICharacterCreationClassSetter>();

        public CharacterClassGameData SelectedObject
        {
            get
            {
                return this.m_class;
            }
            // The name suffix and the change event happen only for a different value, but the
            // label is reformatted on every assignment, including a repeat of the same class.
            set
            {
                if (this.m_class != value)
                {
                    this.m_class = value;
                    base.name = base.name + "_" + this.m_class.GetDisplayName();
                    this.OnSelectedObjectChanged.Trigger();
                }
                this.RefreshLabelFormatting();
            }
        }

        public OnyxEvent OnSelectedObjectChanged
        {
            get
            {
                return this.m_onSelectedObjectChanged;
            }
        }

        public OnyxEvent<UICharacterCreationClassSetter> OnClassSet
        {
            get
            {
                return this.m_onClassSet;
            }
        }

        protected override bool GetIsSelected()
        {
            // Selected only when the slot index is in range and that slot holds exactly this
            // class.
            return ((this.SelectedObject != null) && ((this.m_classIndex < this.m_character.ClassSelections.Length) && (this.m_character.ClassSelections[this.m_classIndex] == this.SelectedObject)));
        }

        /// <summary>
        /// Fills the slot only when it exists and is still empty, so an existing pick is kept.
        /// </summary>
        public override void SetIfUndefined()
        {
            if ((this.m_classIndex < this.m_character.ClassSelections.Length) && DataObject.IsNullOrEmpty(this.m_character.ClassSelections[this.m_classIndex]))
            {
                this.Set();
            }
        }

        /// <summary>
        /// The class and its subclass are written, together with a Subclass signal, before the
        /// Class signal and OnClassSet, so listeners see the complete selection.
        /// </summary>
        public override void Set()
        {
            this.SelectClass(this.SelectedObject);
            base.Owner.SignalValueChanged(CharacterCreationValueType.Class);
            this.OnClassSet.Trigger(this);
            base.Owner.DescriptionWindow.Set(this.SelectedObject);
        }

        /// <summary>
        /// Uses the button on the same object, looked up once and cached. If there is no button,
        /// nothing changes, including the label.
        /// </summary>
        public void SetButtonToggleState(bool active)
        {
            if (this.m_button == null)
            {
                this.m_button = base.GetComponent<UIMultiSpriteImageButton>();
            }
            if (this.m_button)
            {
                this.m_button.IsToggle = active;
                this.m_button.SetToggleState(active);
                this.RefreshLabelFormatting();
            }
        }

        /// <summary>
        /// For a later slot of a multiclass character, the format combines this class's name with
        /// the hybrid title of slot 0's class and this class. It is left empty while slot 0 is
        /// unset, and it is empty for every other case.
        /// </summary>
        private void RefreshLabelFormatting()
        {
            if ((this.m_label == null) || (this.SelectedObject == null))
            {
                return;
            }
            if (this.m_character.IsMulticlassCharacter && (this.m_classIndex > 0))
            {
                if (this.m_character.ClassSelections[0] == null)
                {
                    this.m_label.FormatString = string.Empty;
                    this.m_label.RefreshText();
                    return;
                }
                this.m_label.FormatString = string.Format(GuiStringTable.GetText(0xc71), this.m_class.GetDisplayName(), GuiStringTable.GetText(CharacterProgressionGameData.Instance.GetHybridClassTitleID(this.m_character.ClassSelections[0], this.SelectedObject)));
                this.m_label.RefreshText();
            }
            else
            {
                this.m_label.FormatString = string.Empty;
                this.m_label.RefreshText();
            }
        }

        /// <summary>
        /// Returns the first subclass, in lookup order, whose class is this setter's selected
        /// class. For slot 1 it must also be compatible with the subclass held for slot 0's class.
        /// If none matches, an error is logged and the shared none subclass is returned.
        /// </summary>
        private CharacterSubClassGameData GetFirstSubclass(CharacterClassGameData classGameData)
        {
            ReadOnlyCollection<CharacterSubClassGameData> collection = CustomGameDataLookup.GetAllSubclasses();
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].ForClass.Equals(this.SelectedObject))
                {
                    if (this.m_classIndex == 1)
                    {
                        CharacterSubClassGameData subClass = IHasCharacterClassesUtility.GetSubClass(this.m_character, this.m_character.ClassSelections[0]);
                        if (!CharacterSubClassGameData.SubclassesAreCompatible(subClass, collection[i]))
                        {
                            continue;
                        }
                    }
                    return collection[i];
                }
            }
            UnityEngine.Debug.LogError(string.Format("Error: No subclasses found for class [{0}]", this.SelectedObject.GetDisplayName()));
            return GlobalReferencesGameData.Instance.NoneSubclass;
        }

        private void SelectClass(CharacterClassGameData classData)
        {
            // Clears the slot's previous pick before the new class is written.
            this.m_character.DeselectClass(this.m_classIndex);
            this.m_character.ClassSelections[this.m_classIndex] = classData;
            this.m_character.LastClassSelection = classData;
            // The next line indexes AllClassLevelData by this class, so an entry for it must exist
            // by then.
            IHasCharacterClassesUtility.IncrementClassLevel(this.m_character, classData);
            // Classes that do not require a subclass get the shared none subclass.
            this.m_character.AllClassLevelData[classData].CharacterSubClass = !classData.RequireSubclass ? GlobalReferencesGameData.Instance.NoneSubclass : this.GetFirstSubclass(classData);
            // The Subclass signal is sent here, before Set sends the Class signal.
            base.Owner.SignalValueChanged(CharacterCreationValueType.Subclass);
        }

        /// <summary>
        /// The explicit IMonoBehaviour members forward to the Unity component's own properties.
        /// </summary>
        bool IMonoBehaviour.enabled
        {
            get
            {
                return base.enabled;
            }
            set
            {
                base.enabled = value;
            }
        }

        string IMonoBehaviour.name
        {
            get
            {
                return base.name;
            }
            set
            {
                base.name = value;
            }
        }

        UnityEngine.GameObject IMonoBehaviour.gameObject
        {
            get
            {
                return base.gameObject;
            }
        }

        UnityEngine.Transform IMonoBehaviour.transform
        {
            get
            {
                return base.transform;
            }
        }
    }
}
