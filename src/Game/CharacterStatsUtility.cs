using Onyx;
using UnityEngine;

using Game.GameData;

namespace Game
{
    public static class CharacterStatsUtility
    {
        #region Racial Attribute
        public static int GetAttributeAdjustmentFromRace(CharacterStats characterStats, AttributeType attributeType)
        {
            RaceGameData data = characterStats.RaceData;
            return GetAttributeAdjustmentByRace(data, attributeType);
        }

        public static int GetAttributeAdjustmentFromRace(RaceGameData raceGameData, AttributeType attributeType)
        {
            return GetAttributeAdjustmentByRace(raceGameData, attributeType);
        }

        private static int GetAttributeAdjustmentByRace(RaceGameData raceGameData, AttributeType attributeType)
        {
            int attributeAdjustment = 0;
            switch (attributeType)
            {
                case AttributeType.Constitution:
                    attributeAdjustment = raceGameData.Constitution;
                    break;
                case AttributeType.Dexterity:
                    attributeAdjustment = raceGameData.Dexterity;
                    break;
                case AttributeType.Intellect:
                    attributeAdjustment = raceGameData.Intellect;
                    break;
                case AttributeType.Might:
                    attributeAdjustment = raceGameData.Might;
                    break;
                case AttributeType.Perception:
                    attributeAdjustment = raceGameData.Perception;
                    break;
                case AttributeType.Resolve:
                    attributeAdjustment = raceGameData.Resolve;
                    break;
            }
            return attributeAdjustment;
        }
        #endregion

        public static int GetDefenseBonusFromLevel(int level)
        {
            return (Mathf.Max(level, 1) - 1) * GlobalGameSettingsGameData.Instance.DefensePerLevel;
        }

        // This was initially implemented during a game balance pass to give players more chance to hit eazily killable
        // mobs (such as frogs in the river). Without this change, these mobs "felt" really tanky because they were +3 levels,
        // but had only 1 to HP.
        public static int GetAccuracyBonusFromLevel(int level)
        {
            return (Mathf.Max(level, 1) - 1) * GlobalGameSettingsGameData.Instance.AccuracyPerLevel;
        }

