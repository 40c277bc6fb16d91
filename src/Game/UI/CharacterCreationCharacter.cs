/*
 * Holds the editable state of a character during creation or level-up: colors, model paths and
 * overrides, class selections, skill picks and ability selections. Identity, class-level,
 * attribute and skill data live in CoreData, and many properties simply forward to it, so CoreData
 * must be assigned before those members are used. GetFrom fills this state from a live character's
 * components, GetAbilitiesFrom rebuilds the ability picks from its ability list, and ApplyTo
 * writes everything back, optionally rebuilding the skeleton, reloading equipment and regenerating
 * the appearance. CalculateAutoGrantAbilities fills AutoGrantedAbilities from progression tables
 * at a chosen level, and GetSelectedAndGrantedAbilities merges those with the player's picks.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI {

	#region CharacterCreationCharacter

	public class CharacterCreationCharacter : IHasCharacterClasses, IDisplayName, IGender {
		/// <summary>
		/// Backing store for gender, race, subrace, class levels, culture, background, speaker,
		/// base attributes and skills. It has no initializer, so it stays null until GetFrom,
		/// CopyOf or a caller assigns it.
		/// </summary>
		public CharacterStats.CoreData CoreData;

		/// <summary>
		/// GetColor and SetColor map each CharacterColorType value onto one of these seven fields.
		/// </summary>
		public Color SkinColor = Color.white;
		public Color SkinColor2 = Color.white;
		public Color HairColor = Color.white;
		public Color HairColor2 = Color.white;
		public Color MajorColor = Color.white;
		public Color MinorColor = Color.white;
		public Color EyeColor = Color.white;

		/// <summary>
		/// Model paths; IsModel compares them by file name only, and ApplyTo passes them to
		/// NPCAppearance.SetVisualData outside level-up.
		/// </summary>
		public string HairModel = string.Empty;
		public string FacialHairModel = string.Empty;
		public string HeadModel = string.Empty;

		/// <summary>
		/// Set from the source character's appearance in GetFrom.
		/// </summary>
		public bool HasHead = true;
		public bool HasHair = true;
		public bool HasFacialHair;

		/// <summary>
		/// Explicit interface member that casts the stored GenderGameData to the Gender enum.
		/// </summary>
		Gender IGender.Gender {
			get {
				return (Gender) CoreData.Gender;
			}
		}

		/// <summary>
		/// GetFrom fills each piece with the source's special override, model visual data and
		/// exact-name flag, and forces the matching body piece type.
		/// </summary>
		public AppearancePiece HairAppearance = new AppearancePiece();
		public AppearancePiece FacialHairAppearance = new AppearancePiece();
		public AppearancePiece HeadAppearance = new AppearancePiece();

		/// <summary>
		/// Copied to and from NPCAppearance as plain strings by GetFrom and ApplyTo.
		/// </summary>
		public string SkinOverride = string.Empty;
		public string NudeModelOverride = string.Empty;
		public string SkinPathOverride = string.Empty;
		public string NudeAppearanceOverride = string.Empty;

		public string CharacterPortraitSmallPath = string.Empty;

		public GenderGameData Gender {
			get {
				return CoreData.Gender;
			}
			set {
				CoreData.Gender = value;
			}
		}

		public RaceGameData Race {
			get {
				return CoreData.Race;
			}
			set {
				CoreData.Race = value;
			}
		}

		public SubraceGameData Subrace {
			get {
				return CoreData.Subrace;
			}
			set {
				CoreData.Subrace = value;
			}
		}

		/// <summary>
		/// One slot normally, two when multiclassed; IsMulticlassCharacter resizes it. Slots may
		/// hold null after DeselectClass.
		/// </summary>
		public CharacterClassGameData[] ClassSelections = new CharacterClassGameData[1];

		public Dictionary<CharacterClassGameData, CharacterClassLevelData> AllClassLevelData {
			get {
				return CoreData.AllClassLevelData;
			}
			set {
				CoreData.AllClassLevelData = value;
			}
		}

		public CultureGameData Culture {
			get {
				return CoreData.Culture;
			}
			set {
				CoreData.Culture = value;
			}
		}

		public BackgroundGameData Background {
			get {
				return CoreData.Background;
			}
			set {
				CoreData.Background = value;
			}
		}

		public SpeakerGameData Speaker {
			get {
				return CoreData.Speaker;
			}
			set {
				CoreData.Speaker = value;
			}
		}

		public PersonalityGameData Personality {
			get;
			set;
		}

		public string Name = string.Empty;
		public string AnimalName = string.Empty;

		public bool IsFromImportedCharacter {
			get;
			set;
		}

		/// <summary>
		/// Index order as ApplyTo reads it: 0 Resolve, 1 Might, 2 Dexterity, 3 Intellect, 4
		/// Constitution, 5 Perception.
		/// </summary>
		public int[] BaseStats {
			get {
				return CoreData.BaseAttributes;
			}
		}

		public Dictionary<SkillGameData, int> SkillValues {
			get {
				return CoreData.SkillValues;
			}
		}

		public CharacterStats Character {
			get;
			private set;
		}

		/// <summary>
		/// Shared by every instance and cleared on each read of SubclassSelections, so a returned
		/// list is overwritten by the next read from any instance; callers that keep it need their
		/// own copy.
		/// </summary>
		private static List<CharacterSubClassGameData> s_subclassSelections = new List<CharacterSubClassGameData>();
		public List<CharacterSubClassGameData> SubclassSelections {
			get {
				// Collects the subclass for each selected class, skipping classes with no
				// subclass. With two classes where only the first has a subclass, the result has
				// one entry.
				s_subclassSelections.Clear();
				for (int i = 0; i < ClassSelections.Length; i++) {
					CharacterSubClassGameData subClass = IHasCharacterClassesUtility.GetSubClass(this, ClassSelections[i]);
					if (subClass != CharacterSubClassGameData.Empty) {
						s_subclassSelections.Add(subClass);
					}
				}
				return s_subclassSelections;
			}
		}

		public EquipmentSetData ClassEquipmentSetData;

		public CharacterClassGameData LastClassSelection {
			get;
			set;
		}

		public int StartingLevel;

		/// <summary>
		/// True when there are two class slots. The setter resizes the array only when the value
		/// changes; Array.Resize keeps existing entries, so shrinking from 2 to 1 drops the second
		/// class and growing adds a null slot.
		/// </summary>
		public bool IsMulticlassCharacter {
			get {
				return ClassSelections.Length > 1;
			}
			set {
				if (value != IsMulticlassCharacter) {
					Array.Resize(ref ClassSelections, value ? 2 : 1);
				}
			}
		}

		public SkillGameData ActiveSkillSelection;
		public SkillGameData PassiveSkillSelection;

		public Race RacialBodyType;

		public Grimoire EquippedGrimoire;
		public bool CanSpellShape;

		public List<UICharacterCreationManager.AbilitySelectionState> AbilitySelectionStates = new List<UICharacterCreationManager.AbilitySelectionState>();
		public List<UnlockableAbility> AutoGrantedAbilities = new List<UnlockableAbility>();

		public CharacterCreationCharacter() {
			for (int i = 0; CoreData != null && i < BaseStats.Length; ++i) {
				BaseStats[i] = ProgressionTableManagerGameData.Instance.CharacterCreationBaseStat;
			}
		}

		/// <summary>
		/// Unknown color types throw here, while GetColor returns white for them.
		/// </summary>
		public void SetColor(CharacterColorType type, Color color) {
			switch (type) {
			case CharacterColorType.Major:
				MajorColor = color;
				break;
			case CharacterColorType.Minor:
				MinorColor = color;
				break;
			case CharacterColorType.Hair:
				HairColor = color;
				break;
			case CharacterColorType.Hair2:
				HairColor2 = color;
				break;
			case CharacterColorType.Skin:
				SkinColor = color;
				break;
			case CharacterColorType.Skin2:
				SkinColor2 = color;
				break;
			case CharacterColorType.Eye:
				EyeColor = color;
				break;
			default:
				throw new NotImplementedException();
			}
		}

		public Color GetColor(CharacterColorType type) {
			switch (type) {
			case CharacterColorType.Major:
				return MajorColor;
			case CharacterColorType.Minor:
				return MinorColor;
			case CharacterColorType.Hair:
				return HairColor;
			case CharacterColorType.Hair2:
				return HairColor2;
			case CharacterColorType.Skin:
				return SkinColor;
			case CharacterColorType.Skin2:
				return SkinColor2;
			case CharacterColorType.Eye:
				return EyeColor;
			default:
				return Color.white;
			}
		}

		public Dictionary<CharacterClassGameData, CharacterClassLevelData> GetAllClassLevelData() {
			return CoreData.GetAllClassLevelData();
		}

		/// <summary>
		/// Compares the file name of our current model with that of a new path, ignoring extension and case.
		/// </summary>
		public bool IsModel(UICharacterCreationAppearanceSetter.AppearanceType appearanceType, string modelPath) {
			// GetFileNameWithoutExtension drops folders and extension, so "Models/Hair_01.asset"
			// and "HAIR_01" match under the ordinal ignore-case comparison.
			string currentModel = System.IO.Path.GetFileNameWithoutExtension(GetModel(appearanceType));
			string compareModel = System.IO.Path.GetFileNameWithoutExtension(modelPath);
			return currentModel.Equals(compareModel, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Types other than the three model pieces yield an empty string.
		/// </summary>
		public string GetModel(UICharacterCreationAppearanceSetter.AppearanceType appearanceType) {
			switch (appearanceType) {
			case UICharacterCreationAppearanceSetter.AppearanceType.FacialHair:
				return FacialHairModel;
			case UICharacterCreationAppearanceSetter.AppearanceType.Hair:
				return HairModel;
			case UICharacterCreationAppearanceSetter.AppearanceType.Head:
				return HeadModel;
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Unlike GetModel, an unsupported type throws here.
		/// </summary>
		public void SetModel(UICharacterCreationAppearanceSetter.AppearanceType appearanceType, string path) {
			switch (appearanceType) {
			case UICharacterCreationAppearanceSetter.AppearanceType.FacialHair:
				FacialHairModel = path;
				break;
			case UICharacterCreationAppearanceSetter.AppearanceType.Hair:
				HairModel = path;
				break;
			case UICharacterCreationAppearanceSetter.AppearanceType.Head:
				HeadModel = path;
				break;
			default:
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Copies core data through CoreData.Copy and the name, colors, portrait path, model paths,
		/// overrides, starting level, skill picks and body type. Members not assigned here keep a
		/// new instance's defaults: a single empty class slot, empty ability lists and new
		/// appearance pieces.
		/// </summary>
		public CharacterCreationCharacter CopyOf() {
			CharacterCreationCharacter copy = new CharacterCreationCharacter();

			copy.CoreData = CoreData.Copy();

            copy.Name = string.Copy( Name );
			copy.AnimalName = AnimalName;
			copy.SkinColor = SkinColor;
			copy.SkinColor2 = SkinColor2;
			copy.HairColor = HairColor;
			copy.HairColor2 = HairColor2;
			copy.MajorColor = MajorColor;
			copy.MinorColor = MinorColor;
			copy.EyeColor = EyeColor;

			copy.CharacterPortraitSmallPath = CharacterPortraitSmallPath;

			copy.HairModel = HairModel;
			copy.FacialHairModel = FacialHairModel;
			copy.HeadModel = HeadModel;

			copy.SkinOverride = SkinOverride;
			copy.NudeModelOverride = NudeModelOverride;
			copy.SkinPathOverride = SkinPathOverride;
			copy.NudeAppearanceOverride = NudeAppearanceOverride;


			copy.StartingLevel = StartingLevel;
			copy.ActiveSkillSelection = ActiveSkillSelection;
			copy.PassiveSkillSelection = PassiveSkillSelection;
			copy.RacialBodyType = RacialBodyType;

			return copy;
		}

		/// <summary>
		/// Expects CharacterStats, NPCAppearance and Portrait on the object, since they are used
		/// without null checks; AnimalCompanionManager is optional and AnimalName keeps its old
		/// value without it.
		/// </summary>
		public void GetFrom(GameObject character) {
			Character = character.GetComponent<CharacterStats>();
			NPCAppearance appearance = character.GetComponent<NPCAppearance>();
			Portrait portrait = character.GetComponent<Portrait>();
			AnimalCompanionManager animalCompanionManager = character.GetComponent<AnimalCompanionManager>();
			if (animalCompanionManager != null) {
				AnimalName = animalCompanionManager.AnimalName;
			}
			// Core data comes from GetCopyOfCoreData, and the properties that forward to CoreData
			// read it from here on.
			CoreData = Character.GetCopyOfCoreData();

			Name = IDisplayNameUtilities.GetName(Character);

			SkinColor = appearance.skinColor;
			SkinColor2 = appearance.skinColor2;
			HairColor = appearance.hairColor;
			HairColor2 = appearance.hairColor2;
            MinorColor = appearance.secondaryColor;
            MajorColor = appearance.primaryColor;
			EyeColor = appearance.eyeColor;

			CharacterPortraitSmallPath = portrait.TextureSmallPath;

			FacialHairModel = appearance.facialHairAppearance.ModelVisualDataName;
			HasFacialHair = appearance.hasFacialHair;
			FacialHairAppearance.specialOverride = appearance.facialHairAppearance.specialOverride;
			FacialHairAppearance.bodyPiece = AppearancePieceType.FacialHair;
			FacialHairAppearance.modelVisualData = appearance.facialHairAppearance.modelVisualData;

			FacialHairAppearance.UseExactModelName = appearance.facialHairAppearance.UseExactModelName;

			HairModel = appearance.hairAppearance.ModelVisualDataName;
			HasHair = appearance.hasHair;
			HairAppearance.specialOverride = appearance.hairAppearance.specialOverride;
			HairAppearance.bodyPiece = AppearancePieceType.Hair;
			HairAppearance.modelVisualData = appearance.hairAppearance.modelVisualData;
			HairAppearance.UseExactModelName = appearance.hairAppearance.UseExactModelName;

			HeadModel = appearance.headAppearance.ModelVisualDataName;
			HasHead = appearance.hasHead;
			HeadAppearance.specialOverride = appearance.headAppearance.specialOverride;
			HeadAppearance.bodyPiece = AppearancePieceType.Head;
			HeadAppearance.modelVisualData = appearance.headAppearance.modelVisualData;
			HeadAppearance.UseExactModelName = appearance.headAppearance.UseExactModelName;

			SkinOverride = appearance.skinOverride;
			NudeModelOverride = appearance.nudeModelOverride;
			SkinPathOverride = appearance.skinPathOverride;
			NudeAppearanceOverride = appearance.nudeAppearanceOverride;

			// Per-creation picks are reset rather than read from the character: no equipment set,
			// empty skill selections, and the starting level taken from the current level.
			ClassEquipmentSetData = null;
			StartingLevel = Character.Level;
			ActiveSkillSelection = SkillGameData.Empty;
			PassiveSkillSelection = SkillGameData.Empty;
			EquippedGrimoire = Grimoire.Find(character);

			var classLevelDatas = CoreData.AllClassLevelData;
			int classIndex = 0;

			// Sizing ClassSelections first gives the loop below one slot per class for a
			// multiclassed character.
			IsMulticlassCharacter = IHasCharacterClassesUtility.IsMulticlassed(CoreData);
			// Fills slots in dictionary enumeration order with every non-empty class the character
			// actually has; if more classes are found than slots, an error is logged and the rest
			// are ignored.
			foreach (var classLevelData in classLevelDatas) {
				if (!DataObject.IsNullOrEmpty(classLevelData.Key)) {
					if (classLevelData.Value.HasClass()) {
						if (classIndex >= ClassSelections.Length) {
							Debug.LogError("CharacterCreation: '" + character.name + "' has too many classes.");
							break;
						}
						ClassSelections[classIndex++] = classLevelData.Key;
					}
				}
			}
			RacialBodyType = appearance.RacialBodyType;
			this.Personality = Character.PersonalityData;
			// Spell shaping is enabled only when the character currently has a SpellShaping status
			// effect.
			CanSpellShape = Character.StatusEffectManager.HasStatusEffectByType(StatusEffectType.SpellShaping);
		}

        /// <summary>
        /// Rebuilds the SelectedAbilities of every existing selection state from the character's
        /// level-1 abilities, stopping for a state once it is no longer outstanding. Requires an
        /// AbilityList component.
        /// </summary>
        public void GetAbilitiesFrom(GameObject character) {
			if (character == null) {
				throw new ArgumentNullException();
			}
			AbilityList abilityList = character.GetComponent<AbilityList>();
			foreach (UICharacterCreationManager.AbilitySelectionState abilitySelectionState in AbilitySelectionStates) {
				abilitySelectionState.SelectedAbilities.Clear();
				foreach (GenericAbilityGameData abilityData in abilityList.AbilitiesLevel1) {
					if (!abilitySelectionState.IsOutstanding) { break; }
					TryPopulateStateWith(abilitySelectionState, abilityData);
				}
                
				// States still outstanding are then offered the known level-1 phrases of each
				// chanter trait, with the same early stop at both loop levels.
				if (abilitySelectionState.IsOutstanding) {
					foreach (var chanterAbility in abilityList.FindAbilitiesByType<ChanterTrait>()) {
						foreach (var phrase in chanterAbility.GetKnownPhrasesLevel1()) {
							TryPopulateStateWith(abilitySelectionState, phrase);
							if (!abilitySelectionState.IsOutstanding) { break; }
						}
						if (!abilitySelectionState.IsOutstanding) { break; }
					}
				}
			}
		}

		/// <summary>
		/// Adds at most one ability: the first progression table whose match for abilityData has
		/// the Unlock style and passes the state's validity check wins. Returns false when no table
		/// qualifies.
		/// </summary>
		private bool TryPopulateStateWith(UICharacterCreationManager.AbilitySelectionState state, GameDataObject abilityData) {
			foreach (BaseProgressionTableGameData progressionTable in state.ProgressionTables) {
				UnlockableAbility unlockableAbility = progressionTable.FindAbility(abilityData);
				if (unlockableAbility != null
					&& unlockableAbility.UnlockStyle == ProgressionUnlockStyle.Unlock
					&& state.IsAbilityValid(unlockableAbility, this)) {
					state.SelectedAbilities.Add(unlockableAbility);
					return true;
				}
			}

			return false;
		}

        /// <summary>
        /// Writes this state onto the character. Stats, gender, race, classes and skills are set
        /// first, then abilities if requested, then portrait and appearance; the appearance block
        /// runs only when NPCAppearance is present, while CharacterStatsMutable is required.
        /// </summary>
        public void ApplyTo(UICharacterCreationManager.CharacterCreationType creationType, GameObject character, bool recreateSkeleton, bool reloadEquipment, bool addAbilities, 
			CharacterCreationValueType type) {
			CharacterStatsMutable characterStatsMutable = character.GetComponent<CharacterStatsMutable>();
			NPCAppearance appearance = character.GetComponent<NPCAppearance>();
			Portrait portrait = character.GetComponent<Portrait>();
			
			characterStatsMutable.SetName(Name);
			characterStatsMutable.SetGender((Gender)Gender);
			characterStatsMutable.SetCharacterRace(Race);
			characterStatsMutable.SetCharacterSubrace(Subrace);
			characterStatsMutable.CopyClassLevelData(AllClassLevelData);
			characterStatsMutable.SetCulture(Culture);
			characterStatsMutable.SetBackground(Background);
			characterStatsMutable.SetPersonality(Personality);
			characterStatsMutable.SetSpeaker(Speaker);
			
			// Attribute values are taken by index into BaseStats, so the index order listed on
			// BaseStats must match CoreData's layout.
			characterStatsMutable.SetAttributeValue(AttributeType.Dexterity, BaseStats[2]);
			characterStatsMutable.SetAttributeValue(AttributeType.Constitution, BaseStats[4]);
			characterStatsMutable.SetAttributeValue(AttributeType.Intellect, BaseStats[3]);
			characterStatsMutable.SetAttributeValue(AttributeType.Might, BaseStats[1]);
			characterStatsMutable.SetAttributeValue(AttributeType.Perception, BaseStats[5]);
			characterStatsMutable.SetAttributeValue(AttributeType.Resolve, BaseStats[0]);
			
			// Each chosen skill gains one point; calling ApplyTo twice on the same character adds
			// it twice.
			characterStatsMutable.AddToSkill(ActiveSkillSelection, 1);
			characterStatsMutable.AddToSkill(PassiveSkillSelection, 1);
			if (addAbilities) {
				foreach (UnlockableAbility unlockableAbility in GetSelectedAndGrantedAbilities()) {
					BaseProgressionTableGameData.AddAbilityToCharacter(unlockableAbility, characterStatsMutable, AbilitySource.Progression);
				}
			}
			// The portrait is updated only when the Portrait flag is in type and a Portrait
			// component exists.
			if ((type & CharacterCreationValueType.Portrait) != 0 && portrait != null) {
				portrait.SetTextures(CharacterPortraitSmallPath);
			}
			
			// Race, BodyType and Gender are tested by equality, not as flags, so a combined value
			// such as Race plus Color does not force the rebuild on its own.
			recreateSkeleton = (recreateSkeleton || type == CharacterCreationValueType.Race || type == CharacterCreationValueType.BodyType || type == CharacterCreationValueType.Gender);
            
			if (appearance != null) {
				appearance.RacialBodyType = RacialBodyType;
				appearance.skinColor = SkinColor;
				appearance.skinColor2 = SkinColor2;
				appearance.hairColor = HairColor;
				appearance.hairColor2 = HairColor2;
				appearance.primaryColor = MajorColor;
				appearance.secondaryColor = MinorColor;
				appearance.eyeColor = EyeColor;
				
				appearance.facialHairAppearance.bodyPiece = AppearancePieceType.FacialHair;
				appearance.hairAppearance.bodyPiece = AppearancePieceType.Hair;
				appearance.headAppearance.bodyPiece = AppearancePieceType.Head;
                
				// During level-up the model visual data is left as the character already has it.
				if (creationType != UICharacterCreationManager.CharacterCreationType.LevelUp) {
					appearance.SetVisualData(UICharacterCreationAppearanceSetter.AppearanceType.FacialHair, FacialHairModel);
					appearance.SetVisualData(UICharacterCreationAppearanceSetter.AppearanceType.Hair, HairModel);
					appearance.SetVisualData(UICharacterCreationAppearanceSetter.AppearanceType.Head, HeadModel);
				}
				
				appearance.skinOverride = SkinOverride;
				appearance.nudeModelOverride = NudeModelOverride;
				appearance.skinPathOverride = SkinPathOverride;
				appearance.nudeAppearanceOverride = NudeAppearanceOverride;
				// Equipment is loaded here, before the skeleton is removed, and again after
				// BindComponents below whenever the same conditions hold.
				if (ClassEquipmentSetData != null) {
					if (reloadEquipment || recreateSkeleton) {
						MirrorCharacterUtils.LoadEquipment(character, ClassEquipmentSetData);
					}
				}
				// The old skeleton is renamed and destroyed immediately, and the Animator is
				// removed with it. Because recreateSkeleton also meets the Regenerate condition
				// below, a rebuild always follows in the same call.
				if (recreateSkeleton) {
					Transform skeletonTransform = GameUtilities.FindSkeletonTransform( character );
					if (skeletonTransform != null) {
						skeletonTransform.name = ("old_skel");
						ResourceManager.DestroyGameObjectImmediate(skeletonTransform.gameObject);
					}
					Animator animator = character.GetComponent<Animator>();
					if (animator) {
						ResourceManager.DestroyComponentImmediate(animator);
					}
				}
				// Runs the ApplyTints enumerator through CoroutineUtils.ExecuteAll when the Color
				// flag is set.
				if ((type & CharacterCreationValueType.Color) != 0) {
					CoroutineUtils.ExecuteAll(character.GetComponent<NPCAppearance>().ApplyTints());
				}
				// Regeneration happens when equipment or skeleton change, or when any of the Race,
				// Subrace or BodyPart flags is set.
				if (reloadEquipment || recreateSkeleton || (type & (CharacterCreationValueType.Race | CharacterCreationValueType.Subrace | CharacterCreationValueType.BodyPart)) != 0) {
					character.GetComponent<NPCAppearance>().Regenerate();
				}
				// UnscaledTime makes the paperdoll's animator ignore Time.timeScale, so it keeps
				// animating while game time is paused.
				if (Paperdoll.IsObjectPaperdoll(character)) {
					Animator paperdollAnimator = character.GetComponent<Animator>();
					if (paperdollAnimator) {
						paperdollAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
					}
				}
				AnimationController animationController = character.GetComponent<AnimationController>();
				if (animationController) {
					animationController.BindComponents();
				}
				if (reloadEquipment || recreateSkeleton) {
					if (ClassEquipmentSetData != null) {
						MirrorCharacterUtils.LoadEquipment(character, ClassEquipmentSetData);
					}
				}
			}
			// Runs even when there is no NPCAppearance, unlike the appearance steps above.
			if ((type & CharacterCreationValueType.Personality) != 0) {
				AnimationController animationController = character.GetComponent<AnimationController>();
				if (animationController) {
					animationController.InitBodyType();
				}
			}
		}

		/// <summary>
		/// Uses the current subrace and gender.
		/// </summary>
		public void SetDefaultAppearance() {
			SetDefaultAppearance(Subrace, (Gender)Gender);
		}

		public void SetDefaultAppearance(SubraceGameData subrace, Gender gender) {
			// An empty subrace is replaced by the last subrace picked for the current race in the
			// character creation manager, and the method restarts with it.
			if (DataObject.IsNullOrEmpty(subrace)) {
				SetDefaultAppearance(UISingletonHudWindow<UICharacterCreationManager>.Instance.GetLastPickedSubraceForRace(Race), gender);
				return;
			}

			// A matching default appearance sets all seven colors and the three model paths.
			// Without one, only the skin, hair and eye colors are randomized for the subrace, and
			// Major, Minor and the models stay as they are.
			var setAppearance = CharacterCreationSettingsGameData.Instance.GetMatchingDefaultAppearance(subrace, gender);
			if (setAppearance != null) {
				MajorColor = ColorUtilities.Color(setAppearance.MajorColor);
				MinorColor = ColorUtilities.Color(setAppearance.MinorColor);
				HairColor = ColorUtilities.Color(setAppearance.HairColor);
				HairColor2 = ColorUtilities.Color(setAppearance.Hair2Color);
				SkinColor = ColorUtilities.Color(setAppearance.SkinColor);
				SkinColor2 = ColorUtilities.Color(setAppearance.TattooColor);
				EyeColor = ColorUtilities.Color(setAppearance.EyeColor);
				HeadModel = setAppearance.HeadVisualDataPath;
				HairModel = setAppearance.HairVisualDataPath;
				FacialHairModel = setAppearance.FacialHairVisualDataPath;
			}
			else {
				SkinColor = UIColorPairSelector.GetRandomColor(CharacterColorType.Skin, subrace);
				SkinColor2 = UIColorPairSelector.GetRandomColor(CharacterColorType.Skin2, subrace);
				HairColor = UIColorPairSelector.GetRandomColor(CharacterColorType.Hair, subrace);
				HairColor2 = UIColorPairSelector.GetRandomColor(CharacterColorType.Hair2, subrace);
				EyeColor = UIColorPairSelector.GetRandomColor(CharacterColorType.Eye, subrace);
			}

			// Requires an active paperdoll character; its tints are reapplied at once so the new
			// colors show.
			NPCAppearance appearance = Paperdoll.ActivePaperdollCharacter.GetComponent<NPCAppearance>();
			CoroutineUtils.ExecuteAll(appearance.ApplyTints());
		}

		/// <summary>
		/// Builds the folder searched for a piece's models, for example CHARACTER_PATH + gender +
		/// "/" + race folder + "/Hair/". Head paths add the subrace's head folder as one more
		/// level. Unmatched types fall back to Hair.
		/// </summary>
		public string GetModelPath(UICharacterCreationAppearanceSetter.AppearanceType appearanceType) {
			AppearancePieceType appearancePieceType = AppearancePieceType.Hair;
			switch (appearanceType) {
			case UICharacterCreationAppearanceSetter.AppearanceType.FacialHair:
				appearancePieceType = AppearancePieceType.FacialHair;
				break;
			case UICharacterCreationAppearanceSetter.AppearanceType.Hair:
				appearancePieceType = AppearancePieceType.Hair;
				break;
			case UICharacterCreationAppearanceSetter.AppearanceType.Head:
				appearancePieceType = AppearancePieceType.Head;
				break;
			default:
				break;
			}

			if (appearanceType == UICharacterCreationAppearanceSetter.AppearanceType.Head) {
				return String.Format("{0}{1}/{2}/{3}/{4}/", AppearancePiece.CHARACTER_PATH, Gender.ToString(), 
					NPCAppearance.GetRaceSubfolder(RacialBodyType),
					appearancePieceType,
					NPCAppearance.GetHeadSubRaceFolder(Subrace.Type));
			}
			return String.Format("{0}{1}/{2}/{3}/", AppearancePiece.CHARACTER_PATH, Gender.ToString(), 
				NPCAppearance.GetRaceSubfolder(RacialBodyType),
				appearancePieceType);
		}

		/// <summary>
		/// Auto-granted abilities come first, then the player's picks; duplicates are kept.
		/// </summary>
		public List<UnlockableAbility> GetSelectedAndGrantedAbilities() {
			List<UnlockableAbility> retval = new List<UnlockableAbility>();
			retval.AddRange(AutoGrantedAbilities);
			retval.AddRange(GetSelectedAbilities());
			return retval;
		}

		/// <summary>
		/// Flattens SelectedAbilities of every non-null selection state in list order.
		/// </summary>
		public List<UnlockableAbility> GetSelectedAbilities() {
			List<UnlockableAbility> retval = new List<UnlockableAbility>();
			foreach (var abilitySelectionState in AbilitySelectionStates) {
				if (abilitySelectionState == null) {
					continue;
				}
				foreach (var selectedAbility in abilitySelectionState.SelectedAbilities) {
					retval.Add(selectedAbility);
				}
			}
			return retval;
		}

		/// <summary>
		/// A class already held can always be chosen again; a new one only while the class count is
		/// below MaxClasses. With MaxClasses 2 and one class held, any class passes; with two held,
		/// only those two do.
		/// </summary>
		public bool CanSelectClass(CharacterClassGameData characterClass) {
			if (DataObject.IsNullOrEmpty(characterClass)) return false;
			return IHasCharacterClassesUtility.HasClass(this, characterClass) || IHasCharacterClassesUtility.GetClassCount(this) < CharacterProgressionGameData.Instance.MaxClasses;
		}

		/// <summary>
		/// Indexes past the array are ignored. Clearing a slot also lowers that class's level and
		/// drops its ability states and auto-granted abilities.
		/// </summary>
		public void DeselectClass(int index) {
			if (ClassSelections.Length > index) {
				CharacterClassGameData classToClear = ClassSelections[index];
				if (!DataObject.IsNullOrEmpty(classToClear)) {
					ClassSelections[index] = null;
					IHasCharacterClassesUtility.DecrementClassLevel(this, classToClear);
					RemoveAllAbilitiesByClass(classToClear);
				}
				// Clearing the first slot of a multiclassed character clears the second slot the
				// same way.
				if ((index == 0) && (ClassSelections.Length > 1)) {
					// Clearing the first class also clears the second one.
					classToClear = ClassSelections[1];
					if (!DataObject.IsNullOrEmpty(classToClear)) {
						ClassSelections[1] = null;
						IHasCharacterClassesUtility.DecrementClassLevel(this, classToClear);
						RemoveAllAbilitiesByClass(classToClear);
					}
				}
			}
		}

		/// <summary>
		/// Removes selection states tied to the class and auto-granted abilities that belong to it.
		/// </summary>
		public void RemoveAllAbilitiesByClass(CharacterClassGameData characterClass) {
			AbilitySelectionStates.RemoveAll(x => x.CharacterClass == characterClass);
			AutoGrantedAbilities.RemoveAll(x => (x.IsClassAbility(characterClass)));
		}

		/// <summary>
		/// Rebuilds AutoGrantedAbilities for every held class that has a class progression table.
		/// CoreData.CharacterLevel is set to endingLevel only while the tables are queried, then
		/// restored, so the core data keeps its real level afterwards.
		/// </summary>
		public void CalculateAutoGrantAbilities(int endingLevel) {
			AutoGrantedAbilities.Clear();
			int oldCharacterLevel = CoreData.CharacterLevel;
			CoreData.CharacterLevel = endingLevel;
			foreach (var classLevelData in AllClassLevelData) {
				if (classLevelData.Value.HasClass()) {
					ClassProgressionTableGameData progressionTable = ProgressionTableManagerGameData.Instance.GetClassProgressionTable(classLevelData.Key);
					if (progressionTable != null) {
						CalculateAutoGrantAbilitiesFromTable(progressionTable);
					}
				}
			}
			CoreData.CharacterLevel = oldCharacterLevel;
		}

		/// <summary>
		/// Same temporary level swap as above, but for a single given table; a null table leaves
		/// the list empty.
		/// </summary>
		public void CalculateAutoGrantAbilities(CharacterProgressionTableGameData progressionTable, int endingLevel) {
			AutoGrantedAbilities.Clear();
			int oldCharacterLevel = CoreData.CharacterLevel;
			CoreData.CharacterLevel = endingLevel;
			if (progressionTable != null) {
				CalculateAutoGrantAbilitiesFromTable(progressionTable);
			}
			CoreData.CharacterLevel = oldCharacterLevel;
		}

		/// <summary>
		/// Matches on the ID of the granted ability, so different UnlockableAbility entries that
		/// add the same ability count as one.
		/// </summary>
		public bool HasAutoGrantedAbility(UnlockableAbility ability) {
			foreach (UnlockableAbility autoGrantedProgression in AutoGrantedAbilities) {
				if (ability.AddAbility.ID.Equals(autoGrantedProgression.AddAbility.ID)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Appends to AutoGrantedAbilities rather than replacing it, which lets the class loop
		/// above gather several tables into one list; the callers clear it first.
		/// </summary>
		private void CalculateAutoGrantAbilitiesFromTable(BaseProgressionTableGameData progressionTable) {
			progressionTable.GetAbilities(AutoGrantedAbilities, CoreData, BaseProgressionTableGameData.AllCategoryFlags, BaseProgressionTableGameData.DefaultAutoGrantFilterFlags);
		}

		/// <summary>
		/// The gender argument is ignored; the same Name is returned for every gender.
		/// </summary>
		public string GetName(Gender gender) {
			return Name;
		}
	}

	#endregion
}
