/*
 * One configurable button that writes a single character-creation choice onto the character being
 * edited: gender, race, subrace, culture, background or body type, picked by SetType.
 * GetIsSelected compares the character's current value with this button's value. Set applies the
 * value and signals the owning controller. SetIfUndefined writes a value only where the character
 * has none yet, but always signals. Race, subrace and body type go through static helpers that
 * take the controller, and culture selection is tracked in a static pending culture shared by
 * every instance.
 */
using System;
using System.Linq;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    [AddComponentMenu("Scripts/Game/UI/CharacterCreation/UICharacterCreationEnumSetter")]
    public class UICharacterCreationEnumSetter : UICharacterCreationToggleSetter
    {
        public static Race[] ValidRacialBodyTypes = { Game.GameData.Race.Human, Game.GameData.Race.Aumaua, Game.GameData.Race.Dwarf, Game.GameData.Race.Elf, Game.GameData.Race.Orlan };

        public enum EnumType
        {
            Gender = 0,
            PendingClass = 1,
            Race = 2,
            Subrace = 3,
            Culture = 4,
            Background = 5,
            BodyType = 6,
            VoiceType = 7,
            [Obsolete("Uses subclasses now")]
            OBSOLETE_Deity = 8,
            [Obsolete("Uses subclasses now")]
            OBSOLETE_Religion = 9,
            [Obsolete("Use UICharacterCreationAbilitySetter")]
            OBSOLETE_Ability = 10,
            Skill = 11,
            Subclass = 12,

            Count = 13,
        }
        /// <summary>
        /// Chooses which of the data fields below is used; the others are ignored.
        /// </summary>
        public EnumType SetType = EnumType.Gender;
        public RaceGameData Race;
        public SubraceGameData Subrace;
        public RaceGameData RacialBodyType;
        public GenderGameData Gender;
        public CultureGameData Culture;
        public BackgroundGameData Background;
        [SerializeField] private TextMeshPro m_label;
        [SerializeField] private UISprite m_icon;
        /// <summary>
        /// Static, so it is shared across all instances and outlives any one character; culture
        /// buttons compare against it for selection.
        /// </summary>
        public static CultureGameData s_PendingCulture = CultureGameData.Empty;

        protected override bool GetIsSelected()
        {
            switch (SetType)
            {
                case EnumType.Gender:
                    return (m_character.Gender == Gender);
                case EnumType.Race:
                    return (m_character.Race == Race);
                case EnumType.Subrace:
                    return (m_character.Subrace == Subrace);
                case EnumType.Culture:
                    return (s_PendingCulture == Culture);
                case EnumType.Background:
                    return (m_character.Background == Background);
                case EnumType.BodyType:
                    // RaceGameData is converted to the Race enum before it is compared with the
                    // stored body type.
                    return m_character.RacialBodyType == (Race)RacialBodyType;
                case EnumType.VoiceType:
                    // Voice buttons never report as selected.
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Each case writes only when the character's value is empty, but always signals the
        /// controller so dependent widgets refresh.
        /// </summary>
        public override void SetIfUndefined()
        {
            switch (SetType)
            {
                case EnumType.Gender:
                    if(DataObject.IsNullOrEmpty(m_character.Gender))
                    {
                        m_character.Gender = Gender;
                    }
                    Owner.SignalValueChanged(CharacterCreationValueType.Gender);
                    break;
                case EnumType.Race:
                    if (DataObject.IsNullOrEmpty(m_character.Race))
                    {
                        // Choosing a race also clears the subrace, so a subrace from another race
                        // is not kept.
                        m_character.Race = Race;
                        m_character.Subrace = SubraceGameData.Empty;
                    }
                    Owner.SignalValueChanged(CharacterCreationValueType.Race);
                    break;
                case EnumType.Subrace:
                    if (DataObject.IsNullOrEmpty(m_character.Subrace))
                    {
                        // The subrace is restored from the manager's memory of the last subrace
                        // picked for this race.
                        m_character.Subrace = UISingletonHudWindow<UICharacterCreationManager>.Instance.GetLastPickedSubraceForRace(m_character.Race);
                    }
                    Owner.SignalValueChanged(CharacterCreationValueType.Subrace);
                    break;
                case EnumType.Culture:
                    if(DataObject.IsNullOrEmpty(s_PendingCulture))
                    {
                        s_PendingCulture = Culture;
                        m_character.Culture = s_PendingCulture;
                        m_character.Background = BackgroundGameData.Empty;
                    }
                    Owner.SignalValueChanged(CharacterCreationValueType.Culture);
                    break;
                case EnumType.Background:
                    if(DataObject.IsNullOrEmpty(m_character.Background))
                    {
                        CultureGameData culture = m_character.Culture;
                        // Takes the culture's first background, so the culture must offer at least
                        // one.
                        m_character.Background = culture.CharacterCreationBackgrounds[0];
                    }
                    Owner.SignalValueChanged(CharacterCreationValueType.Background);
                    break;
                case EnumType.BodyType:
                    // The enum's default value stands for no body type chosen.
                    if (m_character.RacialBodyType == default(Race))
                    {
                        m_character.RacialBodyType = (Race)RacialBodyType;
                    }
                    Owner.SignalValueChanged(CharacterCreationValueType.BodyType);
                    break;
                case EnumType.VoiceType:
                    break;
                default:
                    break;
            }
        }

        public override void Set()
        {
            switch (SetType)
            {
                case EnumType.Gender:
                    // Changing gender resets the appearance to defaults before widgets refresh,
                    // then the description panel shows the chosen gender.
                    m_character.Gender = Gender;
                    m_character.SetDefaultAppearance();
                    Owner.SignalValueChanged(CharacterCreationValueType.Gender);
                    Owner.DescriptionWindow.Set(Gender);
                    break;
                case EnumType.Race:
                    SetRace(Owner, Race);
                    break;
                case EnumType.Subrace:
                    SetSubRace(Owner, Subrace);
                    break;
                case EnumType.Culture:
                    // Picking a culture empties the background, since backgrounds are listed per
                    // culture.
                    s_PendingCulture = Culture;
                    m_character.Culture = Culture;
                    m_character.Background = BackgroundGameData.Empty;
                    Owner.SignalValueChanged(CharacterCreationValueType.Culture);
                    break;
                case EnumType.Background:
                    m_character.Background = Background;
                    Owner.SignalValueChanged(CharacterCreationValueType.Background);
                    break;
                case EnumType.BodyType:
                    SetBodyType(Owner, (Race)RacialBodyType);
                    break;
                case EnumType.VoiceType:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fills the label with the content's name in the form for the selected character's gender
        /// and copies the content's icon onto the sprite. Content that lacks either interface
        /// leaves that part unchanged.
        /// </summary>
        public void SetDisplayContent(object content)
        {
            IDisplayName content1 = content as IDisplayName;
            if (m_label != null && content1 != null)
                m_label.text = content1.GetName((Gender)Owner.SelectedObject.Gender);
            IIcon content2 = content as IIcon;
            if (m_icon != null && content2 != null)
                content2.GetSpriteIcon().CopyDataToSprite(m_icon);
        }

        public static void SetRace(UICharacterCreationController controller, RaceGameData race)
        {
            // A different race first empties the subrace, then the race's last picked subrace is
            // assigned. Body type follows the race, except that Godlike uses Human: Elf gives an
            // Elf body, Godlike a Human body.
            if (controller.SelectedObject.Race != race)
                controller.SelectedObject.Subrace = SubraceGameData.Empty;
            controller.SelectedObject.Race = race;
            controller.SelectedObject.Subrace = UISingletonHudWindow<UICharacterCreationManager>.Instance.GetLastPickedSubraceForRace(race);
            controller.SelectedObject.RacialBodyType = (Race)race == Game.GameData.Race.Godlike ? Game.GameData.Race.Human : (Race)race;
            // Appearance defaults are taken from that remembered subrace and the current gender.
            controller.SelectedObject.SetDefaultAppearance(UISingletonHudWindow<UICharacterCreationManager>.Instance.GetLastPickedSubraceForRace(race), (Gender)controller.SelectedObject.Gender);
            controller.SignalValueChanged(CharacterCreationValueType.Race);
        }

        public static void SetSubRace(UICharacterCreationController controller, SubraceGameData subrace)
        {
            // Throws when the subrace is not one of the current race's creation subraces, so the
            // race must be set first.
            if (!controller.SelectedObject.Race.CharacterCreationSubraces.Contains(subrace))
                throw new ArgumentException("Cannot set a subrace that doesn't belong to the current race!");
            controller.SelectedObject.Subrace = subrace;
            // Remembered per race, so switching race and back restores this subrace.
            UISingletonHudWindow<UICharacterCreationManager>.Instance.SetLastPickedSubraceForRace(controller.SelectedObject.Race, subrace);
            controller.SelectedObject.SetDefaultAppearance();
            controller.SignalValueChanged(CharacterCreationValueType.Subrace);
        }

        public static void SetBodyType(UICharacterCreationController controller, Race bodyType)
        {
            // Only the body type changes; appearance is not reset here.
            controller.SelectedObject.RacialBodyType = bodyType;
            controller.SignalValueChanged(CharacterCreationValueType.BodyType);
        }
    }
}