        public static float GetDifficultyHealthMult(bool isPartyMember)
        {
            if (!isPartyMember)
            {
                GameState gameState = GameState.Instance;
                if (gameState != null)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)gameState.Difficulty].HealthMultiplier;
                }
            }

            return 1f;
        }

        public static IndexableStat DefenseTypeAsStat(DefenseType type)
        {
            switch (type)
            {
                case DefenseType.Deflect:
                    return IndexableStat.Deflection;
                case DefenseType.Fortitude:
                    return IndexableStat.Fortitude;
                case DefenseType.Reflex:
                    return IndexableStat.Reflexes;
                case DefenseType.Will:
                    return IndexableStat.Will;
            }
            return IndexableStat.None;
        }

        #region Primary Attribute Influence

        /// <summary>
        /// Returns the ratio of the current constitution to the average constituion.
        /// This value is multiplied by the Health.HealthPerScaleLevel to get the full amount of Health from constitution.
        /// </summary>
        /// <param name="constitution">Current Constitution</param>
        /// <returns>Percentage of extra health (1.0f = no extra health)</returns>
        public static float GetStatHealthMultiplier(int constitution)
        {
            GlobalGameSettingsGameData data = GlobalGameSettingsGameData.Instance;
            return 1f + ((constitution - data.AttributeAverage) * data.AttributeHealthMultiplier);
        }

        /// <summary>
        /// Returns the amount added to (or subtracted from) the defense type indexed stat.
        /// </summary>
        /// <returns>Addition or Subtraction amount</returns>
        /// <param name="stat">Character's attribute</param>
        public static int GetStatDefenseTypeBonus(int stat)
        {
            GlobalGameSettingsGameData data = GlobalGameSettingsGameData.Instance;
            return (stat - data.AttributeAverage) * data.AttributeDefenseAdjustment;
        }

        /// <summary>
        /// Returns the ratio of the current Might to the average Might.
        /// This value is multiplied by damage or healing effects to get the full amount of damage or heal effect.
        /// </summary>
        /// <param name="might">Current Might</param>
        /// <returns>Percentage of extra damage/healing (1.0f = no extra damage/healing)</returns>
        public static float GetStatDamageHealMultiplier(int might)
        {
            GlobalGameSettingsGameData data = GlobalGameSettingsGameData.Instance;
            return 1f + ((might - data.AttributeAverage) * data.AttributeDamageMultiplier);
        }

        /// <summary>
        /// Returns the ratio of the current resolve to the average level of resolve.
        /// This value is multiplied by inflicted statuses or negative effects to get the full duration.
        /// </summary>
        /// <param name="resolve">current resolve</param>
        /// <returns>Percentage of duration (1.0f = no extra duration)</returns>
        public static float GetStatIncomingHostileEffectDurationMultiplier(int resolve)
        {
            GlobalGameSettingsGameData data = GlobalGameSettingsGameData.Instance;
            return 1f + ((resolve - data.AttributeAverage) * data.AttributeIncomingHostileEffectDuationMultiplier);
        }

        /// <summary>
        /// Returns the ratio of the current Might bonus to 1.
        /// This is used in places where we need to apply a modifier off of a might bonus, such as negating a modifier
        /// without totally negating it.
        /// </summary>
        public static float GetStatDamageHealMultiplierRelative(int mightBonus)
        {
            return 1f + mightBonus * GlobalGameSettingsGameData.Instance.AttributeDamageMultiplier;
        }

        /// <summary>
        /// Returns the percentage adjustment of the attack speed computed from average.
        /// </summary>
        /// <param name="dexterity">Attribute Dexterity</param>
        /// <returns>Percentage of new attack speed (1.0f = normal attack speed)</returns>
        public static float GetStatAttackSpeedMultiplier(int dexterity)
        {
            GlobalGameSettingsGameData data = GlobalGameSettingsGameData.Instance;
            return 1f + ((dexterity - data.AttributeAverage) * data.AttributeAttackSpeedMultiplier);
        }

        /// <summary>
        /// Returns the percentage adjustment of the ability duration computed from average
        /// </summary>
        /// <param name="intellect">Attribute Intellect</param>
        /// <returns>Percentage of new ability duration (1.0f = normal ability duration)</returns>
        public static float GetStatEffectDurationMultiplier(int intellect)
        {
            GlobalGameSettingsGameData data = GlobalGameSettingsGameData.Instance;
            return 1f + ((intellect - data.AttributeAverage) * data.AttributeDurationMultiplier);
        }

        public static float GetStatSurvivalDurationMultiplier(int skill)
        {
            return 1f + (skill * GlobalGameSettingsGameData.Instance.IngestibleDurationMultiplier);
        }

        /// <summary>
        /// Returns the percentage adjustment to the ability area of effect computed from average
        /// </summary>
        /// <param name="intellect">Attribute Intellect</param>
        /// <returns>Percentage of new ability area of effect (1.0f = normal ability duration)</returns>
        public static float GetStatEffectAreaMultiplier(int intellect)
        {
            GlobalGameSettingsGameData data = GlobalGameSettingsGameData.Instance;
            return 1f + ((intellect - data.AttributeAverage) * data.AttributeAreaMultiplier);
        }

        /// <summary>
        /// Returns the bonus value to accuracy for traps based on the Survival skill
        /// </summary>
        /// <param name="skill">Survival Skill</param>
        /// <returns>Added value to Accuracy</returns>
        public static int GetStatTrapAccuracyBonus(int skill)
        {
            return skill * 3;
        }

        /// <summary>
        /// Returns the bonus value to Accuracy based on difference from the average perception.
        /// </summary>
        /// <param name="perception">Current Character Perception</param>
        /// <returns>Added value to Accuracy</returns>
        public static int GetStatBonusAccuracy(int perception)
        {
            GlobalGameSettingsGameData data = GlobalGameSettingsGameData.Instance;
            return (perception - data.AttributeAverage) * data.AttributeAccuracyAdjustment;
        }

        /// <summary>
        /// Returns the current Perception bonus scaled by the accuracy adjustment from the global settings.
        /// </summary>
        /// <param name="perceptionBonus">Current Perception bonus</param>
        public static float GetStatBonusAccuracyRelative(int perceptionBonus)
        {
            return ((float)perceptionBonus) * GlobalGameSettingsGameData.Instance.AttributeAccuracyAdjustment;
        }

        public static int GetStatBonusDeflection(int stat)
        {
            GlobalGameSettingsGameData data = GlobalGameSettingsGameData.Instance; 
            return (stat - data.AttributeAverage) * data.AttributeDeflectionAdjustment;
        }
        #endregion

        public static int ExperienceNeededForNextLevel(int currentLevel)
        {
            return ExperienceNeededForLevel(currentLevel + 1);
        }

        public static int ExperienceNeededForLevel(int level)
        {
            return (level - 1) * level * 500;
        }

        public static bool IsOffhandAttack(this GameObject parent, AttackBase attack)
        {
            Equipment equipment = parent.GetComponent<Equipment>();
            if (attack != null && attack.AttackData.UseParentEquippableHand && attack.EquippableOrigin != null)
            {
                return equipment.CurrentItems.SecondaryWeapon == attack.EquippableOrigin;
            }
            else
            {
                return equipment.SecondaryAttack == attack;
            }
        }

        #region Name Retrieval
        public static string NameColored(this Component obj)
        {
            if (obj)
            {
                return NameColored(obj.gameObject);
            }

            Debug.LogError("Tried to get name of null or destroyed Monobehaviour.");

            return string.Empty;
        }

        public static string NameColored(this GameObject obj)
        {
            return Name(obj, NameStyle.Colored | NameStyle.Linked);
        }

        public static string Name(Component stat, NameStyle style)
        {
            if (stat)
            {
                return Name(stat.gameObject, style);
            }

            Debug.LogError("Tried to get name of null or destroyed Component.");

            return string.Empty;
        }

        public static string Name(GameObject obj, NameStyle style)
        {
            string objName = Name(obj);

            if ((style & NameStyle.Colored) != 0)
            {
                objName = TextTagging.ColorizeText(objName, Game.UI.ConversationUtilities.GetColor(obj));
            }

            if ((style & NameStyle.Linked) != 0)
            {
                objName = TextTagging.CreateLinkText(TextTagging.LinkProtocol.Instance, InstanceID.GetObjectID(obj).ToString(), objName);
            }
            else if ((style & NameStyle.LinkedTooltipOnly) != 0)
            {
                ShipCrewMember crew = SingletonBehavior<ShipCrewManager>.Instance.GetShipCrewMemberForObject(obj);
                if (crew != null)
                {
                    objName = TextTagging.CreateLinkText(TextTagging.LinkProtocol.Instance, InstanceID.GetObjectID(obj).ToString(), objName);
                }
            }
            return objName;
        }

        public static string Name(System.Guid id, NameStyle style)
        {
            string objName = Name(id);

            if ((style & NameStyle.Colored) != 0)
            {
                GameObject obj = InstanceID.GetObjectByID(id);
                objName = TextTagging.ColorizeText(objName, Game.UI.ConversationUtilities.GetColor(obj));
            }

            if ((style & NameStyle.Linked) != 0)
            {
                objName = TextTagging.CreateLinkText(TextTagging.LinkProtocol.Instance, InstanceID.GetObjectID(id).ToString(), objName);
            }
            else if ((style & NameStyle.LinkedTooltipOnly) != 0)
            {
                ShipCrewMember crew = SingletonBehavior<ShipCrewManager>.Instance.GetShipCrewMemberByInstanceId(id);
                if (crew != null)
                {
                    objName = TextTagging.CreateLinkText(TextTagging.LinkProtocol.Instance, InstanceID.GetObjectID(id).ToString(), objName);
                }
            }
            return objName;
        }

        public static string Name(this IDisplayName obj)
        {
            if (Onyx.UnityObjectUtilities.IsNotNullGeneric(obj))
            {
                return "<xg>" + IDisplayNameUtilities.GetName(obj) + "</xg>";
            }

            Debug.LogError("Tried to get name of null or destroyed IDisplayName.");

            return string.Empty;
        }

        public static string Name(this GameObject obj)
        {
            if (obj)
            {
                IDisplayName displayName = obj.GetComponent<IDisplayName>();

                if (displayName != null)
                {
                    string name = IDisplayNameUtilities.GetName(displayName);
                    if (string.IsNullOrEmpty(name))
                    {
                        return string.Empty;
                    }

                    return "<xg>" + name + "</xg>";
                }
                else
                {
                    return "<xg>" + obj.name + "</xg>";
                }
            }

            Debug.LogError("Tried to get name of null or destroyed GameObject.");

            return string.Empty;
        }

        public static string Name(System.Guid obj)
        {
            string charName;
            if (TryGetName(obj, out charName))
            {
                return charName;
            }

            // Fallback to possibly throwing an error
            Debug.LogException(new InstanceNotFoundException(obj));
            return string.Empty;
        }

        public static bool TryGetName(System.Guid obj, out string charName)
        {
            GameObject foundObj = InstanceID.GetObjectByID(obj);

            if (foundObj)
            {
                charName = Name(foundObj);
                return true;
            }

            PartyMemberData partyMember = SingletonBehavior<PartyManager>.Instance.GetPartyMemberData(obj);
            if (partyMember != null)
            {
                charName = "<xg>" + IDisplayNameUtilities.GetName(partyMember) + "</xg>";
                return true;
            }

            charName = string.Empty;
            return false;
        }
        #endregion

        #region Gender Retrieval
        public static Gender GetGender(this CharacterStats stats)
        {
            if (stats)
            {
                return stats.Gender;
            }

            return Gender.Neuter;
        }
        
        public static Gender GetGender(this Component obj)
        {
            if (obj)
            {
                return GetGender(obj.gameObject);
            }

            return Gender.Neuter;
        }
        public static Gender GetGender(this GameObject obj)
        {
            if (obj)
            {
                CharacterStats stats = obj.GetComponent<CharacterStats>();

                if (stats)
                {
                    return stats.Gender;
                }

                return Gender.Neuter;
            }
            else
            {
                return Gender.Neuter;
            }
        }
        #endregion
    }
}
