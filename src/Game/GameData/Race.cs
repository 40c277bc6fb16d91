/*
 * Lists races, with None (0) as the default, followed by eleven races numbered 1 to 11.
 */
namespace Game.GameData
{
    public enum Race
    {
        None,
        Human,
        Elf,
        Dwarf,
        Godlike,
        Orlan,
        Aumaua,
        Beast,
        Primordial,
        Spirit,
        Vessel,
        Wilder,
    }
}
