/*
 * Holds the abilities gathered by a spell steal.
 */
using System.Collections.Generic;

namespace Game
{
    public class SpellStealData
    {
        public List<GenericAbility> Abilities = new List<GenericAbility>();
    }
}
