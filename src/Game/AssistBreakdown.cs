/*
 * Records a skill use as a stat breakdown: the skill goes to the base constructor and is also
 * kept, along with the primary character, and each helper is added as a wrapper entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game {
	using Game.GameData;

  public class AssistBreakdown : StatBreakdown {

    public GameObject PrimaryCharacter;
    public SkillGameData Skill;

    public AssistBreakdown(GameObject primaryCharacter, SkillGameData skill) : base(skill) {
      PrimaryCharacter = primaryCharacter;
      Skill = skill;
    }

    public List<AssistingCharacterData> AssistingCharacters = new List<AssistingCharacterData>();

    /// <summary>
    /// Appends with no check for null or duplicates, so a character added twice is listed twice.
    /// </summary>
    public void AddHelperCharacter(GameObject character) {
      AssistingCharacters.Add(new AssistingCharacterData(character));
    }

    public class AssistingCharacterData {
      public GameObject Character;

      public AssistingCharacterData(GameObject character) {
        Character = character;
      }
    }
  }
}
