/*
 * Shows a summary of the character being created: a name and level line, classes with subclasses
 * and power sources, race and subrace, culture and background, and health, accuracy and defense
 * figures. The figures come from CharacterStats, so it builds a scratch CharacterStatsMutable and
 * Equipment on its own game object, fills them from the creation data with ApplyTo, and reads the
 * values back. UpdateSummary runs on every enable and rebuilds that scratch object before the
 * label updates, which read SelectedObject. Labels are built from GuiStringTable format strings
 * and tooltipped icons.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UICharacterCreationSummary : UICharacterCreationElement, ISelectAnObject<CharacterStats>
    {
        [Header("Primary Info")]
        [SerializeField]
        private TextMeshPro m_nameLabel;

        #region Class UI
        [SerializeField]
        private TextMeshPro m_powerSourceLabel;
        [SerializeField]
        private TextMeshPro m_firstClassLabel;
        [SerializeField]
        private TextMeshPro m_secondClassLabel;
        #endregion

        [SerializeField]
        private TextMeshPro m_raceLabel;

        [SerializeField]
        private TextMeshPro m_backgroundLabel;

        [Header("Health")]
        [SerializeField]
        private TextMeshPro m_healthLabel;

        [Header("Accuracy")]
        [SerializeField]
        private TextMeshPro m_mainHandAccuracyLabel;
        [SerializeField]
        private TextMeshPro m_offHandAccuracyLabel;

        [Header("Defenses")]
        [SerializeField]
        private TextMeshPro m_deflectionLabel;
        [SerializeField]
        private TextMeshPro m_deflectionValueLabel;
        [SerializeField]
        private TextMeshPro m_fortitudeLabel;
        [SerializeField]
        private TextMeshPro m_fortitudeValueLabel;
        [SerializeField]
        private TextMeshPro m_reflexLabel;
        [SerializeField]
        private TextMeshPro m_reflexValueLabel;
        [SerializeField]
        private TextMeshPro m_willLabel;
        [SerializeField]
        private TextMeshPro m_willValueLabel;

        // we always need this one
        private Equipment m_equipmentComponent;

        /// <summary>
        /// Scratch stats component, destroyed and replaced on each refresh by UpdateSelectedObject.
        /// </summary>
        private CharacterStatsMutable m_characterStatsMutable;

        private readonly OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        #region tooltips

        private void UpdateName()
        {
            // The level is written as an ordinal together with the class title, and that text then
            // follows the character name.
            string levelText = GuiStringTable.Format(1485, Ordinal.Get(SelectedObject.Level), SelectedObject.CharacterClassTitle);

            const int levelAndClassesFormat = 3505;
            m_nameLabel.text = GuiStringTable.Format(levelAndClassesFormat, m_character.Name, levelText);
        }

        private void UpdateSubclass()
        {
            const int classFormat = 3504;
            const int powerSourceFormat = 451;

            CharacterClassGameData[] classes = m_character.ClassSelections;

            // We always have at least one valid ability class, so lets start with that
            CharacterClassGameData firstClass = classes[0];
            // A subclass that is empty or equal to the global NoneSubclass counts as none, so only
            // the class icon and name are shown.
            CharacterSubClassGameData firstSubclass = m_character.GetSubClass(firstClass);
            if (GlobalReferencesGameData.Instance.NoneSubclass == firstSubclass || DataObject.IsNullOrEmpty(firstSubclass))
            {
                m_firstClassLabel.text = GetTooltippedGameDataIcon(firstClass) + " " + firstClass.GetDisplayName();
            }
            else
            {
                m_firstClassLabel.text = GuiStringTable.Format(classFormat, GetTooltippedGameDataIcon(firstClass) + " " + firstClass.GetDisplayName(), firstSubclass.GetDisplayName());
            }

            // only show the second class label for multiclass characters
            m_secondClassLabel.gameObject.SetActive(m_character.IsMulticlassCharacter && !DataObject.IsNullOrEmpty(classes[1]));

            // The second label is filled only for a multiclass character whose slot 1 holds a
            // class; otherwise it was just hidden and keeps its old text.
            if (m_character.IsMulticlassCharacter && !DataObject.IsNullOrEmpty(classes[1]))
            {
                CharacterClassGameData secondClass = classes[1];
                CharacterSubClassGameData secondSubclass = m_character.GetSubClass(secondClass);
                if (GlobalReferencesGameData.Instance.NoneSubclass == secondSubclass || DataObject.IsNullOrEmpty(secondSubclass))
                {
                    m_secondClassLabel.text = GetTooltippedGameDataIcon(secondClass) + " " + secondClass.GetDisplayName();
                }
                else
                {
                    m_secondClassLabel.text = GuiStringTable.Format(classFormat, GetTooltippedGameDataIcon(secondClass) + " " + secondClass.GetDisplayName(), secondSubclass.GetDisplayName());
                }
                // With two classes, both power pools go into one format string; a single class
                // shows only its own pool.
                m_powerSourceLabel.text = GuiStringTable.Format(powerSourceFormat, firstClass.GetPowerPoolIconSpriteTag() + " " + firstClass.GetPowerPoolName(), secondClass.GetPowerPoolIconSpriteTag() + " " + secondClass.GetPowerPoolName());
            }
            else
            {
                m_powerSourceLabel.text = firstClass.GetPowerPoolIconSpriteTag() + " " + firstClass.GetPowerPoolName();
            }
        }

        private void UpdateSubrace()
        {
            const int subraceFormat = 3504;

            RaceGameData race = m_character.Race;
            SubraceGameData subrace = m_character.Subrace;

            // Unlike the class lines, the subrace name is always appended, with no
            // NoneSubclass-style fallback.
            m_raceLabel.text = GuiStringTable.Format(subraceFormat, GetTooltippedGameDataIcon(race) + " " + race.GetDisplayName(), subrace.GetDisplayName());
        }

        private void UpdateBackground()
        {
            CultureGameData culture = m_character.Culture;
            BackgroundGameData background = m_character.Background;
            const int backgroundFormat = 3505;

            // The culture supplies the icon and first part, and the background supplies the second
            // part.
            m_backgroundLabel.text = GuiStringTable.Format(backgroundFormat, GetTooltippedGameDataIcon(culture) + " " + culture.GetDisplayName(), background.GetDisplayName());
        }

        private string GetTooltippedGameDataIcon(IAbilityTooltipContent gameData)
        {
            // Builds an inline icon tag from the data's sprite name that carries the data as its
            // tooltip content.
            return TextUtils.GetTooltippedIcon(gameData.GetSpriteIcon().SpriteName, gameData, Gender.Neuter);
        }
        #endregion

        private void UpdateStats()
        {
            // Cached health is reset first so the maximum health reflects the freshly applied
            // creation data.
            SelectedObject.ResetCachedHealth();

            m_healthLabel.text = GuiStringTable.Format(451, FloatUtils.ToStringObfuscate(SelectedObject.GetMaxHealth(), "#0"),
                FloatUtils.ToStringObfuscate(SelectedObject.GetMaxHealth(), "#0"));
            // Accuracy is computed for the attacks held by the Equipment component;
            // m_characterEquipment adds one if it is missing.
            m_mainHandAccuracyLabel.text = IntUtils.ToStringObfuscate(SelectedObject.CalculateAccuracyForUi(m_characterEquipment.PrimaryAttack));
            m_offHandAccuracyLabel.text = IntUtils.ToStringObfuscate(SelectedObject.CalculateAccuracyForUi(m_characterEquipment.SecondaryAttack));
            // Each defense gets an icon-and-name label plus a separate value label.
            m_deflectionLabel.text = UICharacterStatIconGetter.GetDefenseTypeSpriteTag(DefenseType.Deflect) + " " + GuiStringTable.GetDefenseTypeDatabaseString(DefenseType.Deflect);
            m_deflectionValueLabel.text = IntUtils.ToStringObfuscate(SelectedObject.CalculateDefense(DefenseType.Deflect));
            m_fortitudeLabel.text = UICharacterStatIconGetter.GetDefenseTypeSpriteTag(DefenseType.Fortitude) + " " + GuiStringTable.GetDefenseTypeDatabaseString(DefenseType.Fortitude);
            m_fortitudeValueLabel.text = IntUtils.ToStringObfuscate(SelectedObject.CalculateDefense(DefenseType.Fortitude));
            m_reflexLabel.text = UICharacterStatIconGetter.GetDefenseTypeSpriteTag(DefenseType.Reflex) + " " + GuiStringTable.GetDefenseTypeDatabaseString(DefenseType.Reflex);
            m_reflexValueLabel.text = IntUtils.ToStringObfuscate(SelectedObject.CalculateDefense(DefenseType.Reflex));
            m_willLabel.text = UICharacterStatIconGetter.GetDefenseTypeSpriteTag(DefenseType.Will) + " " + GuiStringTable.GetDefenseTypeDatabaseString(DefenseType.Will);
            m_willValueLabel.text = IntUtils.ToStringObfuscate(SelectedObject.CalculateDefense(DefenseType.Will));
        }

        private Equipment m_characterEquipment
        {
            get
            {
                // Uses Unity's object test, so a destroyed component also counts as missing and is
                // added again.
                if (!m_equipmentComponent)
                {
                    m_equipmentComponent = ResourceManager.AddComponent<Equipment>(gameObject);
                }

                return m_equipmentComponent;
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            UpdateSummary();
        }

        #region controller

        /// <summary>
        /// Gets the data for the selected object.
        /// </summary>
        public CharacterStats SelectedObject
        {
            get
            {
                // Builds the scratch stats on first access; Unity's object test also treats a
                // destroyed component as absent.
                if (!m_characterStatsMutable)
                {
                    UpdateSelectedObject();
                }
                return m_characterStatsMutable;
            }
        }

        public OnyxEvent OnSelectedObjectChanged
        {
            get { return m_onSelectedObjectChanged; }
        }
        #endregion

        private void UpdateSelectedObject()
        {
            // clean up previous creations
            if (m_characterStatsMutable)
            {
                // The old scratch components are removed before the new pair is added, so the game
                // object does not keep duplicate stats or equipment.
                ResourceManager.DestroyComponentImmediate(m_characterStatsMutable);
                ResourceManager.DestroyComponentImmediate(m_equipmentComponent);
            }

            // make a new one!
            m_characterStatsMutable = ResourceManager.AddComponent<CharacterStatsMutable>(gameObject);
            m_equipmentComponent = ResourceManager.AddComponent<Equipment>(gameObject);

            // Keeps the scratch character's abilities out of the ability manager and marks it as a
            // party member before the creation data is applied.
            m_characterStatsMutable.AbilityList.ShouldRegisterAbilitiesWithAbilityManager = false;
            m_characterStatsMutable.IsPartyMember = true;

            // fill up with character data
            m_character.ApplyTo(UISingletonHudWindow<UICharacterCreationManager>.Instance.CreationType,
                gameObject,
                false, false, true, CharacterCreationValueType.All);

            // apply the attack attachment
            m_characterStatsMutable.HandleAttackMeleeAttachment(false);

            // Listeners are told only after the data and the attack attachment have been applied.
            OnSelectedObjectChanged.Trigger();
        }

        private void UpdateSummary()
        {
            // Rebuilds the scratch stats first; every label update that follows reads from them.
            UpdateSelectedObject();
            UpdateName();
            UpdateStats();
            UpdateSubclass();
            UpdateSubrace();
            UpdateBackground();
        }
    }
}
