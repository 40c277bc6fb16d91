/*
 * Something that holds abilities: a character's ability list, or its animal companion's.
 */
using Game;

namespace Game.GameData
{
    public interface IAbilityOwner
    {
        GenericAbility AddAbility(GenericAbilityGameData abilityData, AbilitySource source);
        
        bool RemoveAbility(GenericAbilityGameData abilityData);
        
        T FindAbilityByType<T>() where T : GenericAbility;
        
        void TrackLevel1Ability(GenericAbility ability);
    }
}
