/*
 * Game-wide skill rules read from the single SkillManagerGameData instance. GetAssistValue adds up
 * the skill of the other active party members and turns that sum into a bonus through a tier
 * table. GetAssistPartyMembers uses the same filter to list the helpers. The sleight-of-hand
 * helpers look up flat modifiers by item type or by level. All members are static and share no
 * state except that game data.
 */
using Gui = Game.GuiStrings;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
    public class SkillManager
    {
        ///////// PROPERTIES /////////
        public static Game.GameData.SkillManagerGameData GameData
        {
            // Every property below reads through this getter, so every value comes from the
            // current instance.
            get { return Game.GameData.SkillManagerGameData.Instance; }
        }

        public static Game.GameData.SkillGameData StealthSkill
        {
            get { return GameData.StealthSkill; }
        }

        public static Game.GameData.SkillGameData AthleticsSkill
        {
            get { return GameData.AthleticsSkill; }
        }

        public static Game.GameData.SkillGameData MechanicsSkill
        {
            get { return GameData.MechanicsSkill; }
        }

        public static Game.GameData.SkillGameData SurvivalSkill
        {
            get { return GameData.SurvivalSkill; }
        }

        public static Game.GameData.SkillGameData AlchemySkill
        {
            get { return GameData.AlchemySkill; }
        }

        public static Game.GameData.SkillGameData HerbalismSkill
        {
            get { return GameData.HerbalismSkill; }
        }

        public static Game.GameData.SkillGameData ArcanaSkill
        {
            get { return GameData.ArcanaSkill; }
        }

        public static Game.GameData.SkillGameData SleightOfHandSkill
        {
            get { return GameData.SleightOfHandSkill; }
        }

        public static Game.GameData.SleightOfHandSettingsComponent SleightOfHandSettings
        {
            get { return GameData.SleightOfHandSettingsComponent; }
        }

        public static Game.GameData.StealthSettingsComponent StealthSettings
        {
            get { return GameData.StealthSettingsComponent; }
        }

        ///////// METHODS /////////
        //Calculate stat bonus coming from assists. Grants 0 bonus if there are no assists.
        public static int GetAssistValue( Game.GameData.SkillGameData skill, CharacterStats primarySkillCheck, out int leftoverAssistPoints, out int pointsUntilNextLevel, StatBreakdown breakdown = null)
        {
            // This is null unless the breakdown is an AssistBreakdown, so plain breakdowns never
            // get a list of helper characters.
            AssistBreakdown assistBreakdown = breakdown as AssistBreakdown;
            int assistPoints = 0;
            List<PartyMember> assisters = PartyManager.Instance.GetActivePrimaryPartyMembers();
            for ( int i = 0; i < assisters.Count; i++ )
            {
                CharacterStats adventurer = assisters[i].GetComponent<CharacterStats>();
                //Disregard self and any absent party members for an active interaction
                if( adventurer == null || adventurer == primarySkillCheck )
                {
                    continue;
                }
                // Availability is only checked while a scripted interaction is active. Otherwise
                // every active primary member except the checker counts.
                if ( ScriptedInteraction.ActiveInteraction != null && 
                    !ScriptedInteraction.IsPartyMemberAvailable( ScriptedInteraction.ActiveInteraction, assisters[i] ) )
                {
                    continue;
                }
                // Zero and negative skill values are added as well, so a weak helper can lower the
                // total.
                assistPoints += adventurer.CalculateSkill( skill );
                if( assistBreakdown != null )
                {
                    assistBreakdown.AddHelperCharacter( adventurer.gameObject );
                }
            }

            // This scans from the highest tier down, so the first threshold the total reaches is
            // the best tier earned. It assumes the thresholds rise in order. For example, with
            // thresholds 4, 8, 12 and a total of 10, index 1 matches.
            for ( int i = GameData.AssistThresholds.Length - 1; i >= 0; i-- )
            {
                int threshold = GameData.AssistThresholds[i].Threshold;
                if( assistPoints >= threshold )
                {
                    //Add bonus points to the breakdown
                    int bonus = StatBreakdown.AddAdditiveBonus( breakdown, GameData.AssistThresholds[i].AssistValue, StringTableType.Gui, Gui.Action_Assist_Check);
                    // In that example the leftover is 10 - 8 = 2.
                    leftoverAssistPoints = assistPoints - threshold;
                    //Calcluate points needed until the next level and return both numbers
                    if ( i < GameData.AssistThresholds.Length - 1 )
                    {
                        // The next tier's threshold minus the total, so 12 - 10 = 2 in the
                        // example.
                        pointsUntilNextLevel = GameData.AssistThresholds[i + 1].Threshold - assistPoints;
                    }
                    else
                    {
                        // At the top tier there is no next level, so 0 is returned.
                        Debug.LogError( "Assist points reached the top of the assist bonus table. More rows need to be defined." );
                        pointsUntilNextLevel = 0;
                    }
                    
                    // The return value of AddAdditiveBonus is returned as the assist bonus.
                    return bonus;
                }
            }

            //Below zero threshold. Assist bonus is zero.
            leftoverAssistPoints = assistPoints;
            // This needs at least one tier row. With a first threshold of 4 and a total of 1, this
            // gives 3, and both out values are set before the return.
            pointsUntilNextLevel = GameData.AssistThresholds[0].Threshold - leftoverAssistPoints;
            return 0;
        }

        /// <summary>
        /// Adds assisting party members to the list parameter.
        /// </summary>
        public static void GetAssistPartyMembers( Game.GameData.SkillGameData skill, CharacterStats primarySkillCheck, List<PartyMember> assisters)
        {
            List<PartyMember> allPartyMembers = PartyManager.Instance.GetActivePrimaryPartyMembers();
            for ( int i = 0; i < allPartyMembers.Count; i++ )
            {
                CharacterStats adventurer = allPartyMembers[i].GetComponent<CharacterStats>();
                //Disregard self and any absent party members for an active interaction
                if ( adventurer == null || adventurer == primarySkillCheck )
                {
                    continue;
                }
                if ( ScriptedInteraction.ActiveInteraction != null &&
                    !ScriptedInteraction.IsPartyMemberAvailable( ScriptedInteraction.ActiveInteraction, allPartyMembers[i] ) )
                {
                    continue;
                }
                // Only members with positive skill are added, unlike GetAssistValue, which sums
                // every value. The list passed in is appended to and not cleared.
                if( adventurer.CalculateSkill( skill ) > 0 )
                {
                    assisters.Add( allPartyMembers[i] );
                }
            }
        }

        public static int GetSleightOfHandItemModifier( Game.GameData.ItemFilter itemType )
        {
            // The first row for the item type wins, and an unlisted type gets 0.
            for ( int i = 0; i < GameData.ItemModifiers.Length; i++ )
            {
                if ( GameData.ItemModifiers[i].ItemType == itemType )
                {
                    return GameData.ItemModifiers[i].Modifier;
                }
            }
            return 0;
        }

        public static int GetSleightOfHandDetectionModifier( Game.GameData.ItemFilter itemType )
        {
            int mod = GetSleightOfHandItemModifier( itemType );
            // The global detection modifier is added to the item modifier. For example, an item
            // modifier of 2 and a detection modifier of -1 give 1.
            mod += SleightOfHandSettings.DetectionModifier;
            return mod;
        }

        /// <summary>
        /// Only an exact level match counts. A level missing from the table gets 0 and is not
        /// rounded to a nearby row.
        /// </summary>
        public static int GetSleightOfHandLevelModifier( int level )
        {
            for ( int i = 0; i < GameData.LevelModifiers.Length; i++ )
            {
                if ( GameData.LevelModifiers[i].Level == level )
                {
                    return GameData.LevelModifiers[i].Modifier;
                }
            }
            return 0;
        }
    }
}
