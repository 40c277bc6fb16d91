/*
 * The throwing game Orlan's Head: where each contestant's latest throw landed (the Result order,
 * a miss first), the scores and the round count, for conversations to read (Conditionals
 * OrlanGame*). No code plays a round yet.
 */
using System;
using Onyx;

namespace Game.Minigames
{
    public static class OrlansHead
    {
        /// <summary>Where a throw lands, worth 0 (MISS) to 6 points; GuiStringTable.GetOrlanResultString names them.</summary>
        public enum Result
        {
            MISS,
            CHIN,
            CHEEK,
            EAR,
            NOSE,
            EYE,
            CROWN,
        }

        /// <summary>The latest throw of each contestant, indexed by Contestant.</summary>
        public static readonly Result[] ContestantResults = { Result.MISS, Result.MISS };

        /// <summary>Points of each contestant over the game, indexed by Contestant.</summary>
        public static readonly int[] ContestantScores = { 0, 0 };

        /// <summary>Rounds played in this game.</summary>
        public static int RoundCount { get; private set; }

        public static void Reset()
        {
            RoundCount = 0;
            for (int i = 0; i < 2; i++)
            {
                ContestantResults[i] = Result.MISS;
                ContestantScores[i] = 0;
            }
        }

        public static bool WinnerIs(Contestant contestant)
        {
            return ContestantScores[(int)contestant] > ContestantScores[1 - (int)contestant];
        }

        public static bool IsTied()
        {
            return ContestantScores[0] == ContestantScores[1];
        }
    }
}
