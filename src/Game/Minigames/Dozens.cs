/*
 * The dice game Dozens. Each contestant rolls three six-sided dice; the roll is ranked by its best
 * combination (the Result order, lowest first) and then by the dice total. The last roll of each
 * contestant stays in ContestantRolls for conversations to read (Conditionals DozensGame*).
 */
using System;
using Onyx;

namespace Game.Minigames
{
    public static class Dozens
    {
        /// <summary>Combinations from lowest to highest; GuiStringTable.GetDozensResultString names them.</summary>
        public enum Result
        {
            TALKERS,        // nothing: three different dice, no run, no dozen
            PAIR,           // two dice match
            RUN,            // three dice in a row
            DOZEN,          // the dice total exactly twelve
            TRIPLE,         // three dice match
            TRIPLE_DOZEN,   // three fours: a triple that makes a dozen
        }

        public const int DiceCount = 3;
        public const int DieSides = 6;

        public class Roll
        {
            public readonly int[] Dice = new int[DiceCount];
            public int Total;
            public Result ResultType = Result.TALKERS;
        }

        /// <summary>The last roll of each contestant, indexed by Contestant.</summary>
        public static readonly Roll[] ContestantRolls = { new Roll(), new Roll() };

        /// <summary>Clears both rolls for a new game.</summary>
        public static void Reset()
        {
            foreach (Roll roll in ContestantRolls)
            {
                Array.Clear(roll.Dice, 0, DiceCount);
                roll.Total = 0;
                roll.ResultType = Result.TALKERS;
            }
        }

        /// <summary>Rolls the dice for one contestant and scores them.</summary>
        public static void RollDice(Contestant contestant)
        {
            Roll roll = ContestantRolls[(int)contestant];
            for (int i = 0; i < DiceCount; i++)
            {
                roll.Dice[i] = OEIRandom.DieRoll(DieSides);
            }
            Score(roll);
        }

        private static void Score(Roll roll)
        {
            int[] dice = (int[])roll.Dice.Clone();
            Array.Sort(dice);
            roll.Total = dice[0] + dice[1] + dice[2];
            bool triple = dice[0] == dice[2];
            if (triple && roll.Total == 12) roll.ResultType = Result.TRIPLE_DOZEN;
            else if (triple) roll.ResultType = Result.TRIPLE;
            else if (roll.Total == 12) roll.ResultType = Result.DOZEN;
            else if (dice[1] == dice[0] + 1 && dice[2] == dice[1] + 1) roll.ResultType = Result.RUN;
            else if (dice[0] == dice[1] || dice[1] == dice[2]) roll.ResultType = Result.PAIR;
            else roll.ResultType = Result.TALKERS;
        }

        /// <summary>Above zero when the contestant's roll beats the other's: the better combination, then the higher total.</summary>
        private static int Compare(Contestant contestant)
        {
            Roll mine = ContestantRolls[(int)contestant];
            Roll theirs = ContestantRolls[1 - (int)contestant];
            return mine.ResultType != theirs.ResultType ? mine.ResultType.CompareTo(theirs.ResultType) : mine.Total.CompareTo(theirs.Total);
        }

        public static bool WinnerIs(Contestant contestant)
        {
            return Compare(contestant) > 0;
        }

        public static bool IsTied()
        {
            return Compare(Contestant.PLAYER) == 0;
        }
    }
}
