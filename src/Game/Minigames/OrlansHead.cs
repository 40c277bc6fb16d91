/*
 * The throwing game Orlan's Head. Each round both contestants throw at a carved orlan's head: a d20
 * plus the thrower's bonus picks where the throw lands (the Result order, a miss first), and each
 * result scores its place in that order. Scores add up over the rounds; the latest throw of each
 * contestant and the round count stay here for conversations to read (Conditionals OrlanGame*).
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

        /// <summary>The lowest throw (d20 + bonus) that reaches each result after MISS.</summary>
        private static readonly int[] s_thresholds = { 7, 10, 13, 16, 18, 20 };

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

        /// <summary>Both contestants throw once.</summary>
        public static void PlayRound(int playerBonus, int opponentBonus)
        {
            Throw(Contestant.PLAYER, playerBonus);
            Throw(Contestant.OPPONENT, opponentBonus);
            RoundCount++;
        }

        private static void Throw(Contestant contestant, int bonus)
        {
            int roll = OEIRandom.DieRoll(20) + bonus;
            Result result = Result.MISS;
            while ((int)result < s_thresholds.Length && roll >= s_thresholds[(int)result])
            {
                result++;
            }
            ContestantResults[(int)contestant] = result;
            ContestantScores[(int)contestant] += (int)result;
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
