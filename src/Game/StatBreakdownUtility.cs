namespace Game
{
  using UnityEngine;
  using Game;
  using Game.UI;

  public static class StatBreakdownUtility
  {
    public static StatBreakdown AllocateArmorBreakdown()
    {
      return new StatBreakdown(StringTableType.Gui, 1006, "CS_AR");
    }

    public static StatBreakdown AllocatePenetrationBreakdown()
    {
      return new StatBreakdown(StringTableType.Gui, 2585, "CS_Penetration");
    }

    /// <summary>
    /// Allocates a damage roll breakdown.
    /// </summary>
    public static StatBreakdown AllocateDamageRollBreakdown()
    {
      var breakdown = new StatBreakdown(StringTableType.Gui, 428);

      // slightly different in wording from the standard CS breakdown
      breakdown.OverrideBaseValueString = GuiStringTable.GetText(426);
      return breakdown;
    }
  }
}
