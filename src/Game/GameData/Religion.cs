/*
 * How a character's faith meets the dispositions the player has shown: a deity (and a paladin order)
 * favours some dispositions and disfavours others. The faith's multiplier for status effects valued by
 * Deity or PaladinOrder is the ranks of the favoured dispositions less the ranks of the disfavoured
 * ones (not below zero); the disposition dial shows which faiths favour or disfavour a disposition.
 * Dispositions are the player's (ReputationManager.PlayerDisposition), the only ones the game keeps.
 */
using System.Collections.Generic;
using Game.UI;

namespace Game.GameData
{
    public static class Religion
    {
        public static float GetDeityMultiplier(CharacterStats caster)
        {
            DeityGameData deity = caster != null ? caster.Deity : null;
            return deity == null ? 0f : GetMultiplier(deity.PositiveDispositions, deity.NegativeDispositions);
        }

        public static float GetPaladinOrderMultiplier(CharacterStats caster)
        {
            PaladinOrderGameData order = caster != null ? caster.PaladinOrder : null;
            return order == null ? 0f : GetMultiplier(order.PositiveDispositions, order.NegativeDispositions);
        }

        private static float GetMultiplier(List<DispositionGameData> favored, List<DispositionGameData> disfavored)
        {
            if (ReputationManager.Instance == null)
            {
                return 0f;
            }
            Disposition dispositions = ReputationManager.Instance.PlayerDisposition;
            int total = 0;
            foreach (DispositionGameData disposition in favored ?? new List<DispositionGameData>())
            {
                total += dispositions.GetRank(disposition);
            }
            foreach (DispositionGameData disposition in disfavored ?? new List<DispositionGameData>())
            {
                total -= dispositions.GetRank(disposition);
            }
            return System.Math.Max(0, total);
        }

        /// <summary>Positive when the character's deity or order favours the disposition, Negative when one disfavours it.</summary>
        public static AxisNeutral GetPreferenceForDisposition(CharacterStats stats, DispositionGameData disposition)
        {
            if (!string.IsNullOrEmpty(GetFavoredByList(stats, disposition)))
            {
                return AxisNeutral.Positive;
            }
            return string.IsNullOrEmpty(GetDisfavoredByList(stats, disposition)) ? AxisNeutral.Neutral : AxisNeutral.Negative;
        }

        /// <summary>The names of the character's deity and order that favour the disposition, joined by commas.</summary>
        public static string GetFavoredByList(CharacterStats stats, DispositionGameData disposition)
        {
            return GetList(stats, disposition, true);
        }

        public static string GetDisfavoredByList(CharacterStats stats, DispositionGameData disposition)
        {
            return GetList(stats, disposition, false);
        }

        private static string GetList(CharacterStats stats, DispositionGameData disposition, bool favored)
        {
            string result = string.Empty;
            if (stats == null)
            {
                return result;
            }
            DeityGameData deity = stats.Deity;
            if (deity != null && (favored ? deity.PositiveDispositions : deity.NegativeDispositions) is List<DispositionGameData> deityList && deityList.Contains(disposition))
            {
                result = TextUtils.Join(GuiStringTable.Comma(), result, IDisplayNameUtilities.GetName(deity));
            }
            PaladinOrderGameData order = stats.PaladinOrder;
            if (order != null && (favored ? order.PositiveDispositions : order.NegativeDispositions) is List<DispositionGameData> orderList && orderList.Contains(disposition))
            {
                result = TextUtils.Join(GuiStringTable.Comma(), result, IDisplayNameUtilities.GetName(order));
            }
            return result;
        }
    }
}
